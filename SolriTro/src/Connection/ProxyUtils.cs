/*
 * Reads the current user's Windows Internet Settings from the registry to report whether a system
 * proxy is enabled, its address and whether local addresses bypass it; it also exposes the
 * process's default network credentials. Every property is static and reads its source afresh on
 * each access.
 */
using System;
using System.Net;
using Microsoft.Win32;
using log4net;


namespace SolriTro.Connection
{
    public class ProxyUtils
    {
        private const string testUrl = "http://www.vendor.example";
        private const string InternetSettings = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";


        //Instance variables
        private static ProxyUtils _instance = null;

		private bool hasProxy;
        private string proxyUrl;
        private bool bypassOnLocal;
        private string domain = "";
        private string userName = "";
        private string password = "";

        private ProxyUtils() { }


        /// <summary>
        /// Returns an empty string when the key or the value is missing, so callers compare strings
        /// without null checks.
        /// </summary>
        private static string GetRegValue(string key)
        {
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(InternetSettings);
            if (regKey != null)
            {
                object regValue = regKey.GetValue(key);
                if (regValue != null)
                {
                    return regValue.ToString();
                }
            }

            return "";
        }


        public static bool HasProxy
        {
            get
            {
                // A missing value gives an empty string and therefore false.
                return GetRegValue("ProxyEnable") == "1";
            }
        }

        public static bool BypassOnLocal
        {
            get
            {
                return GetRegValue("ProxyOverride").Contains("<local>");
            }
        }

        public static string ProxyUrl
        {
            get
            {
                string proxyServer = GetRegValue("ProxyServer");
                // A single entry with no semicolon is returned as it stands. For a per-protocol
                // list such as "http=proxy:8080;https=proxy:8443", the five characters of "http="
                // are skipped and the text up to the first semicolon is kept, giving "proxy:8080".
                if (!proxyServer.Contains(";")) return proxyServer;

                //Proxy contains more than one line, just one is used.
                //Lets strip out "http"
                if (!proxyServer.Contains("http=")) return "";
                // If the first semicolon comes before index 5, as in "a;http=b", the length is
                // negative, Substring throws and the result is empty.
                try
                {
                    return proxyServer.Substring(5, proxyServer.IndexOf(";") - 5);
                }
                catch
                {
                }
                return "";
            }
        }

        public static string Domain
        {
            get
            {
                // These three come from the process's default network credentials, not from the
                // registry.
                return System.Net.CredentialCache.DefaultNetworkCredentials.Domain;
            }
        }

        public static string UserName
        {
            get
            {
                return System.Net.CredentialCache.DefaultNetworkCredentials.UserName;
            }
        }

        public static string Password
        {
            get
            {
                return System.Net.CredentialCache.DefaultNetworkCredentials.Password;
            }
        }
    }
}
