/*
 * Exposes the player's configuration section as typed properties over string key/value pairs. Most
 * getters call GetValue with a key and a fallback string, then convert the result to bool, int or
 * TimeSpan; setters convert back and call SetValue. A few values skip storage: they come from the
 * running process or machine, or live only in fields of this instance. Two boolean encodings
 * coexist, "1"/"0" and "True"/"False". Each property's getter and setter use the same encoding, so
 * hand-edited values must follow it. TimeSpan getters recover from unparsable text, while int
 * getters let the parse exception propagate.
 */
using System.Reflection;
using System;
using SolriTro.Configuration;
using System.Net;
using System.Net.NetworkInformation;
using System.Management.Instrumentation;
using SolriTro.Tools;

namespace LORSADEX.Configuration
{
    /// <summary>
    /// Holds no persisted state itself apart from a few cached fields. Every stored setting goes
    /// through the inherited GetValue and SetValue, using the key written inline in each property.
    /// </summary>
    public class PlayerSettings : ConfigBaseSection, IPlayerSettings
    {
        /// <summary>
        /// Fallback strings handed to GetValue when a key is absent. The flags use "1" for on and
        /// "0" for off, and the numeric ones must stay parseable by int.Parse or the matching
        /// getter throws. model is returned as is and status is changed only by its setter; neither
        /// goes through storage.
        /// </summary>
        private string model = "Player";
        private string status = "RUN";
        private string autostart = "1";
        private string showLoadInfo = "1";
        private string runOffline = "1";
        private string cacheViewers = "0";
        private string vInit_Timeout = "10";
        private string vLoad_Timeout = "20";
        private string allowMultipleInstances = "0";
        private string userBasedConfig = "0";
        private string minPlayTime = "5";
        private string minversion = "7.1";

        /// <summary>
        /// Last address fetched by the IPAddress getter. The getter overwrites it on every read, so
        /// a value assigned through the setter is replaced the next time the property is read.
        /// </summary>
        private System.Net.IPAddress ipAddress;
        public System.Net.IPAddress IPAddress
        {
            get
            {
                try
                {
                    // Looked up fresh on every read rather than cached. Any exception from the
                    // lookup is swallowed and IPAddress.None is returned, so callers should
                    // compare against IPAddress.None instead of expecting an exception.
                    ipAddress = IPUtils.GetMyIp();
                    return ipAddress;
                }
                catch
                {
                    return System.Net.IPAddress.None;
                }
            }

            set
            {
                ipAddress = value;
            }
        } 

        private string macAddress;
        public string MacAddress
        {
            get
            {
                // A never-set MAC address reads as an empty string, never null. The setter can
                // still store null, and the next read turns it into an empty string.
                if (macAddress == null)
                    macAddress = "";
                return macAddress;
            }
            set
            {
                macAddress = value;
            }
        }

        /// <summary>
        /// Fixed to "Player"; it has no setter and is not stored in configuration.
        /// </summary>
        public string Model
        {
            get { return model; }
        }

        private string version;
        public string Version
        {
            get
            {
                if (version == null)
                    version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                return version;
            }
        }

        public string Name
        {
            get
            {
                // Falls back to the computer's name when no Player_Name is stored. MachineName
                // below always returns the raw computer name, whatever this setting holds.
                return GetValue("Player_Name", System.Environment.MachineName);
            }
            set
            {
                SetValue("Player_Name", value);
            }
        }
        
        public string MachineName
        {
            get
            {
                return System.Environment.MachineName;
            }
        }

        public string CurrentUser
        {
            get
            {
                // Read from the environment on each call; nothing is stored.
                return System.Environment.UserName;
            }
        }

        public string Status
        {
            get
            {
                // Held only in memory and starts as "RUN". A new instance always starts from that
                // value, whatever was set on another instance.
                return status;
            }
            set
            {
                status = value;
            }
        }

