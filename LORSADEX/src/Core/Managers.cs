/*
 * The running player's managers, filled by the player when it starts, so that the SDK, the
 * plug-ins and the modules reach them without a reference to the player itself.
 */
using LORSADEX.Configuration;
using LORSADEX.Definitions;

namespace LORSADEX.Core
{
    public static class Managers
    {
        public static PlayerConfigurationBase Configuration { get; set; }

        public static IConvertManager ConvertManager { get; set; }

        public static IFeedManager FeedManager { get; set; }

        public static IFileManager FileManager { get; set; }

        public static IModuleManager ModuleManager { get; set; }

        public static IViewerManager ViewerManager { get; set; }

        public static ITriggerManager TriggerManager { get; set; }

        public static IPlayListManager PlayListManager { get; set; }

        public static IProcessManager ProcessManager { get; set; }

        public static IPlayerActivityHook pHook { get; set; }

        public static bool ScreenSaverActive { get; set; }

        public static string LogLevel { get; set; }
    }
}
