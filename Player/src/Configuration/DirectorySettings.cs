/*
 * Maps named program folders, such as logs, temp, media and plugin folders, to directories on
 * disk, with paths stored in the DirectorySettings config section and defaults used when a key is
 * absent. Relative paths for most folders are resolved under Root, which sits beside the config
 * file or under the user's local application data depending on UseCommonApplicationData. The
 * module, plugin and debug template folders are resolved under the executable's folder instead.
 * GetFolder turns a FOLDERS value into a created DirectoryInfo and caches it, so each folder is
 * resolved at most once per instance.
 */
using System;
using System.Collections.Generic;
using LORSADEX.Configuration;
using SolriTro.Configuration;
using Player.src.Definitions;
using System.IO;
using System.Reflection;

namespace Player.src.Configuration
{
    public class DirectorySettings : ConfigBaseSection, IDirectorySettings
    {
        /// <summary>
        /// Default names used when the section has no value; relative ones are combined with Root
        /// or Running later.
        /// </summary>
        private static String Directory_Root = "";
        private static String Directory_Temp = "temp";
        private static String Directory_Modules = "modules";
        private static String Directory_Viewers = "plugins";
        private static String Directory_Log = "logs";
        private static String Directory_Media = "media";
        private static String Directory_ConvCache = "convcache";
        private static String Directory_ConfCache = "confcache";
        private static String Directory_DebugTemplates = "DebugTemplates";
        /// <summary>
        /// Cache of folders already resolved and created by GetFolder; it is also the lock object
        /// there.
        /// </summary>
        private Dictionary<FOLDERS,DirectoryInfo> resolvedFolders;


        public DirectorySettings()
        {
            resolvedFolders = new Dictionary<FOLDERS, DirectoryInfo>();
           
           
        }
        public string Root
        {
            get
            {                
                string pPath = base.GetValue("Directory_Root", Directory_Root);
                // A rooted stored path is used as is; otherwise it is placed under the base chosen
                // by GetRootPath.
                if (Path.IsPathRooted(pPath))
                {
                    return pPath;
                }
                return GetRootPath(pPath);

                
            }
            set
            {

                // Choosing the config file's folder or LocalApplicationData\Company\Application
                // stores an empty value instead of the path; the string comparison is exact and
                // case-sensitive, so a trailing separator or different casing is stored as given.
                if (IsDefaultFolder(value))
                {
                    base.SetValue("Directory_Root", "");
                    return;
                }                
                base.SetValue("Directory_Root", value);

            }
        }