        public bool AutoStart
        {
            get
            {
                // Only the exact string "1" means true: a stored "true", "True" or " 1" all read
                // as false, and the setter writes only "1" or "0". The same rule holds for every
                // other flag whose fallback comes from a one/zero field.
                return GetValue("Player_AutoStart", autostart) == "1" ? true : false;
            }
            set
            {
                if (value)
                {
                    SetValue("Player_AutoStart", "1");
                }
                else
                {
                    SetValue("Player_AutoStart", "0");
                }
            }
        }

        public bool ShowLoadInfo
        {
            get
            {
                return GetValue("Player_ShowLoadInfo", showLoadInfo) == "1" ? true : false;
            }
            set
            {
                if (value)
                {
                    SetValue("Player_ShowLoadInfo", "1");
                }
                else
                {
                    SetValue("Player_ShowLoadInfo", "0");
                }

            }
        }

        public bool RunOffline
        {
            get
            {
                return GetValue("Player_RunOffline", runOffline) == "1" ? true : false;
            }
            set
            {
                if (value)
                {
                    SetValue("Player_RunOffline", "1");
                }
                else
                {
                    SetValue("Player_RunOffline", "0");
                }
            }
        }

        private string osVersion;
        public string OsVersion
        {
            get
            {
                // Cached on first read like Version, so later reads on the same instance return
                // the first result.
                if (osVersion == null)
                    osVersion = OperatingSystemVersion.Current.GetVerboseVersion();
                return osVersion;
            }
        }

        public string Identifier
        {
            // When Player_Identifier is missing, the fallback handed to GetValue is a Guid created
            // on that call. Two reads without a stored value can therefore return different
            // strings; setting the property stores one identifier under the key.
            get { return GetValue("Player_Identifier", Guid.NewGuid().ToString()); }
            set { SetValue("Player_Identifier", value); }
        }

        public bool CacheViewers
        {
            get
            {
                return GetValue("Player_CacheViewers", cacheViewers) == "1" ? true : false;
            }
            set
            {
                if (value)
                {
                    SetValue("Player_CacheViewers", "1");
                }
                else
                {
                    SetValue("Player_CacheViewers", "0");
                }
            }
        }

        public int VInitTimeout
        {
            get
            {
                // int.Parse has no fallback here: a non-numeric stored value such as "ten" throws
                // FormatException to the caller. The same holds for every int property in this
                // class. The default "10" comes from the vInit_Timeout field.
                return int.Parse(GetValue("Player_VInitTimeout", vInit_Timeout));
            }
            set
            {
                SetValue("Player_VInitTimeout", value.ToString());
            }
        }

        public int VLoadTimeout
        {
            get
            {
                // The fallback "20" comes from vLoad_Timeout.
                return int.Parse(GetValue("Player_VLoadTimeout", vLoad_Timeout));
            }
            set
            {
                SetValue("Player_VLoadTimeout", value.ToString());
            }
        }

        public bool AllowMultipleInstances
        {
            get
            {
                return GetValue("Player_AllowMultipleInstances", allowMultipleInstances) == "1" ? true : false;
            }
            set
            {
                if (value)
                {
                    SetValue("Player_AllowMultipleInstances", "1");
                }
                else
                {
                    SetValue("Player_AllowMultipleInstances", "0");
                }
            }
        }

        public bool UserBasedConfig
        {
            get
            {
                return GetValue("Player_UserBasedConfig", userBasedConfig) == "1" ? true : false;
            }
            set
            {
                if (value)
                {
                    SetValue("Player_UserBasedConfig", "1");
                }
                else
                {
                    SetValue("Player_UserBasedConfig", "0");
                }
            }
        }

        public bool EnableDebugServer
        {
            get
            {
                // Uses the True/False encoding, with false.ToString() supplying "False" as the
                // default. bool.Parse accepts any casing of true or false but throws on anything
                // else, including "1", and this getter does not catch it.
                return bool.Parse(GetValue("EnableDebugServer", false.ToString()));
            }
            set
            {
                SetValue("EnableDebugServer", value.ToString());
            }
        }

