/*
 * Runs each viewer as a separate process and manages its remote object over an IPC server. Init
 * reads the plugin XML into key/value settings, supported media, test media and conversion rules,
 * and Configuration and IpcServer supply the player settings and the server. CreateViewer either
 * reuses an idle cached remote or starts the viewer executable and polls newRemote, which the
 * registration event fills. Released viewers are either recycled or shut down; their process ids
 * then pass through rougeProcessList and processCheckList, where the Run thread's periodic pass
 * looks them up again and kills any still running. LOCK guards the remote lists shared by caller
 * threads, the IPC event and that thread.
 */
using log4net;
using LORSADEX.Configuration;
using LORSADEX.Core;
using LORSADEX.Definitions;
using LORSADEX.IPComm;
using LORSADEX.IPComm.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;

namespace LORSADEX.Plugins
{
    public abstract class GenericViewerHandler : IViewerPluginHandler
    {
        /// <summary>
        /// The logger is keyed to this base type, so derived plugins log under the same name unless
        /// they replace the field.
        /// </summary>
        protected ILog log = LogManager.GetLogger(typeof(GenericViewerHandler));

        /// <summary>
        /// In the Win32 API, passing 1 as hWndInsertAfter to SetWindowPos places the window at the
        /// bottom of the z-order.
        /// </summary>
        public const int HWND_BOTTOM = 1;

        /// <summary>
        /// Win32 imports for repositioning a window in the z-order and for reparenting a window
        /// under another window handle.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(int hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        [DllImport("USER32.DLL")]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        /// <summary>
        /// The member name, read through ToString, is the config key looked up in confData:
        /// "AboutPage".
        /// </summary>
        protected enum ABOUT_KEYS
        {
            AboutPage = 0,
        }

        /// <summary>
        /// The member names read through ToString are the confData keys "ProcessDirectory" and
        /// "ProcessName", which StartProcess and Stop use to locate and recognise the viewer
        /// executable.
        /// </summary>
        protected enum PROCESS_KEYS
        {
            ProcessDirectory = 0,
            ProcessName,
        }

        /// <summary>
        /// Filled by Init from the supportedMedia/media nodes and null until then; SupportsFileType
        /// and the Name setter walk it.
        /// </summary>
        protected SupportedMedia[] supportedMedia;

        protected TestMedia[] testMedia;

        protected string aboutPage;

        protected DirectoryInfo wDir;

        /// <summary>
        /// First stage of process cleanup: each entry pairs a process id with the time it becomes
        /// due. CheckRougeProcesses looks up each due id and moves any still running into
        /// processCheckList.
        /// </summary>
        private Core.MessageQueue<KeyValuePair<DateTime, IntPtr>> rougeProcessList = new Core.MessageQueue<KeyValuePair<DateTime, IntPtr>>();

        /// <summary>
        /// Second stage of process cleanup: a due id whose process still exists is killed and kept
        /// here until a later pass no longer finds it.
        /// </summary>
        private Core.MessageQueue<KeyValuePair<DateTime, IntPtr>> processCheckList = new Core.MessageQueue<KeyValuePair<DateTime, IntPtr>>();

        protected XmlDocument conf;

        protected Thread runningThread;

        /// <summary>
        /// Name/value pairs from the config/key nodes; the ABOUT_KEYS and PROCESS_KEYS names index
        /// it.
        /// </summary>
        protected SortedList<string, string> confData;

        /// <summary>
        /// Remotes currently handed out by CreateViewer, keyed by their process id; an id that is
        /// not here is treated as unknown by Destroy.
        /// </summary>
        private Dictionary<IntPtr, IViewerRemote> activeRemotes = new Dictionary<IntPtr, IViewerRemote>();

        /// <summary>
        /// Idle remotes kept for reuse when caching is on; CreateViewer takes from the front, and
        /// Maintain drops any created more than five minutes ago.
        /// </summary>
        private List<IViewerRemote> freeRemotes = new List<IViewerRemote>();

        protected IServer ipcServer;

        /// <summary>
        /// Conversion rules keyed as source media type, underscore, upper-cased source file type,
        /// or "*" for any file type.
        /// </summary>
        protected SortedList<string, IConvertInfo> convertInfo;

        protected IPlayerConfiguration configuration; // Contains the configuration

        protected PluginSettings configSettings;

        /// <summary>
        /// Remotes that have registered over IPC but have not yet been claimed, each with its
        /// registration time. CreateViewer claims them, and CheckRegisteredRemotes destroys any
        /// left for five seconds.
        /// </summary>
        protected List<KeyValuePair<DateTime, IViewerRemote>> newRemote;

        /// <summary>
        /// Built on the first SupportsFileType call and never rebuilt, so later changes to
        /// supportedMedia do not reach it.
        /// </summary>
        private SortedList<string, string> checkSupportedMedia;

        #region Configuration members
        /// <summary>
        /// The name of the plugin.
        /// </summary>
        private string name;

