/*
 * Declares the enumerations and remote-viewer contract that drive a viewer through its life. STATE
 * lists the init, load and play stages, each with done, wait or failed variants, plus running and
 * shutdown. IViewerRemote combines commands such as Init, Load, Show, Start, Stop, Wait and Remove
 * with process and window handles. It also keeps creation time, last-seen time and run count,
 * raises a message event, and offers Poke as a liveness check.
 */
using LORSADEX.Definitions;
using LORSADEX.IPComm.Events;
using System;

namespace LORSADEX.Plugins
{
    public enum FLASH_TYPE
    {
        MOVIE, TIMELINE, UNDEFINED
    }

    public enum STATE
    {
        NONE,
        LOADED,
        WAIT,
        STOP,
        INIT_DONE,
        INIT_WAIT,
        INIT_FAILED,
        LOAD_DONE,
        LOAD_WAIT,
        LOAD_FAILED,
        PLAY_START,
        PLAY_DONE,
        PLAY_FAILED,
        PLAY_STOP,
        RUNNING,
        SHUTDOWN
    }

    public interface IViewerRemote
    {
        void Load(IPlayListEntry entry);
        void Init(IRegionDisplaySettings settings);
        void Show();
        void Hide();
        void Start();
        void Stop();
        void Remove();
        IPlayListEntry Entry { get; }
        IntPtr ProcessId { get; }
        IntPtr WindowHandle { get; }
        string ViewerType { get; }
        DateTime Created { get; set; }
        event Message MessageEvent;
        DateTime LastSeen { get; }
        int RunCount { get; set; }
        void DisConnect(LORSADEX.IPComm.IServer s);
        void Dispose();
        VIEWER_STATUS Status { get; set; }
        void Wait();
        /// <summary>
        /// Show the main viewer window and bring to the front
        /// </summary>
        void BringToFront();
        /// <summary>
        /// check if viewer is alive
        /// </summary>
        bool Poke();
    }
}