        public bool DisableErrorReporting
        {
            get
            {
                // Defaults to true, so the value stays true unless the key is explicitly set to
                // False. A malformed value throws, as in EnableDebugServer.
                return bool.Parse(GetValue("DisableErrorReporting", true.ToString()));
            }
            set
            {
                SetValue("DisableErrorReporting", value.ToString());
            }
        }

        public int MinPlayTime
        {
            get
            {
                // The key name, Player_DefaultMinPlayTime, differs from the property name. Its
                // fallback "5" comes from minPlayTime.
                return int.Parse(GetValue("Player_DefaultMinPlayTime", minPlayTime));
            }
            set
            {
                SetValue("Player_DefaultMinPlayTime", value.ToString());
            }
        }

        public TimeSpan FileKeepTime
        {
            get
            {
                TimeSpan ret;
                try
                {
                    // The default is serialized with TimeSpan.ToString, here "7.00:00:00"
                    // (days.hours:minutes:seconds), and parsed back. A missing key and a malformed
                    // value therefore both end at seven days. A stored value must use the same
                    // form, e.g. "1.12:00:00" for a day and a half. Each TimeSpan property below
                    // repeats this pattern with its own default.
                    ret = TimeSpan.Parse(GetValue("Player_FileKeepTime", new TimeSpan(7, 0, 0, 0).ToString()));
                }
                catch
                {
                    ret = new TimeSpan(7, 0, 0, 0);
                }
                return ret;
            }
            set
            {
                SetValue("Player_FileKeepTime", value.ToString());
            }
        }

        public TimeSpan TempFileKeepTime
        {
            get
            {
                TimeSpan ret;
                try
                {
                    // Six hours, written "06:00:00". The four-argument constructor takes days
                    // first, so (0, 6, 0, 0) means six hours, not six days.
                    ret = TimeSpan.Parse(GetValue("Player_TempFileKeepTime", new TimeSpan(0, 6, 0, 0).ToString()));
                }
                catch
                {
                    ret = new TimeSpan(0, 6, 0, 0);
                }
                return ret;
            }
            set
            {
                SetValue("Player_TempFileKeepTime", value.ToString());
            }
        }

        public TimeSpan DownloadRetryTimeout
        {
            get
            {
                TimeSpan ret;
                try
                {
                    // Thirty seconds ("00:00:30"), used both as the stored default and when
                    // parsing fails.
                    ret = TimeSpan.Parse(GetValue("Player_DownloadRetryTimeout", new TimeSpan(0, 0, 0, 30).ToString()));
                }
                catch
                {
                    ret = new TimeSpan(0, 0, 0, 30);
                }
                return ret;
            }
            set
            {
                SetValue("Player_DownloadRetryTimeout", value.ToString());
            }
        }

        public TimeSpan ServerCheckInterval
        {
            get
            {
                TimeSpan ret;
                try
                {
                    // Five seconds by default; a stored "00:01:00" yields one minute.
                    ret = TimeSpan.Parse(GetValue("Player_ServerCheckInterval", new TimeSpan(0, 0, 0, 5).ToString()));
                }
                catch
                {
                    ret = new TimeSpan(0, 0, 0, 5);
                }
                return ret;
            }
            set
            {
                SetValue("Player_ServerCheckInterval", value.ToString());
            }
        }

        public TimeSpan ServerRetryInterval
        {
            get
            {
                TimeSpan ret;
                try
                {
                    ret = TimeSpan.Parse(GetValue("Player_ServerRetryInterval", new TimeSpan(0, 0, 0, 30).ToString()));
                }
                catch
                {
                    ret = new TimeSpan(0, 0, 0, 30);
                }
                return ret;
            }
            set
            {
                SetValue("Player_ServerRetryInterval", value.ToString());
            }
        }

        public int UpgradeRetryMaxCount
        {
            get
            {
                // The fallback "10" is written inline rather than kept in a field.
                return int.Parse(GetValue("Player_UpgradeRetryMaxCount", "10"));
            }
            set
            {
                SetValue("Player_UpgradeRetryMaxCount", value.ToString());
            }
        }

