/*
 * The central server's address and the proxy used to reach it. The keys Host, port and Protocol
 * are the names the server pushes in a player's settings and are matched case-sensitively, so
 * they stay as written here; WCFProfile names a file holding the system.serviceModel section to
 * use instead of the one in this configuration.
 */
using System.Configuration;

namespace SolriTro.Configuration
{
    public class ServerConnectionSection : ConfigBaseSection
    {
        public ServerConnectionSection()
        {

        }


        public string Host
        {
            get { return GetValue("Host", "localhost"); }
            set { SetValue("Host", value); }
        }


        public int Port
        {
            get { return int.Parse(GetValue("port", "80")); }
            set { SetValue("port", value.ToString()); }
        }


        public string Protocol
        {
            get { return GetValue("Protocol", "http"); }
            set { SetValue("Protocol", value); }
        }


        public string WCFProfile
        {
            get { return GetValue("WCFProfile", ""); }
            set { SetValue("WCFProfile", value); }
        }


        public bool UseCustomProxy
        {
            get { return bool.Parse(GetValue("UseCustomProxy", false.ToString())); }
            set { SetValue("UseCustomProxy", value.ToString()); }
        }


        public string ProxyAddress
        {
            get { return GetValue("ProxyAddress", ""); }
            set { SetValue("ProxyAddress", value); }
        }


        public bool ProxyBypassOnLocal
        {
            get { return bool.Parse(GetValue("ProxyBypassOnLocal", true.ToString())); }
            set { SetValue("ProxyBypassOnLocal", value.ToString()); }
        }


        public string ProxyUserName
        {
            get { return GetValue("ProxyUserName", ""); }
            set { SetValue("ProxyUserName", value); }
        }


        public string ProxyPassword
        {
            get { return GetValue("ProxyPassword", ""); }
            set { SetValue("ProxyPassword", value); }
        }


        public override string SectionName
        {
            get { return typeof(ServerConnectionSection).Name; }
        }
    }
}
