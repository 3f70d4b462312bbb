/*
 * Declares the integer-backed enums shared across the entities layer: tree item kinds, player and
 * screen types, user roles, player and server statuses, event and task types, settings kinds,
 * trigger actions, playback modes and permission keys. Members without an explicit value take the
 * previous member's value plus one, starting at zero, so inserting, removing or reordering such a
 * member shifts every later value. Several enums assign numbers explicitly and leave gaps or start
 * at one.
 */
namespace LorvoDex.Entities
{
    /// <summary>
    /// Implicit values run from Group 0 through PlayerProfile 17, and Profile is an alias of 17.
    /// </summary>
    public enum TreeViewItemTypes
    {
        Group,
        Player,
        Screen,
        Template,
        Layer,
        User,
        MediaItem,
        Site,
        UserProfile,
        MediaLibraryFolder,
        DataSource,
        Trigger,
        TriggerView,
        LayerProfile,
        Booking,
        License,
        MediaServer,
        PlayerProfile,
        /// <summary>
        /// An alias shares its value, so converting 17 to text may give either name, and counting
        /// continues from it: Dashboard becomes 18, not 19.
        /// </summary>
        Profile = PlayerProfile,
        Dashboard,
        Server,
        SiteTheme,
        EmailTemplate,

        /// <summary>
        /// Policy continues the sequence at 22 after EmailTemplate 21; the blank line does not
        /// affect numbering.
        /// </summary>
        Policy,
        Criteria,
        Automation
    }
    /// <summary>
    /// No member has the value 6, so a cast from 6 produces an unnamed value that Enum.IsDefined
    /// rejects.
    /// </summary>
    public enum PlayerTypes
    {
        PLAYER = 0,
        NETX = 1,
		SMIL_MINI_SCREEN = 2,
		WEB_PLAYER = 3,
		SMIL_PRO = 4,
        SMIL_STANDARD = 5,
        GENERICHTML5 = 7
    }

    public enum ScreenTypes
    {
        STANDARD = 0,
        PRO = 1
    }

    /// <summary>
    /// Declaration order does not matter here because every member is numbered explicitly; the
    /// value 4 has no name.
    /// </summary>
    public enum UserTypes
    {
        Normal = 1,
        /// <summary>
        /// Player is 0, so default(UserTypes) and an unset UserTypes field read as Player.
        /// </summary>
        Player = 0,
        Admin = 2,
        SiteAdmin = 3,
        SystemAccount = 5
    }

    public enum PlayerStatus
    {
        Unknown = 0,
        Registered = 1,
        Playing = 2,
        EmptyPlaylist = 3,
        NoActiveScreens = 4,
        NoContentToPlayNow = 5,
        Standby = 6,
        Upgrading = 7,
        AskingForPlaylist = 8,
        UpdatedPlayerSettings = 9,
        ComputerRestarting = 10,
        PlayerRestarting = 11,
        UpdatedScreenshot = 12,
        ComputerShuttingdown = 13,
    }

    /// <summary>
    /// Implicit numbering makes Queued 0, so an uninitialized status reads as Queued; Failed is 5.
    /// </summary>
    public enum ServerTaskStatuses
    {
        Queued,
        Running,
        Finished,
        RunFailed,
        Aborted,
        Failed
    }

    /// <summary>
    /// Numbering starts at 1, so default(ServerTaskTypes), which is 0, matches no named member.
    /// </summary>
    public enum ServerTaskTypes
    {
        Conversion = 1,
        Core = 2
    }

    public enum ServerType
    {
        Server = 0,
        MediaServer = 1,
        Sync = 2,
        Converter = 3,
        ConferenceImporter = 4
    }

    public enum ServerRoleType
    {
        Output,
        Input,
        Core,
        Converter
    }

    public enum ServerEventTypes
    {
        UnknownEvent = 0,
        ClearCache = 1,
        ServerRestart = 2
    }

    /// <summary>
    /// This enum also starts at 1, leaving 0 unnamed.
    /// </summary>
    public enum ServerCoreSecondaryTaskTypes
    {
        UpdateAllChannelThumbnails = 1,
        UpdateAllMediaThumbnails = 2,
        UpdateMediaThumbnails = 3,
        UpdateMediaThumbnail = 4
    }