        public override string SectionName
        {
            // Returns the class name, "PlayerSettings", as the section name. Renaming the class
            // changes the section name this returns, which ties stored values to the class name.
            get { return typeof(PlayerSettings).Name; }
        }

        public int ProcessSortMethod
        {
            get
            {
                // Defaults to 3; the number is returned as stored, with no range check here.
                return int.Parse(GetValue("Player_ProcessSortMethod", "3"));
            }
            set
            {
                SetValue("Player_ProcessSortMethod", value.ToString());
            }
        }

        public string WindowsParameters
        {
            get
            {
                // Returned as one pipe-separated string; splitting and interpreting the names is
                // left to the caller.
                return GetValue("Player_WindowsParameters", "WS_EX_NOACTIVATE|WS_EX_TOOLWINDOW|WS_EX_TOPMOST");
            }
            set
            {
                SetValue("Player_WindowsParameters", value);
            }
        }

        public TimeSpan WindowSortInterval
        {
            get
            {
                TimeSpan ret;
                try
                {
                    // One second, "00:00:01".
                    ret = TimeSpan.Parse(GetValue("Player_WindowSortInterval", new TimeSpan(0, 0, 0, 1).ToString()));
                }
                catch
                {
                    ret = new TimeSpan(0, 0, 0, 1);
                }
                return ret;
            }
            set
            {
                SetValue("Player_WindowSortInterval", value.ToString());
            }
        }

        public string UserData1
        {
            get
            {
                // The three UserData keys have no Player_ prefix and default to an empty string;
                // any text is stored unchanged.
                return GetValue("UserData1", "");
            }
            set
            {
                SetValue("UserData1", value);
            }
        }

        public string UserData2
        {
            get
            {
                return GetValue("UserData2", "");
            }
            set
            {
                SetValue("UserData2", value);
            }
        }

        public string UserData3
        {
            get
            {
                return GetValue("UserData3", "");
            }
            set
            {
                SetValue("UserData3", value);
            }
        }

        public string RestartPlayerCronJob
        {
            get
            {
                // The default is a seven-field schedule string returned verbatim; nothing here
                // checks its syntax.
                return GetValue("RestartPlayerCronJob", "0 0 3 1/1 * ? *");
            }
            set
            {
                SetValue("RestartPlayerCronJob", value);
            }
        }

        public string RestartPlayerComputerCronJob
        {
            get
            {
                return GetValue("RestartPlayerComputerCronJob", "");
            }
            set
            {
                SetValue("RestartPlayerComputerCronJob", value);
            }
        }

        public TimeSpan CronJobTimeRange
        {
            get
            {
                TimeSpan ret;
                try
                {
                    // The three-argument constructor takes hours, minutes and seconds, so the
                    // default is one hour, "01:00:00". The four-argument form used elsewhere
                    // starts with days instead.
                    ret = TimeSpan.Parse(GetValue("CronJobTimeRange", new TimeSpan(1, 0, 0).ToString()));
                }
                catch
                {
                    ret = new TimeSpan(1, 0, 0);
                }
                return ret;
            }
            set
            {
                SetValue("CronJobTimeRange", value.ToString());
            }
        }

        public TimeSpan ProcessTimeOut
        {
            get
            {
                TimeSpan ret;
                try
                {
                    ret = TimeSpan.Parse(GetValue("Player_ProcessTimeOut", new TimeSpan(0, 0, 0, 5).ToString()));
                }
                catch
                {
                    ret = new TimeSpan(0, 0, 0, 5);
                }
                return ret;
            }
            set
            {
                SetValue("Player_ProcessTimeOut", value.ToString());
            }
        }