        /// <summary>
        /// The filename where the assembly is for this viewer.
        /// </summary>
        private string assemblyfilename;

        /// <summary>
        /// True if we are allowed to cache the viewers
        /// </summary>
        private bool cache;

        /// <summary>
        /// True if we are allowed multiple instances to be run in the same process.
        /// </summary>
        private bool allowMultipleInstance;

        /// <summary>
        /// My locking object.
        /// </summary>
        private readonly object LOCK = new object();

        /// <summary>
        /// Controls the lifetime of the loop running in the Run method.
        /// </summary>
        protected bool run = true;

        #endregion

        /// <summary>
        /// supportedMedia and testMedia stay null here; only Init assigns them.
        /// </summary>
        public GenericViewerHandler()
        {
            confData = new SortedList<string, string>();
            newRemote = new List<KeyValuePair<DateTime, IViewerRemote>>();
            convertInfo = new SortedList<string, IConvertInfo>();
        }

        #region IPluginHandler

        /// <summary>
        /// Name is read here to choose the PluginSettings section, so it must already be set. The
        /// loaded section is later handed to every ViewerRemote.
        /// </summary>
        public virtual void Configuration(IPlayerConfiguration conf)
        {
            configuration = conf;

            cache = conf.PlayerSettings.CacheViewers;
            allowMultipleInstance = conf.PlayerSettings.AllowMultipleInstances;
            configSettings = configuration.LoadSection<PluginSettings>(Name);
        }