    public enum SynchronizerEventTypes
    {
        UnknownEvent = 0,
        SynchronizerChanged = 1
    }

    /// <summary>
    /// Members are listed out of numeric order, but each one carries an explicit value, so the
    /// order here has no effect.
    /// </summary>
    public enum PlayerEventTypes
    {
        PlaylistChanged = 2,
        PlayerChanged = 1,
        UnknownEvent = 0,
        PlayerUpgrade = 3,
        PlayerRestart = 4,
        ComputerRestart = 5,
        CreateSnapshot = 6,
        ComputerShutdown = 7,
        ComputerWakeOnLan = 8,
        TriggerChanged = 9
    }

    public enum SynchronizerStatus
    {
        Unknown = 0,
        Registered = 1,
        Upgrading = 2,
        Restarting = 3
    }

    /// <summary>
    /// Unknown is pinned to 0, and the rest follow as 1 through 4, from ServerSettings to
    /// UserProfileSettings.
    /// </summary>
    public enum SettingsTypes
    {
        Unknown = 0,
        ServerSettings,
        InternalServerSettings,
        SiteSettings,
        UserProfileSettings
    }

    public enum TriggerActions
    {
        None = 0,
        Show = 1,
        /// <summary>
        /// Hide implicitly takes 2, one more than Show.
        /// </summary>
        Hide
    }

    /// <summary>
    /// The values are Auto 0, Live 1 and Snapshots 2; the trailing comma is allowed and adds
    /// nothing.
    /// </summary>
    public enum PlaybackModes
    {
        Auto = 0,
        Live,
        Snapshots,
    }

    /// <summary>
    /// Every member here is implicit except one alias, so each value is its position counted from
    /// PermissionRoot 0, adjusted for the alias; adding a member anywhere but the end renumbers all
    /// the members that follow it.
    /// </summary>
    public enum PermissionTypes
    {
        PermissionRoot = 0,
        CalendarPage,
        Booking,
        Booking_Mine,
        Booking_Others,
        Booking_CreateEditDelete,
        Booking_EditDelete_Others,
        Booking_Read,
        Booking_Read_Others,
        Booking_Media,
        Booking_AddLocalFiles,
        Booking_AddUrl,
        Booking_AddRss,
        Booking_AddFromMediaLibrary,
        Booking_Priority,
        Booking_Priority_Low,
        Booking_Priority_Normal,
        Booking_Priority_High,
        Booking_Description,
        StatusPage,
        StatusPage_NotUsed,
        AdminPage,
        AdminPage_PlayersTab,
        AdminPage_ScreensTab,
        AdminPage_FoldersTab,
        AdminPage_ScreenLayoutsTab,
        AdminPage_LayersTab,
        AdminPage_GroupsTab,
        AdminPage_UsersTab,
        AdminPage_MediaServersTab,
        AdminPage_LicensesTab,
        AboutPage,
        UserAccountPage,
        UserAccount_ChangePassword,
        Booking_Log,
        ShowSupportInfo,
        ShowSalesInfo,
        MediaLibraryPage,
        MediaLibrary_AddLocalFiles,
        MediaLibrary_AddUrl,
        MediaLibrary_AddRss,
        AdminPage_SynchronizersTab,

        /// <summary>
        /// The QuickPublish block continues from AdminPage_SynchronizersTab at 41, starting at 42.
        /// </summary>
        QuickPublish_Page,
        QuickPublish_Booking,        
        QuickPublish_Booking_Media,
        QuickPublish_Booking_AddLocalFiles,
        QuickPublish_Booking_AddUrl,
        QuickPublish_Booking_AddRss,
        QuickPublish_Booking_AddFromMediaLibrary,
        QuickPublish_Booking_QuickPublish,
        QuickPublish_Booking_Settings,
        QuickPublish_Booking_Time,
        QuickPublish_Booking_Priority,
        QuickPublish_Booking_Priority_Low,
        QuickPublish_Booking_Priority_Normal,
        QuickPublish_Booking_Priority_High,
        QuickPublish_Booking_Name,
        QuickPublish_Booking_Recurrence,
        AdminPage_SettingsTab,
        MediaLibrary_ShowPrivateFolderInMediaLibrary,
        MediaLibrary_ShowSharedFolderInMediaLibrary,

