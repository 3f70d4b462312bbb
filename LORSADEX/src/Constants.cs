/*
 * Shared static values. IpcServerEndPointUri is built once at type initialization, so later
 * changes to ServerRemoteMethods do not update it.
 */
namespace LORSADEX
{
    public class Constants
    {
        public Constants()
        {
        }

        public static string ServerRemoteMethods = "SSP6Channel/ServerRemoteMethods";
        public static string IpcServerEndPointUri = "ipc://" + ServerRemoteMethods;

        public static string KillProcesses = "dw20,werfault";
        public static bool ConvertImages = true;
    }
}