        public TimeSpan PlayDoneTimeOut
        {
            get
            {
                TimeSpan ret;
                try
                {
                    // The five-argument constructor adds milliseconds, giving 300 ms, serialized
                    // as "00:00:00.3000000". A stored "00:00:00.3" parses to the same value.
                    ret = TimeSpan.Parse(GetValue("Player_PlayDoneTimeOut", new TimeSpan(0, 0, 0, 0, 300).ToString()));
                }
                catch
                {
                    ret = new TimeSpan(0, 0, 0, 0, 300);
                }
                return ret;
            }
            set
            {
                SetValue("Player_PlayDoneTimeOut", value.ToString());
            }
        }

        public string ConfigVersion
        {
            get
            {
                // Falls back to minversion, "7.1", when no ConfigVersion is stored. The value is
                // returned as plain text; nothing here parses it as a version.
                return GetValue("ConfigVersion", minversion);
            }
            set
            {
                SetValue("ConfigVersion", value);
            }
        }

        public TimeSpan UpgradeAcceptTime
        {
            get
            {
                TimeSpan ret;
                try
                {
                    // Three minutes, since the four-argument form is days, hours, minutes,
                    // seconds.
                    ret = TimeSpan.Parse(GetValue("UpgradeAcceptTime", new TimeSpan(0, 0, 3, 0).ToString()));
                }
                catch
                {
                    ret = new TimeSpan(0, 0, 3, 0);
                }
                return ret;
            }
            set
            {
                SetValue("UpgradeAcceptTime", value.ToString());
            }
        }

        public bool ConvertRssFeedsToUTF8
        {
            get
            {
                try
                {
                    // Wrapped in try/catch, unlike EnableDebugServer, so a malformed value falls
                    // back to true instead of throwing.
                    return bool.Parse(GetValue("ConvertRssFeedsToUTF8", "True"));
                }
                catch
                {
                    return true;
                }
            }
            set
            {
                SetValue("ConvertRssFeedsToUTF8", value.ToString());
            }
        }

        public TimeSpan PlayListLookAhead
        {
            get
            {
                TimeSpan ret;
                try
                {
                    // Five days, "5.00:00:00".
                    ret = TimeSpan.Parse(GetValue("PlayListLookAhead", new TimeSpan(5, 0, 0, 0).ToString()));
                }
                catch
                {
                    ret = new TimeSpan(5, 0, 0, 0);
                }
                return ret;
            }
            set
            {
                SetValue("PlayListLookAhead", value.ToString());
            }
        }

        public bool HoldPlaylistUntilAllFilesAreDownloaded
        {
            get
            {
                try
                {
                    return bool.Parse(GetValue("HoldPlaylistUntilAllFilesAreDownloaded", "True"));
                }
                catch
                {
                    return true;
                }
            }
            set
            {
                SetValue("HoldPlaylistUntilAllFilesAreDownloaded", value.ToString());
            }
        }

        public bool HoldPlayListUntilDelayedFilesAreDownloaded
        {
            get
            {
                try
                {
                    // Defaults to false, and a malformed value also reads as false.
                    return bool.Parse(GetValue("HoldPlayListUntilDelayedFilesAreDownloaded", "False"));
                }
                catch
                {
                    return false;
                }
            }
            set
            {
                SetValue("HoldPlayListUntilDelayedFilesAreDownloaded", value.ToString());
            }
        }

        public bool UseVideoOnlyOptimization
        {
            get
            {
                try
                {
                    return bool.Parse(GetValue("UseVideoOnlyOptimization", "True"));
                }
                catch
                {
                    return true;
                }
            }
            set
            {
                SetValue("UseVideoOnlyOptimization", value.ToString());
            }
        }
        
        public bool CheckForOldPlayersBeforeStart
        {
            get
            {
                try
                {
                    return bool.Parse(GetValue("CheckForOldPlayersBeforeStart", "True"));
                }
                catch
                {
                    return true;
                }
            }
            set
            {
                SetValue("CheckForOldPlayersBeforeStart", value.ToString());
            }
        }