        public virtual void Init(System.Xml.XmlDocument data)
        {
            // A key node without a name or value attribute, or a duplicate name (SortedList.Add
            // throws on duplicates), is wrapped and rethrown. This stops Init before any media or
            // conversion is read.
            XmlNodeList nodes = data.SelectNodes("//config/key");
            String key;
            String value;
            foreach (XmlNode node in nodes)
            {
                try
                {
                    key = node.Attributes["name"].Value;
                    value = node.Attributes["value"].Value;
                    confData.Add(key, value);
                }
                catch (Exception e)
                {
                    throw new Exception("Failed to parse configuration node " + node.InnerXml, e);
                }
            }

            // The about page is set only when the key is present and non-empty; otherwise
            // aboutPage keeps its previous value.
            if (  confData.ContainsKey( ABOUT_KEYS.AboutPage.ToString() ) 
               && confData[ABOUT_KEYS.AboutPage.ToString()] != null 
               && confData[ABOUT_KEYS.AboutPage.ToString()].Length > 0
               ) 
            {
                if (confData[ABOUT_KEYS.AboutPage.ToString()].StartsWith( "www") || confData[ABOUT_KEYS.AboutPage.ToString()].StartsWith("http"))
                {
                    aboutPage = confData[ABOUT_KEYS.AboutPage.ToString()];
                }
                else
                {
            // A relative entry is placed under the plugins folder: "about.html" becomes
            // "plugins\about.html". Values that start with "www" or "http" are kept as given.
            aboutPage = "plugins\\" + confData[ABOUT_KEYS.AboutPage.ToString()];
          }
            }

            // A media node missing its type or filetype attribute is skipped silently. The viewer
            // name starts as "" and is filled in by the Name setter.
            nodes = data.SelectNodes("//config/supportedMedia/media");
            string attrMedia, attrType, attrTarget;
            {
                List<SupportedMedia> lSupportedMedia = new List<SupportedMedia>();
                foreach (XmlNode node in nodes)
                {
                    try
                    {
                        attrMedia = node.Attributes["type"].Value;
                        attrType = node.Attributes["filetype"].Value;
                        lSupportedMedia.Add(new SupportedMedia(attrMedia, attrType, ""));
                    }
                    catch
                    {
                    }
                }
                supportedMedia = lSupportedMedia.ToArray();

                // Each child of a testobject becomes a MediaFile. If any attribute or child fails,
                // the whole test object is dropped.
                nodes = data.SelectNodes("//config/testMedia/testobject");
                {
                    List<TestMedia> lTestMedia = new List<TestMedia>();
                    foreach (XmlNode node in nodes)
                    {
                        try
                        {
                            attrMedia = node.Attributes["type"].Value;
                            attrType = node.Attributes["filetype"].Value;
                            attrTarget = node.Attributes["source"].Value;
                            TestMedia tMedia = new TestMedia(attrMedia, attrType,
                                                             attrTarget);
                            foreach (XmlNode child in node.ChildNodes)
                            {
                                tMedia.AddTestFile(new MediaFile(child));
                            }
                            lTestMedia.Add(tMedia);
                        }
                        catch
                        {
                        }
                    }
                    testMedia = lTestMedia.ToArray();

                    // A convert node missing sourcetype, resulttype or result is skipped by the
                    // empty catch.
                    nodes = data.SelectNodes("//config/conversions/convert");
                    foreach (XmlNode node in nodes)
                    {
                        try
                        {
                            attrMedia = node.Attributes["sourcetype"].Value;
                            attrType = node.Attributes["resulttype"].Value;
                            attrTarget = null;
                            String result = node.Attributes["result"].Value;
                            // Without a source attribute the rule applies to every file type of
                            // that media type.
                            if (node.Attributes["source"] != null)
                            {
                                attrTarget = node.Attributes["source"].Value;
                            }
                            else
                            {
                                attrTarget = "*";
                            }
                            ConvertInfo ci = new ConvertInfo();
                            ci.SourceMediaType = attrMedia;
                            ci.DestinationMediaType = attrType;
                            ci.SourceFileType = attrTarget;
                            // Builds the lookup key: sourcetype "Video" with source "mpg" gives
                            // "Video_MPG", and with no source it gives "Video_*". Only the file
                            // type is upper-cased, so the media type must match in case.
                            attrTarget = ci.SourceMediaType.ToString() + "_" + attrTarget.ToUpper();
                            ci.DestinationFileType = result;

                            // A later rule with the same key replaces the earlier one.
                            if (convertInfo.ContainsKey(attrTarget))
                            {
                                convertInfo.Remove(attrTarget);
                            }
                            convertInfo.Add(attrTarget, ci);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tries the exact rule first and then the wildcard rule. A file with media type "Video"
        /// and extension ".mpg" looks up "Video_MPG" and then "Video_*". It returns null when
        /// neither rule exists.
        /// </summary>
        public IConvertInfo ConvertMedia(IMediaFile mediaFile)
        {
            string key = mediaFile.MediaType.ToString() + "_" + mediaFile.Extension.Replace(".", "").ToUpper();
            if (convertInfo.ContainsKey(key))
            {
                return convertInfo[key];
            }

            key = mediaFile.MediaType.ToString() + "_*";
            if (convertInfo.ContainsKey(key))
            {
                return convertInfo[key];
            }

            return null;
        }

        public ISupportedMedia[] SupportedMedia()
        {
            return supportedMedia;
        }

        /// <summary>
        /// Media types and file types share one lookup set in SupportsFileType, so this passes the
        /// value straight through.
        /// </summary>
        public virtual bool SupportsMedia(string media)
        {
            return SupportsFileType(media);
        }

        /// <summary>
        /// Upper-cased media types and file types go into one set, so a query matches either kind.
        /// Calling this before Init fails, because supportedMedia is still null.
        /// </summary>
        public virtual bool SupportsFileType(string media)
        {
            if (checkSupportedMedia == null)
            {
                checkSupportedMedia = new SortedList<string, string>();
                foreach (ISupportedMedia sMedia in supportedMedia)
                {
                    if (checkSupportedMedia.ContainsKey(sMedia.MediaType.ToString().ToUpper()) == false)
                    {
                        checkSupportedMedia.Add(sMedia.MediaType.ToString().ToUpper(), null);
                    }
                    if (checkSupportedMedia.ContainsKey(sMedia.FileType.ToUpper()) == false)
                    {
                        checkSupportedMedia.Add(sMedia.FileType.ToUpper(), null);
                    }
                }
            }
            // A "*" given as either a type or a filetype in any media entry makes every query
            // succeed.
            if (checkSupportedMedia.ContainsKey("*"))
            {
                return true;
            }
            else
            {
                // Every dot is removed before the lookup, so ".jpg" and "jpg" both look up "JPG".
                string key = media.Replace(".", "").ToUpper();
                return checkSupportedMedia.ContainsKey(key);
            }
        }

        public ITestMedia[] TestMedia()
        {
            return testMedia;
        }

        /// <summary>
        /// Throws KeyNotFoundException if the configuration had no ProcessName key.
        /// </summary>
        public string ProcessName
        {
            get
            {
                return confData[PROCESS_KEYS.ProcessName.ToString()];
            }
        }

        /// <summary>
        /// Start a new instance of the viewer.
        /// Register it with the IPC channel.
        /// Return a remote object to communicate with it.
        /// </summary>
        public IViewerRemote CreateViewer(bool topLayer)
        {
            IViewerRemote remote = null;

            log.DebugFormat("{0} Create {0} Viewer", Name);
            // With caching on, the oldest idle remote is reused and moved to activeRemotes without
            // starting a process.
            if (cache)
            {
                lock (LOCK)
                {
                    if (freeRemotes.Count > 0)
                    {
                        remote = freeRemotes[0];
                        log.DebugFormat("{0} {1} Use viewer from cache", Name, remote.ProcessId);
                        freeRemotes.RemoveAt(0);
                        activeRemotes.Add(remote.ProcessId, remote);
                    }
                }
            }

            if (remote == null)
            {
                // If the executable is not found, StartProcess returns without starting anything,
                // and the loop below waits the full seven seconds.
                StartProcess(topLayer);

                // Now wait for the viewer to connect.... Very quick.
                DateTime timeout = DateTime.Now.AddSeconds(7);
                // Polls every 5 ms until the registration event queues a remote or seven seconds
                // pass.
                while (DateTime.Now < timeout)
                {
                    Thread.Sleep(5);

                    lock (LOCK)
                    {
                        if (newRemote.Count > 0)
                        {
                            // Takes the most recently registered remote, which is not necessarily
                            // the process just started. Entries left behind are reaped by
                            // CheckRegisteredRemotes after five seconds.
                            remote = newRemote[newRemote.Count - 1].Value;
                            newRemote.RemoveAt(newRemote.Count - 1);
                            activeRemotes.Add(remote.ProcessId, remote);
                            break;
                        }
                    }
                }
                if (remote != null)
                {
                    log.DebugFormat("{0} {1} New viewer created", Name, remote.ProcessId);
                }
                else
                {
                    log.DebugFormat("{0} Failed to create viewer! remote == null", Name);
                }
            }
            // Returns null when no viewer registered before the timeout.
            return remote;
        }

        /// <summary>
        /// Handles a process id reported by the caller. A known id is marked FAILED so that
        /// DestroyViewer shuts it down instead of caching it. An unknown non-zero id is queued for
        /// cleanup after ProcessTimeOut.
        /// </summary>
        public void Destroy(IntPtr process)
        {
            if (activeRemotes.ContainsKey(process))
            {
                log.InfoFormat("{0} {1} Remove rouge process", Name, process);
                IViewerRemote remote = activeRemotes[process];
                remote.Status = VIEWER_STATUS.FAILED;
                DestroyViewer(remote);
            }
            else
            {
                if (process != IntPtr.Zero)
                {
                    log.InfoFormat("{0} {1} Failed to find process in activeremotes. Add to rouge process list for delete", Name, process);
                    rougeProcessList.Add(new KeyValuePair<DateTime, IntPtr>(DateTime.Now.Add(configuration.PlayerSettings.ProcessTimeOut), process));
                }
            }
        }
        /// <summary>
        /// Destroy the viewer.
        /// Destroys the process is it exists.
        /// </summary>
        /// <param name="remote">The object controling the running ruprocess.</param>
        public void DestroyViewer(IViewerRemote remote)
        {
            // Removes the remote from activeRemotes. With caching on it is recycled unless it has
            // run too often or failed; otherwise it is shut down.
            lock (LOCK)
            {
                log.DebugFormat("{0} destroy viewer: {1}", Name, remote);
                if (remote != null)
                {
                    log.DebugFormat("{0} Remove viewer from activeRemotes", Name);
                    activeRemotes.Remove(remote.ProcessId);
                    if (cache)
                    {
                        ++remote.RunCount;
                        // RunCount is incremented before the test, so a remote whose count goes
                        // from 5 to 6 is destroyed rather than recycled.
                        if (remote.RunCount > 5 || remote.Status == VIEWER_STATUS.FAILED)
                        {
                            log.DebugFormat("{0} {1} CACHE, runCount={2} status={3} for {0} viewer", Name, remote.ProcessId, remote.RunCount, remote.Status);
                            InternalDestroyViewer(remote);
                        }
                        else
                        {
                            // Waits on the viewer, then hides it before it becomes available to
                            // the next CreateViewer.
                            remote.Wait();
                            log.DebugFormat("{0} Add remote {1} to queue for reuse", Name, remote.ProcessId);
                            remote.Hide();
                            freeRemotes.Add(remote);
                        }
                    }
                    else
                    {
                        log.DebugFormat("{0} {1} NO CACHE, will destroy {0} viewer", Name, remote.ProcessId);
                        InternalDestroyViewer(remote);
                    }
                }
                else
                {
                    log.WarnFormat("{0} DestroyViewer: Remote has been changed to null. This should not happen", Name);
                }
            }
        }

        /// <summary>
        /// Queues the process id for cleanup before touching the remote, so the process is still
        /// looked up after ProcessTimeOut even if Remove throws.
        /// </summary>
        private void InternalDestroyViewer(IViewerRemote remote)
        {
            if (remote != null)
            {
                IntPtr processHandle = remote.ProcessId;
                log.InfoFormat("{0} {1} Close viewer {0} timeout={2}", Name, processHandle, configuration.PlayerSettings.ProcessTimeOut);
                rougeProcessList.Add(new KeyValuePair<DateTime, IntPtr>(DateTime.Now.Add(configuration.PlayerSettings.ProcessTimeOut), processHandle));
                try
                {
                    // Make sure that the viewer doesn't attempt to talk to us when we disconnect from the IPC channel.
                    remote.Remove();
                }
                catch (Exception e)
                {
                    log.DebugFormat("{0} Failed to Shutdown viewer Id={1}. Let process garbage collector kill it. ", Name, processHandle);
                    log.Debug(Name + " ", e);
                }
                // Disconnect and Dispose run whether or not Remove succeeded; an exception from
                // them propagates to the caller.
                remote.DisConnect(ipcServer);
                remote.Dispose();
            }
            else
            {
                log.WarnFormat("{0} InternalDestroyViewer: Remote has been changed to null. This should not happen", Name);
            }
          remote = null;
        }

        public DirectoryInfo WorkingDirectory
        {
            get
            {
                return wDir;
            }
            set
            {
                wDir = value;
            }
        }

        /// <summary>
        /// Recieve the IPC server
        /// </summary>
        public void IpcServer(IServer server)
        {
            // Subscribes to client registrations; Stop removes this subscription.
            ipcServer = server;
            ipcServer.RegisteredClientEvent += new RegisteredClient(ipcServer_RegisteredClientEvent);
        }

        // Recieve a new viewer from the remoting framework.
        private void ipcServer_RegisteredClientEvent(object sender, RegisteredClientEventArgs args)
        {
            // A failure while wrapping or connecting a client is logged and swallowed, so that
            // client never reaches newRemote.
            try
            {
                // Guard against that this plugin recieves a viewer of a different type
                if (args.Client.GetViewerType() == GetViewerType())
                {
                    // Wrap it in a ViewerRemote object to make it easier to manage.
                    ViewerRemote remote = new ViewerRemote(args.Client, configSettings);
                    // The client is accepted only when its viewer type equals this handler's Name.
                    // It is then connected to the server before it is queued.
                    remote.Connect(ipcServer);

                    log.DebugFormat("{0} {1} Recieved new {0} viewer", Name, remote.ProcessId);

                    lock (LOCK)
                    {
                        // The registration time stamped here starts the five-second claim window
                        // checked by CheckRegisteredRemotes.
                        newRemote.Add(new KeyValuePair<DateTime, IViewerRemote>(DateTime.Now, remote));
                    }
                }
            }
            catch (Exception fail)
            {
                log.Warn(Name + " Failed to connect to viewer. " + fail.Message);
                log.Warn("", fail);
            }
        }

        /// <summary>
        /// Name doubles as the viewer type that registering clients must report.
        /// </summary>
        public string GetViewerType()
        {
            return Name;
        }

        /// <summary>
        /// Opertions to perform in the common main thread.
        /// </summary>
        public virtual void Maintain()
        {
            // Runs under LOCK, so CreateViewer and DestroyViewer wait while it works; any
            // exception ends the sweep silently.
            lock (LOCK)
            {
                try
                {
                    for (int i = 0; i < freeRemotes.Count; ++i)
                    {
                        IViewerRemote remote = freeRemotes[i];
                        // Age is measured from the remote's Created time, not from when it was
                        // last released.
                        if (remote.Created.AddMinutes(5) < DateTime.Now)
                        {
                            freeRemotes.RemoveAt(i);
                            InternalDestroyViewer(remote);
                            // Steps the index back after RemoveAt so that the element shifted into
                            // slot i is not skipped.
                            --i;
                        }
                    }
                }
                catch 
                {
                }
            }
        }

        /// <summary>
        /// Handles processCheckList first and rougeProcessList second, so an id moved into the
        /// check list during this call waits for a later call. Each queue is emptied, and entries
        /// not yet finished are added back afterwards; nothing is processed while run is false.
        /// </summary>
        private void CheckRougeProcesses()
        {
            List<KeyValuePair<DateTime, IntPtr>> remains = new List<KeyValuePair<DateTime, IntPtr>>();
            List<KeyValuePair<DateTime, IntPtr>> replacements;
            try
            {
                if (processCheckList.HasEntries && run)
                {
                    replacements = processCheckList.EmptyQueue();
                    foreach (KeyValuePair<DateTime, IntPtr> node in replacements)
                    {
                        if (node.Key <= DateTime.Now && run)
                        {

                            try
                            {
                                Process proc = null;
                                try
                                {
                                    // GetProcessById throws when no process has that id; the empty
                                    // catch turns that into null, meaning the process is gone.
                                    proc = Process.GetProcessById(node.Value.ToInt32());
                                }
                                catch
                                {
                                }
                                if (proc != null)
                                {
                                    log.WarnFormat("{0} Garbage Collect for Process {1} Id={2} has not exited normaly. Atempt to kill process", Name, proc.ProcessName, node.Value);
                                    proc.Kill();
                                    // A killed process keeps its past deadline, so the next pass
                                    // looks it up again and drops it once it no longer exists.
                                    remains.Add(node);
                                }
                                else
                                {
                                    log.InfoFormat("{0} Garbage Collecting for Process Id={1} has been successfully killed.", Name, node.Value);
                                }
                            }
                            catch (Win32Exception e)
                            {
                                log.WarnFormat("{0} Garbage Collector Failed for process {1} try again.", Name, node.Value);
                                log.Warn(e.Message);
                                log.Warn(e.ErrorCode.ToString());
                                log.Warn(e.NativeErrorCode.ToString());
                                log.Warn(e.StackTrace);
                                log.Warn(e.Source);
                                Exception b = e.GetBaseException();
                                log.Warn(b.Message);

                                // If the kill fails, the id gets a fresh deadline of now plus
                                // ProcessTimeOut.
                                remains.Add(new KeyValuePair<DateTime, IntPtr>(DateTime.Now.Add(configuration.PlayerSettings.ProcessTimeOut), node.Value));
                            }
                            catch (Exception e)
                            {
                                log.WarnFormat("{0} Garbage Collector Failed for process {1} try again. {2}", Name, node.Value, e.Message);
                                log.Warn(Name + " ", e);
                                remains.Add(new KeyValuePair<DateTime, IntPtr>(DateTime.Now.Add(configuration.PlayerSettings.ProcessTimeOut), node.Value));
                            }
                        }
                        else
                        {
                            // Entries that are not yet due are kept unchanged.
                            remains.Add(node);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Warn(Name + " Failed to process checklist " + e.Message);
                log.Warn(Name + " ", e);
            }
            // Adds kept entries back after the loop, because EmptyQueue removed them all.
            foreach (KeyValuePair<DateTime, IntPtr> node in remains)
            {
                processCheckList.Add(node);
            }
            remains.Clear();
            try
            {
                // A due id whose process still exists moves to processCheckList with a new
                // deadline; an id with no process is dropped.
                if (rougeProcessList.HasEntries && run)
                {
                    replacements = rougeProcessList.EmptyQueue();
                    foreach (KeyValuePair<DateTime, IntPtr> node in replacements)
                    {
                        if (node.Key <= DateTime.Now && run)
                        {
                            try
                            {
                                // Try and find the process and try to close it. If it's successful it's added to back to the check list.
                                // Should be gone then.
                                Process proc = null;
                                try
                                {
                                    proc = Process.GetProcessById(node.Value.ToInt32());
                                }
                                catch
                                {
                                }
                                if (proc != null)
                                {
                                    string processName = proc.ProcessName;
                                    log.InfoFormat("{0} Process {1} Id={2} identified. atempt to close it", Name, processName, node.Value);
                                    try
                                    {
                                        // The id is moved on whether or not Close throws, so the
                                        // kill stage gets its turn after ProcessTimeOut.
                                        proc.Close();
                                        log.InfoFormat("{0}Process {1} Id={2} has recieved close command.", Name, processName, node.Value);
                                    }
                                    catch
                                    {
                                        log.WarnFormat("{0} Process {1} Id={2} failed to send close command.", Name, processName, node.Value);
                                    }
                                    processCheckList.Add(new KeyValuePair<DateTime, IntPtr>(DateTime.Now.Add(configuration.PlayerSettings.ProcessTimeOut), node.Value));
                                }
                                else
                                {
                                    log.InfoFormat("{0} Process Id={1} has been successfully closed.", Name, node.Value);
                                }
                            }
                            catch (Exception e)
                            {
                                log.WarnFormat("{0} Failed to collect process {1} for closing. {2}", Name, node.Value, e.Message);
                                log.Warn(Name + " ", e);
                                // A failed lookup also moves the id to the check list rather than
                                // losing it.
                                processCheckList.Add(new KeyValuePair<DateTime, IntPtr>(DateTime.Now.Add(configuration.PlayerSettings.ProcessTimeOut), node.Value));
                            }
                        }
                        else
                        {
                            // Entries that are not yet due go back to rougeProcessList after the
                            // loop.
                            remains.Add(node);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Warn(Name + " Failed to process rouge process list " + e.Message);
                log.Warn(Name + " ", e);
            }
            foreach (KeyValuePair<DateTime, IntPtr> node in remains)
            {
                rougeProcessList.Add(node);
            }
        }

        /// <summary>
        /// Launch a features handler.
        /// </summary>
        public virtual void Start()
        {
      // Runs the maintenance loop on its own thread; the loop lasts until Stop clears run.
      log.Debug(Name + " Start " + Name + " module thread");
            runningThread = new Thread(Run);
      runningThread.Priority = ThreadPriority.Normal;
      runningThread.Start();
        }

        public virtual void Stop()
        {
      log.Debug(Name + " Stop module Thread");
            // Clearing run ends the Run loop and gates every step of CheckRougeProcesses.
            run = false;

            ipcServer.RegisteredClientEvent -= ipcServer_RegisteredClientEvent;
            DateTime timeout = DateTime.Now.AddSeconds(2);
            // Waits up to two seconds for the thread to finish, then aborts it; any error from
            // Abort is ignored.
            while (runningThread.IsAlive && DateTime.Now < timeout)
            {
                Thread.Sleep(10);
            }

            if (runningThread.IsAlive)
            {
                try
                {
                    runningThread.Abort();
                }
                catch
                {
                }
            }

            try
            {
                // Re-stamps every queued entry with the current time, so its deadline counts as
                // already reached.
                List<KeyValuePair<DateTime, IntPtr>> remove = rougeProcessList.EmptyQueue();

                log.Debug(Name + " try and clear all known processes for this handler");

                foreach (KeyValuePair<DateTime, IntPtr> node in remove)
                {
                    rougeProcessList.Add(new KeyValuePair<DateTime, IntPtr>(DateTime.Now, node.Value));
                }
                remove = processCheckList.EmptyQueue();
                foreach (KeyValuePair<DateTime, IntPtr> node in remove)
                {
                    processCheckList.Add(new KeyValuePair<DateTime, IntPtr>(DateTime.Now, node.Value));
                }
                CheckRougeProcesses();
                remove = rougeProcessList.EmptyQueue();
                foreach (KeyValuePair<DateTime, IntPtr> node in remove)
                {
                    processCheckList.Add(new KeyValuePair<DateTime, IntPtr>(DateTime.Now, node.Value));
                }

                // Runs at most two further rounds, one second apart, while processCheckList still
                // has entries.
                for (int i = 0; processCheckList.HasEntries && i < 2; ++i)
                {
                    Thread.Sleep(1000);
                    CheckRougeProcesses();
                    remove = processCheckList.EmptyQueue();
                    foreach (KeyValuePair<DateTime, IntPtr> node in remove)
                    {
                        processCheckList.Add(new KeyValuePair<DateTime, IntPtr>(DateTime.Now, node.Value));
                    }
                }
            }
            catch (Exception e)
            {
                log.Warn(Name + " Failed to clean up correctly. " + e.Message);
                log.Warn("", e);
            }

            log.Debug(Name + " Find any rouge processes belonging to this viewerhandler");

            // Strips the extension from the configured executable name: "viewer.exe" gives
            // "viewer". The name must contain a dot, since LastIndexOf returns -1 otherwise and
            // Substring throws.
            String processName = confData[PROCESS_KEYS.ProcessName.ToString()];

            processName = processName.Substring(0, processName.LastIndexOf("."));

            // Kills every running process with that name, whether or not this handler started or
            // tracked it.
            Process[] runningInstances = Process.GetProcessesByName(processName);
            foreach (Process instance in runningInstances)
            {
                string pName = instance.ProcessName;
                try
                {
                    log.Debug(Name + " Kill process " + pName + " with pid " + instance.Handle);

                    instance.Kill();
                }
                catch (Exception e)
                {
                    log.Warn("Failed when trying to kill rogue process", e);
                }
            }
        }

        /// <summary>
        /// The first maintenance pass happens ten seconds after start. Each later pass is scheduled
        /// one second after the previous one ends, and the loop sleeps 5 ms between checks.
        /// </summary>
        public virtual void Run()
        {
            DateTime checkActions = DateTime.Now;
            DateTime nextCheck = checkActions.AddSeconds(10);
            while (run)
            {
                if (DateTime.Now >= nextCheck)
                {
                    Maintain();

                    try
                    {
                        if (run)
                        {
                            CheckRougeProcesses();
                        }
                    }
                    catch (Exception e)
                    {
                        log.Warn(Name + "Failed to check rouge processes " + e.Message);
                        log.Warn("", e);
                    }

                    if (run)
                    {
                        CheckRegisteredRemotes();
                    }
                    nextCheck = DateTime.Now.AddSeconds(1);
                }
                if (run)
                {
                    Thread.Sleep(5);
                }
            }
        }

        /// <summary>
        /// Check recently registered remotes. If they have timed out then that maens thay tart did not do so well.
        /// </summary>
        private void CheckRegisteredRemotes()
        {
            // Unclaimed registrations older than five seconds are destroyed under LOCK, so
            // CreateViewer cannot claim one while it is being removed.
            lock (LOCK)
            {
                try
                {
                    for (int i = 0; i < newRemote.Count; ++i)
                    {
                        if (newRemote[i].Key.AddSeconds(5) <= DateTime.Now)
                        {
                            try
                            {
                                log.InfoFormat("{0} Found timed out viewer {1} of type {2} in init list. Remove it.", Name, newRemote[i].Value.ProcessId, newRemote[i].Value.ProcessId);
                            }
                            catch
                            {
                            }
                            // After RemoveAt, i is stepped back so that the next entry is not
                            // skipped.
                            InternalDestroyViewer(newRemote[i].Value);
                            newRemote.RemoveAt(i);
                            i--;
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Warn(Name + " Failed to check registered remotes " + e.Message);
                    log.Warn(Name + " ", e);
                }
            }
        }

        /// <summary>
        /// The version of the plugin. Recomended to be anumber.
        /// </summary>
        public virtual string Version
        {
            get
            {
                // GetExecutingAssembly is evaluated here, so the result is the version of the
                // assembly that holds this class unless a derived plugin overrides the property.
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        /// <summary>
        /// Get or set the name of the viewer.
        /// </summary>
        public virtual string Name
        {
            get
            {
                return name;
            }
            set
            {
                // Stamps the new name on every supported media entry; supportedMedia must already
                // have been filled by Init, or the loop throws.
                name = value;
                foreach (SupportedMedia media in supportedMedia)
                {
                    media.Viewer = name;
                }
            }
        }

        public virtual string AssemblyFileName
        {
            get
            {
                return assemblyfilename;
            }
            set
            {
                assemblyfilename = value;
            }
        }

        public virtual string AboutPage
        {
            get
            {
                return aboutPage;
            }
            set
            {
                aboutPage = value;
            }
        }
        #endregion

        public virtual string ProcessDirectory
        {
            get
            {
                // Throws KeyNotFoundException if the configuration had no ProcessDirectory key.
                return confData[PROCESS_KEYS.ProcessDirectory.ToString()];
            }
        }

        public Thread Thread
        {
            get
            {
                return runningThread;
            }
        }

        /// <summary>
        /// Start a new instance of the application to display the media
        /// </summary>
        protected void StartProcess(bool topLayer)
        {
            // First Workout the folder of the running module.
            DirectoryInfo di = null;
            // A relative ProcessDirectory resolves under the configured running folder: "Pdf"
            // becomes <running>\Viewers\Pdf. A rooted path is used as given.
            string folderName = confData[PROCESS_KEYS.ProcessDirectory.ToString()];
            string workingFolder;
            try
            {
                // See if it's a full path
                if (Path.IsPathRooted(folderName) == false)
                {
                    // Its not a full path so use the root known to the configuration object
                    workingFolder = configuration.DirectorySettings.GetFolder(FOLDERS.Running).FullName;
                    workingFolder = Path.Combine(workingFolder, "Viewers");
                    workingFolder = Path.Combine(workingFolder, folderName);
                    di = new DirectoryInfo(workingFolder);
                }
                else
                {
                    // Full path just use it.
                    di = new DirectoryInfo(folderName);
                }
            }
            catch (Exception) // Default to the local viewers folder
            {
                // If resolving the running folder throws, falls back to Viewers\<folder> relative
                // to the current directory.
                di = new DirectoryInfo(Path.Combine("Viewers", folderName));
            }

            // Now find the path for the thing to exectue.
            FileInfo processPath = new FileInfo(Path.Combine(di.ToString(), confData[PROCESS_KEYS.ProcessName.ToString()]));
            log.Debug(Name + " Try to start process " + processPath.FullName);
            // If it can be found then launch the process.
            if (processPath.Exists)
            {
                ProcessStartInfo psi = new ProcessStartInfo(processPath.FullName);
                psi.WorkingDirectory = di.FullName;
                // With channel "chan", a display of 1920 by 1080 and topLayer true, the arguments
                // run as "chan <loglevel> <windowparams> 1920x1080 <serviceUrl> <hostPid> True".
                psi.Arguments = BuildArguments(ipcServer.ChannelName + " " + Core.Managers.LogLevel + " " + configuration.PlayerSettings.WindowsParameters + " " + configuration.DisplaySettings.Width + "x"
                                      + configuration.DisplaySettings.Height, topLayer); // Add channel name, loglevel to the viewer
                if (log.IsDebugEnabled)
                {
                  log.Debug("Start process " + processPath.FullName + " " + psi.Arguments);
                }
                psi.ErrorDialog = false;
                psi.RedirectStandardOutput = false;
                psi.RedirectStandardError = false;
                psi.RedirectStandardInput = false;
                // Without the shell, the file path is executed directly and the working directory
                // set above applies.
                psi.UseShellExecute = false;
                psi.CreateNoWindow = false;
                psi.WindowStyle = ProcessWindowStyle.Normal;
                Process proc = new Process();
                proc.StartInfo = psi;
                // Returns as soon as the process starts; CreateViewer waits separately for it to
                // register over IPC.
                proc.Start();
            }
        }

        protected virtual string BuildArguments(string arguments, bool topLayer)
        {
            // Appends the trigger service URL, this process's id and topLayer, which bool ToString
            // renders as "True" or "False". Derived plugins can override this to change the
            // command line.
            return arguments + " " + Core.Managers.Configuration.TriggerSettings.GetServiceUrl() + " " + Process.GetCurrentProcess().Id + " " + topLayer;
        }

        public virtual IFeed[] ExtractFeeds(IPlayListEntry entry)
        {
            // The base handler extracts no feeds and returns null.
            return null;
        }

        /// <summary>
        /// Return the dictionary of activeRemotes.
        /// </summary>
        public Dictionary<IntPtr, IViewerRemote> getActiveRemotes()
        {
            // Returns the live dictionary itself, so entries added and removed by CreateViewer and
            // DestroyViewer show through it.
            return activeRemotes;
        }
    }
}