        /// <summary>
        /// AdminPage_SitesTab lands on 61, after MediaLibrary_ShowSharedFolderInMediaLibrary at 60.
        /// </summary>
        AdminPage_SitesTab,

        /// <summary>
        /// This alias also equals 61, so the two names cannot be told apart at runtime, and a check
        /// for one also matches the other.
        /// </summary>
        AdminPage_TriggersTab = AdminPage_SitesTab,

        /// <summary>
        /// Counting resumes from the alias: Booking_AddVideoStream is 62, and so on down to
        /// App_QuickMessage at 142.
        /// </summary>
        Booking_AddVideoStream,
        Booking_AddTemplate,
        Booking_Frequences,
        Booking_Frequences_AddNewFrequences,
        Booking_ChooseScreen,
        Booking_ChooseScreen_SimpleView,
        Booking_ChooseScreen_DetailView,
        Booking_ChooseScreen_TreeView,
        Booking_ChooseScreen_LayerView,
        Booking_Status,
        Booking_Status_Inactive,
        Booking_Status_Published,
        Booking_Status_WaitingForApproval,
        Booking_Status_Template,
        Booking_Tags,
        Booking_Revisions,
        Calendar_AddBooking,
        Calendar_ChooseScreen,
        Calendar_ChooseScreen_SimpleView,
        Calendar_ChooseScreen_DetailView,
        Calendar_ChooseScreen_TreeView,
        Calendar_ChooseScreen_LayerView,
        AdminPage_PlayersTab_UpgradePlayer,
        AdminPage_PlayersTab_RegisterPlayer,
        AdminPage_PlayersTab_WebPlayers,
        AdminPage_PlayersTab_StatisticWidgets,
        AdminPage_PlayersTab_ManagePlayerVersions,
        AdminPage_PlayersTab_AdvancedPlayerSettings,
        AdminPage_ContentTab,
        AdminPage_ContentTab_Bookings,
        AdminPage_ContentTab_Media,
        AdminPage_ContentTab_Triggers,
        AdminPage_ContentTab_TriggerViews,
        AdminPage_DataSourcesTab,
        AdminPage_AdvancedTab,
        AdminPage_AdvancedTab_Status,
        AdminPage_AdvancedTab_Settings,
        Booking_Priority_Urgent,
        HelpPage,
        Booking_Status_Disapproved,
        AdminPage_LicensesTab_Status,
        AdminPage_LicensesTab_AddLicense,
        AdminPage_LicensesTab_LicenseKeys,
        MediaLibrary_CreateHtmlWidget,
        MediaLibrary_AddVideoStream,
        MediaLibrary_CreateNewFolder,
        AdminPage_ContentTab_Channels,
        CustomPage,
        ChannelCalendarPage,
        Booking_AddText,
        StatusPage_Restart_Player,
        StatusPage_View_Players,
        StatusPage_Refresh,
        MediaLibrary_ImportFolder,
        ChannelCalendar_AddBooking,
        Dashboard,
        Dashboard_Create,
        Dashboard_Change,
        MediaLibrary_EditMedia,
        MediaLibrary_EditMedia_EditTemplateContent,
        MediaLibrary_EditMedia_EditTemplateFeeds,
        MediaLibrary_EditMedia_EditTemplateSourceCode,
        MediaLibrary_EditMedia_DownloadFile,
        MediaLibrary_EditMedia_Delete,
        MediaLibrary_CreateChannel,
        Dashboard_AddPlayer,
        AdminPage_SitesView,
        AdminPage_SitesEdit,
        AdminPage_SitesLicenses,
        MediaLibraryTab,
        AdminPage_SitesTheme,
        AdminPage_SiteProfile,
        AdminPage_SiteAutomation,
        AdminPage_SiteCriteria,
        AdminPage_SitePolicy,
        Booking_FullScreen,
        Booking_Effect,
        Booking_Effect_Selection,
        Booking_Effect_Settings,
        Apps,
        App_QuickMessage

    }
}
