/*
 * Holds the player's identity, network and version details plus its runtime options. These cover
 * start-up, viewer timeouts, server polling, file retention, restart schedules, window ordering,
 * playlist holding and display choices. Model, Version and OsVersion are read-only; everything
 * else can be set.
 */
using System;
using System.Net;

namespace LORSADEX.Configuration
{
    public interface IPlayerSettings
    {
        IPAddress IPAddress { get; set; }
        string MacAddress { get; set; }
        string Model { get; }
        string Version { get; }
        string ConfigVersion { get; set; }
        string Name { get; set; }
        string Status { get; set; }
        bool AutoStart { get; set; }
        bool ShowLoadInfo { get; set; }
        bool RunOffline { get; set; }
        bool DisableErrorReporting { get; set; }
        string OsVersion { get; }
        string Identifier { get; set; }
        bool CacheViewers { get; set; }
        int VInitTimeout { get; set; }
        int VLoadTimeout { get; set; }
        int MinPlayTime { get; set; }
        bool AllowMultipleInstances { get; set; }
        bool UserBasedConfig { get; set; }
        /// <summary>
        /// These are two separate retention times, one for normal files and one for temporary
        /// files.
        /// </summary>
        TimeSpan FileKeepTime { get; set; }
        TimeSpan TempFileKeepTime { get; set; }
        TimeSpan DownloadRetryTimeout { get; set; }
        TimeSpan ServerCheckInterval { get; set; }
        TimeSpan ServerRetryInterval { get; set; }
        int UpgradeRetryMaxCount { get; set; }
        int ProcessSortMethod { get; set; }
        string WindowsParameters { get; set; }
        bool EnableDebugServer { get; set; }
        TimeSpan WindowSortInterval { get; set; }
        string UserData1 { get; set; }
        string UserData2 { get; set; }
        string UserData3 { get; set; }
        /// <summary>
        /// These are schedules kept as strings, one for restarting the player and one for
        /// restarting the computer.
        /// </summary>
        string RestartPlayerCronJob { get; set; }
        string RestartPlayerComputerCronJob { get; set; }
        TimeSpan ProcessTimeOut { get; set; }
        TimeSpan PlayDoneTimeOut { get; set; }
        bool ConvertRssFeedsToUTF8 { get; set; }
        TimeSpan PlayListLookAhead { get; set; }
        /// <summary>
        /// The first setting waits for every file; the second waits only for files held back by
        /// delayed transfer in IFileTransferSettings.
        /// </summary>
        bool HoldPlaylistUntilAllFilesAreDownloaded { get; set; }
        bool HoldPlayListUntilDelayedFilesAreDownloaded { get; set; }
        bool UseVideoOnlyOptimization { get; set; }
        bool CheckForOldPlayersBeforeStart { get; set; }
        bool KillOldPlayersRunningBeforeStart { get; set; }
        bool Mute { get; set; }
        string StatisticGoogleAnalyticsUserID { get; set; }
        /// <summary>
        /// These are two z-index values for full-screen windows, one with an offset applied.
        /// </summary>
        int FullScreenZIndex { get; set; }
        int FullScreenZIndexWithOffset { get; set; }
        bool ShowCursor { get; set; }
        bool PreLoadUrl { get; set; }
        bool RefreshWidget { get; set; }
        bool ShowScrollbars { get; set; }
        bool HidePlayerBackground { get; set; }
        bool UseUrlValidationRequest { get; set; }
        bool KeepTempData { get; set; }
        /// <summary>
        /// Communicate to the server a report about the player's status.
        /// </summary>
        bool ReportPlayerStatus { get; set; }
    }
}
