/*
 * Holds configuration as a string-to-string map read from a Settings XML document, with keys
 * folded to lower case so that lookups ignore case. Values are read either by raw key or through
 * one of three key enums, whose member names become the lower-cased keys. Load adds keys and fails
 * on duplicates, SetValue adds or overwrites, and ToJsonString dumps the whole map.
 */
namespace LORSADEX.Definitions
{
    using System;
    using System.Collections.Generic;
    using LORSADEX.Core;
        using System.Xml;
    using Newtonsoft.Json;

    [Serializable()]
    public class Conf
    {
        /// <summary>
        /// Member names are used as keys, so Web_Port looks up "web_port".
        /// Display_Default_Break_Time here maps to "display_default_break_time", which is a
        /// different key from DISPLAY_KEYS.Display_Break_Time.
        /// </summary>
        public enum CONFIGURATION_PARAMS
        {
            Network_IPAddress,
            Web_Port,
            Web_URL,
            Web_Protocol,
            Web_Embedded,
            Web_Sampling_Time,
            Player_IPAddress,
            Player_MacAddress,
            Player_Model,
            Player_Version,
            Player_State,
            Player_Name,
            Display_Default_Time,
            Display_Default_Break_Time,
            Display_Default_Prio,
            Display_Web_Refresh,
            Display_Inactive_PowerOff,
            Display_Rotation,
            NetX_AutoActivate
        }

        public enum DISPLAY_KEYS
        {
		        Display_Default_Time,
		        Display_Break_Time,
		        Display_Default_Prio,
		        Display_Web_Refresh,
		        Display_Inactive_PowerOff,
		        Display_PowerOff,
		        Display_Allow_Screensaver,
		        Display_Rotation,
		        Display_X,
		        Display_Y,
		        Display_Width,
		        Display_Height,
		        Display_OwnDesktop,
		        Display_HideTaskbar,
		        Display_HideMouse
        }
        public enum SYSTEM_KEYS
        {
            Application_Name,
            Play_Local,
            Log_Configuration,
            Directory_Root,
            Directory_Configuration,
            Directory_Log,
            Directory_Temp,
            Directory_Modules,
            Directory_Viewers,
            Directory_ConvCache,
            Directory_ConfCache,
            Directory_Media,
            Directory_Web,
            Directory_WebServer,
            Directory_Plugins,
            IpcChannel_Name,
            Mediator_Channel,
            Mediator_Channel_Type,
            Mediator_IpAddress,
            Mediator_UserName,
            Mediator_Password,
            Mediator_Port,
            Mediator_Contact_Freq,
            Plugin_Names,
            Identifier,
            Name,
            Log_Level,
            Log_LogSize,
            Log_FileCount,
            Cache_Viewers,
            Server_IPAddress,
            Server_Port,
            Server_Username,
            Server_Password,
            Server_DefaultMAGroupId,
            Server_DefaultRealmId,
            Server_DefaultSiteId
        }
        
        /// <summary>
        /// Every path that writes to this map stores the key lower-cased.
        /// </summary>
        private Dictionary<string, string> dictionary;

        public Conf()
        {
            dictionary = new Dictionary<string, string>();
            
        }

        /// <summary>
        /// Reads every Setting element under the Settings root, and each one must have key and
        /// value attributes or reading .Value throws. Dictionary.Add throws on a key that is
        /// already present, including keys that differ only in case and a second Load of the same
        /// data; entries read before the failing one stay.
        /// </summary>
        public void Load(XmlDocument doc)
        {
            XmlNodeList nodeList = doc.SelectNodes("/Settings/Setting");
            foreach (XmlNode node in nodeList)
            {
                string key = node.Attributes["key"].Value;
                string value = node.Attributes["value"].Value;
                this.dictionary.Add(key.ToLower(), value);
            }
        }

        public void Load(string data)
        {
            XmlDocument doc = new System.Xml.XmlDocument();
            // A null resolver keeps LoadXml from fetching external DTDs or entities.
            doc.XmlResolver = null;
            doc.LoadXml(data);
            this.Load(doc);
        }

        /// <summary>
        /// Builds a fresh Conf from the document; on bad or duplicate entries it throws just as
        /// Load does.
        /// </summary>
        public static Conf StaticLoad(XmlDocument doc)
        {
            Conf tmpConf = new Conf();
            tmpConf.Load(doc);
            return tmpConf;
        }

        public bool Contains(string key)
        {
            return this.dictionary.ContainsKey(key.ToLower());
        }

        /// <summary>
        /// A missing or null key yields an empty string instead of throwing, so use Contains to
        /// tell a missing key from an empty value.
        /// </summary>
        public string GetStringValue(string key)
        {
            try
            {
                return this.dictionary[key.ToLower()];
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Returns a copy of the lower-cased keys; changing the array does not touch the map.
        /// </summary>
        public string[] GetKeys()
        {
            string[] keyList = new string[this.dictionary.Count];
            this.dictionary.Keys.CopyTo(keyList, 0);
            return keyList;
        }

        #region Constant key members

        /// <summary>
        /// The enum overloads turn the member name into a key, so SYSTEM_KEYS.Directory_ConvCache
        /// becomes "directory_convcache" and matches an XML key written in any case.
        /// </summary>
        public bool Contains(SYSTEM_KEYS sKey)
        {
            return Contains(sKey.ToString().ToLower());
        }

        public string GetStringValue(SYSTEM_KEYS sKey)
        {
            return GetStringValue(sKey.ToString().ToLower());
        }

        public bool Contains(DISPLAY_KEYS dKey)
        {
            return Contains(dKey.ToString().ToLower());
        }

        public string GetStringValue(DISPLAY_KEYS dKey)
        {
            return GetStringValue(dKey.ToString().ToLower());
        }
        public bool Contains(CONFIGURATION_PARAMS dKey)
        {
            return Contains(dKey.ToString().ToLower());
        }

        public string GetStringValue(CONFIGURATION_PARAMS dKey)
        {
            return GetStringValue(dKey.ToString().ToLower());
        }

        #endregion

        /// <summary>
        /// Inserts or overwrites under the lower-cased key, unlike Load, which fails when the key
        /// already exists.
        /// </summary>
        public void SetValue(string key, string value) 
        {
            if (!this.dictionary.ContainsKey(key.ToLower()))
            {
                
                this.dictionary.Add(key.ToLower(), value);
            }
            else
            {
                this.dictionary[key.ToLower()] = value;
            }
        }


        /// <summary>
        /// Keys appear lower-cased in the output, for example a Player_Name setting is written as
        /// "player_name".
        /// </summary>
        public string ToJsonString()
        {

            return JsonConvert.SerializeObject(this.dictionary, Newtonsoft.Json.Formatting.Indented);
        }

    }
}
