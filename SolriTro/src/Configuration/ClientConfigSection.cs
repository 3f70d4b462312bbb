/*
 * Two sections with typed properties over the name/value store of ConfigBaseSection: one for
 * logging options, one naming the endpoint configuration to use for each service. Every getter
 * passes a default to GetValue, so reading a property, or SaveAll reading all of them, stores the
 * default when the key is missing. Each SectionName is the class name, which ConfigurationBase
 * uses as the section key in the file.
 */
using System.Configuration;
using log4net;

namespace SolriTro.Configuration
{
    public class LogSection : ConfigBaseSection
    {
        /// <summary>
        /// These static fields are only defaults, used when a key is missing; a stored value always
        /// takes precedence.
        /// </summary>
        static string Log_Level = "INFO";
        static string forceCreate = "1";
        static int Log_Size = 10000;
        static int Log_FileCount = 10;

        public LogSection()
        {

        }



        public string LogLevel
        {
            get { return GetValue("Log_Level", Log_Level); }
            set { SetValue("Log_Level", value); }
        }


        public int FileSize
        {
            // The stored text is parsed on every read; with no entry, 10000 is stored as "10000"
            // and parsed back, while non-numeric stored text makes int.Parse throw
            // FormatException.
            get { return int.Parse(GetValue("Log_Size", Log_Size.ToString())); }
            set { SetValue("Log_Size", value.ToString()); }
        }


        public int FileCount
        {
            get { return int.Parse(GetValue("Log_FileCount", Log_FileCount.ToString())); }
            set { SetValue("Log_FileCount", value.ToString()); }
        }


        public string LogFile
        {
            get { return GetValue("Log_File", "log.config"); }
            set { SetValue("Log_File", value); }
        }


        public bool ForceCreate
        {
            // Only the exact text "1" reads as true; "0", "true" or any other stored text reads as
            // false.
            get { return GetValue("Log_ForceCreate", forceCreate) == "1"; }
            set
            {
                if (value)
                {
                    SetValue("Log_ForceCreate", "1");
                }
                else
                {
                    SetValue("Log_ForceCreate", "0");
                }
            }
        }


        public override string SectionName
        {
            // Resolves to "LogSection", the key this section has in the file.
            get { return typeof(LogSection).Name; }
        }
    }


    public class UseBindingSection : ConfigBaseSection
    {
        public UseBindingSection()
        {

        }
        public string FileBinding
        {
            // Each getter returns the stored endpoint configuration name, or stores and returns
            // the default shown.
            get { return GetValue("FileBinding", "SS7FileEndpointConf"); }
            set { SetValue("FileBinding", value); }
        }


        public string CoreServiceBinding
        {
            get { return GetValue("CoreServiceBinding", "SS7CoreEndpointConf"); }
            set { SetValue("CoreServiceBinding", value); }
        }


        public string PlayerBinding
        {
            get { return GetValue("PlayerBinding", "SS7PlayerEndpointConf"); }
            set { SetValue("PlayerBinding", value); }
        }

        public string PublisherBinding
        {
            // Defaults to the same endpoint configuration name as PlayerBinding, as
            // PublisherAdminBinding does.
            get { return GetValue("PublisherBinding", "SS7PlayerEndpointConf"); }
            set { SetValue("PublisherBinding", value); }
        }

        public string PublisherAdminBinding
        {
            get { return GetValue("PublisherAdminBinding", "SS7PlayerEndpointConf"); }
            set { SetValue("PublisherAdminBinding", value); }
        }



        public string AutomationBinding
        {
            get { return GetValue("AutomationBinding", "SS7AutomationEndpointConf"); }
            set { SetValue("AutomationBinding", value); }
        }


        public string StatusBinding
        {
            get { return GetValue("StatusBinding", "SS7StatusEndpointConf"); }
            set { SetValue("StatusBinding", value); }
        }


        public string MediaServerBinding
        {
            get { return GetValue("MediaServerBinding", "SS7MediaServerEndpointConf"); }
            set { SetValue("MediaServerBinding", value); }
        }

        public override string SectionName
        {
            get { return typeof(UseBindingSection).Name; }
        }
    }
}
