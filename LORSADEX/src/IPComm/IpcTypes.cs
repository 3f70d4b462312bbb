/*
 * Defines the command kinds, the event kinds, and the IPC message shape, which carries a command
 * type together with a playlist entry, display settings and text.
 */
using LORSADEX.Definitions;

namespace LORSADEX.IPComm
{
    public enum COMMAND_TYPE
    {
        INIT,
        LOAD,
        PLAY,
        STOP,
        MESSAGE,
        SHUTDOWN,
        SHOW,
        HIDE,
        DATA,
        BRING_TO_FRONT,
        WAIT
    }

    /// <summary>
    /// Events partly mirror commands, for example LOAD answered by LOAD_DONE or LOAD_FAILED.
    /// </summary>
    public enum EVENT_TYPE
    {
        REGISTER,
        INIT_DONE,
        INIT_FAILED,
        LOAD_DONE,
        LOAD_FAILED,
        PLAY_STARTED,
        PLAY_FAILED,
        PLAY_STOPPED,
        PLAY_DONE,
        TICK,
        REMOVE,
        MESSAGE,
        PLAY_TIME,
        REQUEST_DATA
    }

    public interface IIpcMessage
    {
        COMMAND_TYPE CommandType { get; set; }
        IPlayListEntry PlayList { get; set; }
        IRegionDisplaySettings ViewerSettings { get; set; }
        string Message { get; set; }
    }

}