        public bool KillOldPlayersRunningBeforeStart
        {
            get
            {
                try
                {
                    return bool.Parse(GetValue("KillOldPlayersRunningBeforeStart", "False"));
                }
                catch
                {
                    return false;
                }
            }
            set
            {
                SetValue("KillOldPlayersRunningBeforeStart", value.ToString());
            }
        }


        public bool Mute
        {
            get
            {
                try
                {
                    return bool.Parse(GetValue("Mute", false.ToString()));
                }
                catch
                {
                    return false;
                }
            }
            set
            {
                SetValue("Mute", value.ToString());
            }
        }

        public string StatisticGoogleAnalyticsUserID
        {
            get
            {
                // Stored under a key that starts with a lowercase s, unlike the property name;
                // keep that spelling when editing stored configuration.
                return GetValue("statisticGoogleAnalyticsUserID", "");
            }
            set
            {
                SetValue("statisticGoogleAnalyticsUserID", value);
            }
        }

        public int FullScreenZIndex
        {
            get
            {
                // Defaults to 100 and, like the other int settings, throws on non-numeric text.
                return int.Parse(GetValue("FullScreenZIndex", "100"));
            }
            set
            {
                SetValue("FullScreenZIndex", value.ToString());
            }
        }

        public bool ShowCursor
        {
            get
            {
                try
                {
                    return bool.Parse(GetValue("ShowCursor", "False"));
                }
                catch
                {
                    return true;
                }
            }
            set
            {
                SetValue("ShowCursor", value.ToString());
            }
        }

        public bool PreLoadUrl
        {
            get
            {
                try
                {
                    return bool.Parse(GetValue("PreLoadUrl", "True"));
                }
                catch
                {
                    return true;
                }
            }
            set
            {
                SetValue("PreLoadUrl", value.ToString());
            }
        }

        public bool RefreshWidget
        {
            get
            {
                try
                {
                    return bool.Parse(GetValue("RefreshWidget", "False"));
                }
                catch
                {
                    return true;
                }
            }
            set
            {
                SetValue("RefreshWidget", value.ToString());
            }
        }

        public bool ShowScrollbars
        {
            get
            {
                try
                {
                    return bool.Parse(GetValue("ShowScrollbars", "False"));
                }
                catch
                {
                    return true;
                }
            }
            set
            {
                SetValue("ShowScrollbars", value.ToString());
            }
        }

        public int FullScreenZIndexWithOffset
        {
            // Plain auto-property, never read from or written to configuration, unlike
            // FullScreenZIndex above. It starts at 0 on each instance and holds whatever other
            // code assigns.
            get;
            set;
        }

        public bool HidePlayerBackground
        {
            get
            {
                try
                {
                    return bool.Parse(GetValue("HidePlayerBackground", "False"));
                }
                catch
                {
                    return true;
                }
            }
            set
            {
                SetValue("HidePlayerBackground", value.ToString());
            }
        }

        public bool UseUrlValidationRequest
        {
            get
            {
                bool ret;
                try
                {
                    // Same True/False pattern, falling back to false for both a missing key and a
                    // malformed value.
                    ret = bool.Parse(GetValue("UseUrlValidationRequest", false.ToString()));
                }
                catch
                {
                    ret = false;
                }
                return ret;
            }
            set
            {
                SetValue("UseUrlValidationRequest", value.ToString());
            }
        }

        public bool KeepTempData
        {
            get
            {
                bool ret;
                try
                {
                    ret = bool.Parse(GetValue("KeepTempData", false.ToString()));
                }
                catch
                {
                    ret = false;
                }
                return ret;
            }
            set
            {
                SetValue("KeepTempData", value.ToString());
            }
        }

        public bool ReportPlayerStatus
        {
            get
            {
                bool ret;
                try
                {
                    ret = bool.Parse(GetValue("ReportPlayerStatus", true.ToString()));
                }
                catch
                {
                    ret = false;
                }
                return ret;
            }
            set
            {
                SetValue("ReportPlayerStatus", value.ToString());
            }
        }
    }
}
