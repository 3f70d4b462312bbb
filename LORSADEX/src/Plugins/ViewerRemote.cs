/*
 * Represents one connected viewer process on the server side and forwards commands to it through
 * an IServerClientMethods remote. Each successful call stamps lastSeen, and Status turns OK into
 * FAILED once 15 seconds pass without one, so callers can spot a viewer that stopped answering.
 * Init and Load log failures and rethrow them, Show, Hide, Stop and Poke swallow them, and the
 * other commands let them propagate. Instances sort by the text of their process id.
 */
using log4net;
using LORSADEX.Configuration;
using LORSADEX.Definitions;
using LORSADEX.IPComm;
using LORSADEX.IPComm.Events;
using System;
using System.Runtime.InteropServices;

namespace LORSADEX.Plugins
{
    public class ViewerRemote : IViewerRemote, IComparable
    {
        public event Message MessageEvent;

        private ILog log = LogManager.GetLogger(typeof(ViewerRemote));

        private IServerClientMethods rem;
        private IntPtr id;
        private IntPtr handle;
        private string type;
        private DateTime lastSeen = DateTime.MinValue;
        /// <summary>
        /// How long Status tolerates no successful call before reporting FAILED.
        /// </summary>
        private TimeSpan tickTimeout = new TimeSpan(0, 0, 15);
        private IPlayListEntry entry;
        private IRegionDisplaySettings settings;
        private VIEWER_STATUS status;
        private PluginSettings configSettings;

        [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
        static extern IntPtr FindWindowByCaption(IntPtr ZeroOnly, string lpWindowName);

        /// <summary>
        /// Asks the remote for its process id and viewer type, and looks up a top-level window
        /// whose caption is the id's text. Off Windows, or when no such window exists, the handle
        /// stays zero. lastSeen starts now, so the 15-second window begins at creation.
        /// </summary>
        public ViewerRemote(IServerClientMethods remote, PluginSettings cSettings)
        {
            rem = remote;
            id = remote.GetProcessId();
            // FindWindow is in user32, which only Windows has
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                handle = FindWindowByCaption(IntPtr.Zero, id.ToString());
            type = rem.GetViewerType();
            Created = DateTime.Now;
            RunCount = 0;
            Status = VIEWER_STATUS.OK;
            lastSeen = DateTime.Now;
            configSettings = cSettings;
        }

        public void Connect(IServer server)
        {
            log.Debug("Connect remote to viewer  " + id);
        }

        public void DisConnect(IServer server)
        {
            log.Debug("Disconnect remote from viewer " + id);
        }

        public IPlayListEntry Entry { get => entry; }

        /// <summary>
        /// Copies every plugin setting into the region's configuration before serializing it to the
        /// remote. Failures are logged with process and type, then rethrown as a plain Exception
        /// that carries only the message.
        /// </summary>
        public void Init(IRegionDisplaySettings settings)
        {
            try
            {
                this.settings = settings;
                foreach (SolriTro.Configuration.SettingElement el in configSettings.Settings)
                {
                    settings.Configuration.SetValue(el.Name, el.Value);
                }
                rem.Init(settings.Serialize());
                lastSeen = DateTime.Now;
            }
            catch (Exception ex)
            {
                log.Warn("Failed to Init viewer for process " + ProcessId
                    + " Type=" + type + " " + ex.Message);
                log.Warn("", ex);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// The entry is stored before the remote call, so Entry returns it even when loading fails.
        /// </summary>
        public void Load(IPlayListEntry entry)
        {
            try
            {
                this.entry = entry;
                rem.Load(entry.Serialize());
                lastSeen = DateTime.Now;
            }
            catch (Exception ex)
            {
                log.Warn("Failed to Load entry for process " + ProcessId + " " + ex.Message);
                log.Warn("", ex);
                throw new Exception(ex.Message);
            }
        }

        public void Show()
        {
            try
            {
                rem.Show("Show");
                lastSeen = DateTime.Now;
            }
            catch
            {

            }
        }

        public void Hide()
        {
            try
            {
                rem.Hide("Hide");
                lastSeen = DateTime.Now;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Unlike Show, Hide and Stop, errors from this call and from Remove, BringToFront and Wait
        /// reach the caller.
        /// </summary>
        public void Start()
        {
            rem.StartPlayback("Start");
            lastSeen = DateTime.Now;
        }

        public void Stop()
        {
            try
            {
                rem.StopPlayback("Stop");
                lastSeen = DateTime.Now;
            }
            catch
            {

            }
        }

        public void Remove()
        {
            rem.Shutdown("Shutdown");
            lastSeen = DateTime.Now;
        }

        public void BringToFront()
        {
            rem.BringToFront("BringToFront");
            lastSeen = DateTime.Now;
        }

        public void Wait()
        {
            rem.Wait("Wait");
            lastSeen = DateTime.Now;
        }

        /// <summary>
        /// Drops the references; later forwarding calls then fail on the null remote, and only
        /// Show, Hide, Stop and Poke hide that failure.
        /// </summary>
        public void Dispose()
        {
            rem = null;
            type = null;
            entry = null;
            settings = null;
        }

        /// <summary>
        /// Returns whether the message reached the remote; a true result also restarts the Status
        /// timeout.
        /// </summary>
        public bool Poke()
        {
            try
            {
                rem.SendMessage("Poke");
                lastSeen = DateTime.Now;
                return true;
            }
            catch
            {

            }
            return false;
        }

        public IntPtr ProcessId
        {
            get
            {
                return id;
            }
        }

        public IntPtr WindowHandle
        {
            get
            {
                return handle;
            }
        }

        public string ViewerType
        {
            get
            {
                return type;
            }
        }

        public DateTime LastSeen
        {
            get
            {
                return lastSeen;
            }
        }

        /// <summary>
        /// Compares process ids as text, not as numbers, so 1200 sorts before 900 because '1' is
        /// less than '9'. Any object that is not an IViewerRemote throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is IViewerRemote)
            {
                return id.ToString().CompareTo(((IViewerRemote)obj).ProcessId.ToString());
            }
            else
            {
                throw new Exception("Wrong type");
            }

        }

        public DateTime Created { get; set; }

        public int RunCount { get; set; }

        /// <summary>
        /// The timeout is checked on each read. Once lastSeen plus 15 seconds has passed, an OK
        /// status becomes FAILED and stays so until it is set again, even if later calls succeed.
        /// </summary>
        public VIEWER_STATUS Status
        {
            get
            {
                if (status == VIEWER_STATUS.OK && lastSeen.Add(tickTimeout) <= DateTime.Now)
                {
                    status = VIEWER_STATUS.FAILED;
                }
                return status;
            }
            set
            {
                status = value;
            }
        }

        public override string ToString()
        {
            return ProcessId + " wHandle=" + WindowHandle + " type=" + type;
        }
    }
}
