/*
 * Keeps a fixed list of setting names, each with a category, and answers whether a setting name is
 * in that list and which category it belongs to. The list is built on the first read of Filter,
 * and every later call reuses it. A name is first checked for an exact match. Entries ending in an
 * asterisk then act as prefixes that match regardless of case. FilterEntry is the plain
 * name-and-category pair the list holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LORSADEX.Core.Settings
{
    public class SettingsFilter
    {
        /// <summary>
        /// Cached list; stays null until Filter is first read.
        /// </summary>
        private static List<FilterEntry> _filter;
        public static List<FilterEntry> Filter
        {
            get
            {
                // Built lazily: NewFilter runs on the first read, and later reads return the same
                // list instance, including any changes callers have made to it.
                if (_filter == null)
                {
                    _filter = NewFilter();
                }
                return _filter;
            }
        }


        /// <summary>
        /// Returns true for an exact, case-sensitive name match, or when the name begins with a
        /// wildcard entry's prefix. Example: "Plugin-1-guid" fails the exact check; the wildcard
        /// "plugin*" becomes "plugin", and the case-insensitive prefix test passes, so the result
        /// is true.
        /// </summary>
        public static bool Contains(string name)
        {
            //Checks if name exist
            if (Filter.Exists(a => a.Name == name))
                return true;

            //Check if name starts with one of the wildcard entries - e.g. plugin-1-guid
            List<string> items = Filter.FindAll(a => a.Name.EndsWith("*")).Select(b => b.Name.Replace("*", "")).ToList();
            // Replace removes every asterisk, not only a trailing one. This comparison ignores
            // case under the current culture, while the exact check above is case-sensitive.
            if (items.Exists(a => name.StartsWith(a, StringComparison.CurrentCultureIgnoreCase)))
                return true;

            return false;
        }

        /// <summary>
        /// Falls back to "Player" when no entry matches. So an unlisted name such as "Foo" gets
        /// "Player" even though Contains("Foo") is false, and the category alone does not show
        /// whether a name was listed.
        /// </summary>
        public static string GetCategory(string name)
        {
            // The exact lookup is case-sensitive and returns the first matching entry in list
            // order.
            FilterEntry item = Filter.Find(a => a.Name == name);
            if (item != null) return item.Category;
            //a name that Contains accepts through a wildcard entry takes that entry's category
            item = Filter.Find(a => a.Name.EndsWith("*") && name.StartsWith(a.Name.Replace("*", ""), StringComparison.CurrentCultureIgnoreCase));
            if (item != null) return item.Category;
            return "Player";
            
        }

        /// <summary>
        /// Every entry maps to Player except three: UserData1 to UserData3 map to UserData, and the
        /// single wildcard plugin* maps to Plugins.
        /// </summary>
        private static List<FilterEntry> NewFilter()
        {
            var filter = new List<FilterEntry>()
            {
                new FilterEntry("Display_Inactive_PowerOff","Player"),
                new FilterEntry("Display_Allow_Screensaver","Player"),
                new FilterEntry("Display_PowerOff","Player"),
                new FilterEntry("Display_HideTaskbar","Player"),
                new FilterEntry("Player_AutoStart","Player"),
                new FilterEntry("Player_ShowLoadInfo","Player"),
                new FilterEntry("Player_RunOffline","Player"),
                new FilterEntry("Player_DefaultMinPlayTime","Player"),
                new FilterEntry("Player_FileKeepTime","Player"),
                new FilterEntry("Player_DownloadRetryTimeout","Player"),
                new FilterEntry("Player_ServerCheckInterval", "Player"),
                new FilterEntry("Player_ServerRetryInterval", "Player"),
                new FilterEntry("EnableDebugServer", "Player"),
                new FilterEntry("Log_Level","Player"),
                new FilterEntry("Player_TempFileKeepTime","Player"),
                new FilterEntry("Display_Maximize","Player"),
                new FilterEntry("Display_AllDisplays","Player"),
                new FilterEntry("Display_HideMouse","Player"),
                new FilterEntry("UpgradeAcceptTime","Player"),
                new FilterEntry("Host", "Player"),
                new FilterEntry("port", "Player"),
                new FilterEntry("Protocol", "Player"),
                new FilterEntry("DisableErrorReporting", "Player"),
                new FilterEntry("WCFProfile", "Player"),
                new FilterEntry("UserData1", "UserData"),
                new FilterEntry("UserData2", "UserData"),
                new FilterEntry("UserData3","UserData"),
                new FilterEntry("Mute","Player"),
                new FilterEntry("RestartPlayerCronJob","Player"),
                new FilterEntry("RestartPlayerComputerCronJob","Player"),
                new FilterEntry("CronJobTimeRange","Player"),
                new FilterEntry("PlayListLookAhead","Player"),
                new FilterEntry("HoldPlaylistUntilAllFilesAreDownloaded","Player"),
                new FilterEntry("HoldPlayListUntilDelayedFilesAreDownloaded","Player"),
                new FilterEntry("UseDelayedFileTransfer","Player"),
                new FilterEntry("FileSizeThreshold","Player"),
                new FilterEntry("StartTime","Player"),
                new FilterEntry("EndTime","Player"),
                new FilterEntry("UseVideoOnlyOptimization","Player"),
                new FilterEntry("UseHardwareAcceleration","Player"),
                new FilterEntry("PreLoadMovie","Player"),
                new FilterEntry("HideBlackBorders","Player"),
                new FilterEntry("UseUrlValidationRequest","Player"),
                new FilterEntry("UseOldHideScrollbars","Player"),
                new FilterEntry("BrowserEmulationMode","Player"),
                new FilterEntry("ShowCursor","Player"),
                new FilterEntry("ShowScrollbars","Player"),
                new FilterEntry("PreLoadUrl","Player"),
                new FilterEntry("RefreshWidget","Player"),
                new FilterEntry("RssUserAgent","Player"),
                new FilterEntry("HidePlayerBackground","Player"),
                new FilterEntry("TriggerLayerHideDelay","Player"),
                new FilterEntry("VLCUserAgent","Player"),
                new FilterEntry("VLCProxyUrl","Player"),
                new FilterEntry("KeepTempData","Player"),
                new FilterEntry("ReportPlayerStatus","Player"),
                new FilterEntry("ShutdownMapping","Player"),
                new FilterEntry("plugin*", "Plugins")
            };

            return filter;
        }
    }

    /// <summary>
    /// Name may end in an asterisk to act as a prefix pattern in Contains and GetCategory; both
    /// fields are public and writable.
    /// </summary>
    public class FilterEntry
    {
        public string Name;
        public string Category;

        public FilterEntry(string name, string category)
        {
            this.Name = name;
            this.Category = category;
        }
    }

}