        private bool IsDefaultFolder(string value)
        {
            //check first if it is the same folder as the configuration file. In that case the user wants to move the program folder.
            string root = new FileInfo(ConfigurationBase.Configuration.FilePath).DirectoryName;
            if(root == value)
                return true;

            //then check if it is a default windows folder
            root = new DirectoryInfo(Path.Combine(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), Constants.Company_Name), Constants.Application_Name)).FullName;            
            if (root == value)
                return true;

                   
            return false;
                
           
        }

        private string GetRootPath(string value)
        {
            // UseCommonApplicationData defaults to true, so by default a relative root is resolved
            // against the folder holding the config file.
            if(this.UseCommonApplicationData)               
                return Path.Combine(new FileInfo(ConfigurationBase.Configuration.FilePath).DirectoryName, value);

            else
            {
                var localappdata = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                var directoryInfo = new DirectoryInfo(Path.Combine(Path.Combine(localappdata, Constants.Company_Name), Constants.Application_Name));
                return Path.Combine(directoryInfo.FullName, value);
            }
        }

        public string Log
        {
            get
            {
                // Log, Temp, Media, ConvCache and ConfCache return the stored text unresolved;
                // relative values become absolute only when GetFolder combines them with Root.
                return base.GetValue("Directory_Log", DirectorySettings.Directory_Log);
            }
            set
            {
                base.SetValue("Directory_Log", value);
            }
        }

        public string Temp
        {
            get
            {
                return base.GetValue("Directory_Temp", DirectorySettings.Directory_Temp);
            }
            set
            {
                base.SetValue("Directory_Temp", value);
            }
        }

        public string Modules
        {
            get
            {
                string value = base.GetValue("Directory_Modules", DirectorySettings.Directory_Modules);
                if (Path.IsPathRooted(value))
                {
                    return value;
                }

                // A relative module path is anchored at Running, the executable's folder, so
                // GetFolder receives an already rooted path and ignores Root for it.
                return Path.Combine(Running, value);

            }
            set
            {
                base.SetValue("Directory_Modules", value);
            }
        }

        public string Viewers
        {
            get
            {
                string value = base.GetValue("Directory_Viewers", DirectorySettings.Directory_Viewers);

                if (Path.IsPathRooted(value))
                {
                    return value;
                }

                return Path.Combine(Running, value);
            }
            set
            {
                base.SetValue("Directory_Viewers", value);
            }
        }

        public string Media
        {
            get
            {
                return base.GetValue("Directory_Media", DirectorySettings.Directory_Media);
            }
            set
            {
                base.SetValue("Directory_Media", value);
            }

        }

        public string ConvCache
        {
            get
            {
                return base.GetValue("Directory_ConvCache", DirectorySettings.Directory_ConvCache);
            }
            set
            {
                base.SetValue("Directory_ConvCache", value);
            }
        }
        public string DebugTemplates
        {
            get
            {
                // This property uses the key DebugTemplates, without the Directory_ prefix the
                // other keys carry.
                string value = base.GetValue("DebugTemplates", DirectorySettings.Directory_DebugTemplates);

                if (Path.IsPathRooted(value))
                {
                    return value;
                }

                return Path.Combine(Running, value);
            }
            set
            {
                base.SetValue("DebugTemplates", value);
            }
        }

        public string ConfCache
        {
            get
            {
                return base.GetValue("Directory_ConfCache", DirectorySettings.Directory_ConfCache);
            }
            set
            {
                base.SetValue("Directory_ConfCache", value);
            }

        }

        public bool UseCommonApplicationData
        {
            get
            {
                // bool.Parse accepts only True or False in any casing; any other stored text
                // throws FormatException.
                return bool.Parse(base.GetValue("UseCommonApplicationData", bool.TrueString));
            }
            set
            {
                base.SetValue("UseCommonApplicationData", value.ToString());
            }
        }

        public string Running
        {
            get               
            {
                // Directory of the file behind the executing assembly's first module.
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            }
        }

        /// <summary>
        /// The FOLDERS member name is used to find a property of this class by reflection, so each
        /// member must match a string property name; an unmatched name makes GetProperty return
        /// null and the next call throws NullReferenceException. Example: FOLDERS.Temp reads Temp,
        /// default temp, which CreateDir places under Root and creates.
        /// </summary>
        public DirectoryInfo GetFolder(FOLDERS folder)
        {

            // The player's threads ask for folders at the same time while it starts
            lock (resolvedFolders)
            {
                if (!resolvedFolders.ContainsKey(folder))
                {
                    string element = folder.ToString();

                    PropertyInfo pInf = typeof(DirectorySettings).GetProperty(element);

                    String value = (string)pInf.GetValue(this, null);

                    // The entry is kept for the life of this instance, so later changes to a
                    // folder setting or to Root are not seen by GetFolder.
                    resolvedFolders.Add(folder, new DirectoryInfo(CreateDir(this.Root, value)));
                }

                return resolvedFolders[folder];
            }

        }

        /// <summary>
        /// Keeps a rooted sDir unchanged, otherwise combines it with wDir, creates the directory
        /// including missing parents if it does not exist, and returns its full path.
        /// </summary>
        private string CreateDir(string wDir, string sDir)
        {

            DirectoryInfo di = null;
            if (Path.IsPathRooted(sDir))
            {
                di = new DirectoryInfo(sDir);
            }
            else
            {
                di = new DirectoryInfo(Path.Combine(wDir, sDir));
            }
            if (!di.Exists)
            {
                di.Create();
            }
            return di.FullName;
        }



        /// <summary>
        /// The section name is the class name, so renaming the class changes which config section
        /// is read.
        /// </summary>
        public override string SectionName
        {
            get { return typeof(DirectorySettings).Name; }
        }
    }
}
