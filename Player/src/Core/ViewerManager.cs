/*
 * Finds viewer plugins in the assemblies of the viewers folder, creates and configures each
 * enabled one, and indexes them by viewer type together with the media each declares. Lookups by
 * file extension, media type or viewer type scan that media list. A single match picks its viewer
 * directly, while several matches are settled with plugin mappings read from the plugin settings
 * at construction. LoadViewers must run before StartViewerHandlers and before the lookups, since
 * both read the lists it fills. Destroy queues the process with the process manager for a forced
 * kill and asks the handlers to end the viewer.
 */
using log4net;
using Player.src.Configuration;
using LORSADEX;
using LORSADEX.Configuration;
using LORSADEX.Core;
using LORSADEX.Definitions;
using LORSADEX.IPComm;
using LORSADEX.Plugins;
using System;
using System.Collections.Generic;
using IO = System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace Player.src.Core
{
    public class ViewerManager : IViewerManager
    {
        protected ILog log = LogManager.GetLogger(typeof(ViewerManager));

        /// <summary>
        /// Keyed by each handler's GetViewerType(). The lookups below index this list with
        /// ISupportedMedia.Viewer, so the two values must match or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        private SortedList<string, IViewerPluginHandler> handlers;
        /// <summary>
        /// Every media entry of every loaded handler, kept in load order. The order matters because
        /// resolution picks the first match.
        /// </summary>
        private List<ISupportedMedia> supportedMedia;
        private IServer server;
        private PlayerConfiguration conf;
        /// <summary>
        /// Holds the plugin selection setting. The default '*' stays when reading the setting
        /// throws, and '*' makes LoadViewers use each plugin's own default.
        /// </summary>
        private string activePlugins = "*";
        private List<PluginMapping> pluginMappings;

        public ViewerManager(PlayerConfiguration configuration, IServer server)
        {
            log.Debug("ViewerManager created");
            handlers = new SortedList<string, IViewerPluginHandler>();
            supportedMedia = new List<ISupportedMedia>();
            this.server = server;
            conf = configuration;
            // Mappings are read only here, so settings changed later are not seen by handler
            // resolution.
            LoadViewerMappings();
        }

        /**
         * Load viewers found in plugins directory.
         * A viewer is made up by a file with the .dll file extension in the plugins directory 
         **/
        public bool LoadViewers()
        {
            return LoadViewers("");
        }

        /**
         * Load viewers found in plugins directory.
         * A viewer is made up by a file with the .dll file extension in the plugins directory 
         **/
        public bool LoadViewers(string filter)
        {
            log.Debug("Load Viewers");
            log.Info("Viewer directory: " + conf.DirectorySettings.GetFolder(FOLDERS.Viewers).FullName);
            IO.DirectoryInfo viewerDir = conf.DirectorySettings.GetFolder(FOLDERS.Viewers);
            IO.FileInfo[] dlls = null;
            // A null or empty filter loads every .dll in the folder. Otherwise only <filter>.dll
            // is tried, whether or not it exists; a missing file throws in LoadFile and is logged
            // by the generic catch below.
            if (filter == null || filter.Length == 0)
            {
                dlls = viewerDir.GetFiles("*.dll");
            }
            else
            {
                dlls = new IO.FileInfo[1];
                dlls[0] = new IO.FileInfo(IO.Path.Combine(viewerDir.FullName, filter + ".dll"));
            }
            Type pluginType = typeof(IViewerPluginHandler);
            foreach (IO.FileInfo file in dlls)
            {
                log.Debug("Load file: " + file.Name);
                try
                {
                    Assembly a = Assembly.LoadFile(file.FullName);
                    log.Debug("Examine.");
                    // GetTypes throws ReflectionTypeLoadException when some types cannot load, and
                    // that abandons the whole assembly.
                    foreach (Type t in a.GetTypes())
                    {
                        bool viewerType = false;
                        // Only public classes whose interfaces include IViewerPluginHandler
                        // qualify. GetInterfaces also returns interfaces inherited from base
                        // classes.
                        if (t.IsClass && !t.IsNotPublic)
                        {
                            Type[] interfaceTypes = t.GetInterfaces();
                            foreach (Type inter in interfaceTypes)
                            {
                                if (inter == pluginType)
                                {
                                    log.Debug("Found viewer plugin");
                                    viewerType = true;
                                    break;
                                }
                            }
                            if (viewerType)
                            {
                                log.Debug("Create instance");

                                // lets find the configuration file
                                String configFile = file.FullName;
                                // Example: plugins\Video.dll becomes plugins\Video.xml. The path
                                // is cut at its last '.', wherever that '.' falls.
                                configFile = configFile.Substring(0, configFile.LastIndexOf(".")) + ".xml";
                                log.Debug("Check for configuration file " + configFile);

                                IO.FileInfo conff = new IO.FileInfo(configFile);
                                
                                // When no config file exists, an empty XmlDocument is passed to
                                // Init.
                                XmlDocument doc = new XmlDocument();
                                if (conff.Exists)
                                {
                                    log.Debug("Loading config file for viewer");
                                    doc.Load(conff.FullName);
                                }
                                else
                                {
                                    log.Debug("Viewer is missing config file");
                                }

                                IViewerPluginHandler viewerHandler = (IViewerPluginHandler)Activator.CreateInstance(t);
                                // The file name without its extension becomes the name used for
                                // selection and mappings, so Video.dll gives Video.
                                viewerHandler.AssemblyFileName = IO.Path.GetFileNameWithoutExtension(file.FullName);

                                string vName = viewerHandler.AssemblyFileName;
                                string vVersion = viewerHandler.Version;

                                log.Info("Examine Viewer " + vName + " Version " + vVersion);

                                bool load = false;
                                // Selection runs in this order. A filter forces loading; otherwise
                                // the name must occur in the active-plugins text, which is a
                                // substring test; otherwise, when that setting is null or contains
                                // '*', the plugin's own default decides. If none of these applies,
                                // the viewer stays disabled.
                                if (filter != null && filter.Length > 0)
                                {
                                    log.Debug("Filter is set. Always load viewer");
                                    load = true;
                                }
                                else if (activePlugins != null && activePlugins.Contains(vName))
                                {
                                    log.Debug("Viewer is selected active. Load");
                                    load = true;
                                }
                                else if (activePlugins == null || activePlugins.Contains("*"))
                                {
                                    log.Debug("We have no mapping saved. Only load default activated viewers");
                                    // Example: handler type Viewers.Video.VideoHandler leads to
                                    // Viewers.Video.Constants. Its DefaultActive field must exist
                                    // and hold a bool; otherwise this throws and the generic catch
                                    // logs the assembly as failed.
                                    string constantsTypeName = t.FullName.Substring(0, t.FullName.LastIndexOf(".")) + ".Constants";
                                    Object constants = a.CreateInstance(constantsTypeName);
                                    FieldInfo defaultActive = a.GetType(constantsTypeName).GetField("DefaultActive");
                                    load = (bool)defaultActive.GetValue(constants);
                                }

                                if (load)
                                {
                                    log.Info("Load viewer " + vName);
                                    log.Debug("Init Viewer " + vName);

                                    //Load plugin config
                                    viewerHandler.Init(doc);

                                    //Give plugin access to configuration
                                    viewerHandler.Configuration(conf);

                                    log.Debug("Set working directory");
                                    // The viewer should not depend on the root folder. Export settings for working folder
                                    string workingDir = null;
                                    IO.DirectoryInfo workingDirInfo = null;
                                    // If the root folder cannot be resolved, a Temp folder under
                                    // the application name is used instead and created if missing.
                                    // That folder sits two levels above the local user application
                                    // data path.
                                    try
                                    {
                                        workingDirInfo = conf.DirectorySettings.GetFolder(FOLDERS.Root);
                                    }
                                    catch
                                    {
                                        workingDir = new IO.DirectoryInfo(Application.LocalUserAppDataPath).Parent.Parent.FullName;
                                        workingDirInfo = new IO.DirectoryInfo(IO.Path.Combine(IO.Path.Combine(workingDir, Definitions.Constants.Application_Name), "Temp"));
                                        if (!workingDirInfo.Exists)
                                        {
                                            workingDirInfo.Create();
                                        }
                                    }
                                    viewerHandler.WorkingDirectory = workingDirInfo;

                                    //Give the viewer plugin access to the server
                                    viewerHandler.IpcServer(server);

                                    log.Debug("Add viewer " + vName + " handler to IPCServer");
                                    // Add throws when a handler with the same viewer type is
                                    // already registered, and the cast throws for a handler not
                                    // derived from GenericViewerHandler. Either error is logged by
                                    // the generic catch and ends the scan of this assembly.
                                    // Viewers already added from it stay loaded, but this
                                    // handler's media are not recorded.
                                    handlers.Add(viewerHandler.GetViewerType(), (GenericViewerHandler)viewerHandler);

                                    //Get supported media
                                    ISupportedMedia[] sm = viewerHandler.SupportedMedia();
                                    foreach (ISupportedMedia m in sm)
                                    {
                                        supportedMedia.Add(m);
                                    }
                                }
                                else
                                {
                                    log.Info("Viewer " + vName + " is disabled. Don´t load");
                                }
                            }
                        }
                    }
                }
                catch (ReflectionTypeLoadException ex)
                {
                    string loaderMessages = "";
                    // Collects each loader exception's message, so the log shows why the types
                    // could not load.
                    foreach (Exception e in ex.LoaderExceptions)
                    {
                        loaderMessages += e.Message + Environment.NewLine;
                    }
                    log.Error("could not load viewers " + loaderMessages + " " + ex.Message);
                    log.Debug("", ex);
                }
                catch (Exception ex)
                {
                    // one viewer that fails to load does not stop the others
                    log.Error("could not load viewer " + file.Name + " " + ex.Message);
                    log.Debug("", ex);
                }
            }
            // Returns true whenever the loop completes. Failures for single files appear only in
            // the log.
            return true;
        }


        /// <summary>
        /// Starts handlers in the SortedList's viewer-type order. There is no catch here, so an
        /// exception from one Start skips the handlers after it.
        /// </summary>
        public void StartViewerHandlers()
        {
            log.Debug("StartViewerHandlers");
            foreach (IViewerPluginHandler h in handlers.Values)
            {
                log.Debug("Starting Viewer " + h.Name);
                h.Start();
                log.Debug("Started.");
            }
        }

        /// <summary>
        /// Stops the handlers in three phases. It asks each handler to stop, polls their threads
        /// every 10 ms for up to 3 seconds, and then aborts any thread still alive.
        /// </summary>
        public void StopViewerHandlers()
        {
            log.Debug("Stop viewerHandlers");
            foreach (IViewerPluginHandler plugin in handlers.Values)
            {
                try
                {
                    log.Debug("Send stop command to viewerHandler " + plugin.Name);
                    plugin.Stop();
                }
                catch (Exception e)
                {
                    log.Warn("Could not stop viewerHandler " + plugin.Name + " " + e.Message);
                    log.Warn("", e);
                }
            }
            //Verify that all plugins have ended
            log.Debug("Monitoring viewerHandler shutdowns");
            bool monitor = true;
            DateTime canTimeout = DateTime.Now.AddSeconds(3);
            while (monitor && DateTime.Now < canTimeout)
            {
                Thread.Sleep(10);
                //Assume that all are done
                monitor = false;
                //Check if this is right
                foreach (IViewerPluginHandler plugin in handlers.Values)
                {
                    try
                    {
                        // A handler whose Thread cannot be read counts as finished, because the
                        // empty catch ignores the error.
                        if (plugin.Thread.IsAlive)
                        {
                            monitor = true;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            log.Debug("Monitor viewerHandlers shutdown. Check if someone needs killing");
            //Check that it is not still alive
            foreach (IViewerPluginHandler plugin in handlers.Values)
            {
                try
                {
                    if (plugin.Thread.IsAlive)
                    {
                        log.Debug("Kill " + plugin.Name);
                        plugin.Thread.Abort();
                    }
                }
                catch (Exception e)
                {
                    log.Warn("Could not stop plugin " + plugin.Name + " " + e.Message);
                    log.Warn("", e);
                }
            }
            log.Debug("All viewerhandlers have been stopped");
        }
        public SortedList<string, IViewerPluginHandler> Handlers
        {
            get
            {
                // Returns the manager's own list rather than a copy, so callers see and can change
                // the registered handlers.
                return handlers;
            }
        }

        public void Destroy(IntPtr process)
        {
            // Queues the process for a forced kill after the process timeout, then lets every
            // handler try to end it normally.
            log.Info(process + " Destroy viewer by process id. Send it to every viewer so we can try to end the process correctly");
            Managers.ProcessManager.VerifyExit(process.ToString());
            foreach (IViewerPluginHandler plugin in handlers.Values)
            {
                plugin.Destroy(process);
            }
        }
        public void Destroy(IViewerRemote remote)
        {
            log.Debug("Find correct handler to destroy viewer " + remote.ProcessId);
            IViewerPluginHandler ph = null;
            Managers.ProcessManager.VerifyExit(remote.ProcessId.ToString());
            //Find handler mapped to remote
            log.Debug("Extract viewer type ");
            string vType = remote.ViewerType;
            log.Debug("Viewer type is " + vType + "Now fetch handler");
            // With no viewer type, or no handler registered for it, this falls back to the
            // broadcast overload. That overload passes the same process id to VerifyExit a second
            // time, so it is queued twice.
            if (vType != null && handlers.ContainsKey(vType))
            {
                ph = handlers[remote.ViewerType];
                log.Debug("Found handler " + ph.Name);
                ph.DestroyViewer(remote);
            }
            else
            {
                // No good, do it the hard way
                log.Warn("Failed to find correct handler. Try the hard way instead.");
                Destroy(remote.ProcessId);
            }
        }

        public ISupportedMedia[] GetSupportedMedia()
        {
            return supportedMedia.ToArray();
        }

        public IViewerPluginHandler GetHandlerByMediaType(string mediaType)
        {
            return GetHandlerByIdentifier(mediaType, SUPPORTED_MEDIA_IDENTIFIER.MediaType);
        }

        public IViewerPluginHandler GetHandlerByFileType(string fileType)
        {
            return GetHandlerByIdentifier(fileType, SUPPORTED_MEDIA_IDENTIFIER.FileType);
        }

        public IViewerPluginHandler GetHandlerByViewerType(string viewerType)
        {
            return GetHandlerByIdentifier(viewerType, SUPPORTED_MEDIA_IDENTIFIER.ViewerType);
        }

        public IViewerPluginHandler GetHandlerByPlayListEntry(IPlayListEntry entry)
        {
            IViewerPluginHandler ph = null;
            // Substring(1) drops the first character, so .mp4 gives mp4; an empty extension makes
            // it throw. The file type is tried first, and the media type only when no viewer
            // claims that file type.
            ph = GetHandlerByFileType(entry.MediaExtension.Substring(1));
            if (ph == null)
            {
                ph = GetHandlerByMediaType(entry.MediaType);
            }
            if (log.IsDebugEnabled && ph == null)
            {
                log.Debug("No suitable handler found for identifier " + entry.MediaExtension.Substring(1));
            }
            return ph;
        }

        private IViewerPluginHandler GetHandlerByIdentifier(string identifier, SUPPORTED_MEDIA_IDENTIFIER identifierType)
        {
            // Collects the matching media entries. File types and viewer types compare ignoring
            // case, while media types compare exactly.
            List<ISupportedMedia> mList = new List<ISupportedMedia>();
            foreach (ISupportedMedia m in supportedMedia)
            {
                switch (identifierType)
                {
                    case SUPPORTED_MEDIA_IDENTIFIER.FileType:
                        if (identifier.Equals(m.FileType, StringComparison.CurrentCultureIgnoreCase))
                        {
                            mList.Add(m);
                        }
                        break;
                    case SUPPORTED_MEDIA_IDENTIFIER.MediaType:
                        // Only entries whose file type is the wildcard '*' are kept, so a
                        // media-type lookup finds only viewers that accept any extension.
                        if (identifier == m.MediaType)
                        {
                            //Prioritize for wildcard
                            if (m.FileType == "*")
                            {
                                mList.Add(m);
                            }
                        }
                        break;
                    case SUPPORTED_MEDIA_IDENTIFIER.ViewerType:
                        if (identifier.Equals(m.Viewer, StringComparison.CurrentCultureIgnoreCase))
                        {
                            mList.Add(m);
                        }
                        break;
                }
            }
            // One match returns its handler and no match returns null. Two or more matches go to
            // ResolveHandlerMapping, which may still return null.
            if (mList.Count == 1)
            {
                log.Debug("Found one handler match " + mList[0].Viewer);
                return handlers[mList[0].Viewer];
            }
            else if (mList.Count == 0)
            {
                return null;
            }
            log.Debug("Multiple handlers found. Resolve using mapping");
            return ResolveHandlerMapping(identifier, mList, identifierType);
        }

        private void LoadViewerMappings()
        {
            // Every setting whose upper-cased name does not start with PLUGINS becomes a
            // PluginMapping. Names are upper-cased first, so mapping media types and extensions
            // are upper case, while plugin values keep their case.
            log.Debug("Load Viewer mappings from file");
            try
            {
                activePlugins = conf.PluginsSettings.Plugins;
            }
            catch
            {
                //Do nothing, it may be a new install and this is not set up yet.
            }

            //Load each mapping and construct mapping objects
            pluginMappings = new List<PluginMapping>();
            // Exceptions from reading these settings are not caught here and leave the
            // constructor.
            foreach (SolriTro.Configuration.SettingElement element in conf.PluginsSettings.Settings)
            {
                if (!element.Name.ToUpper().StartsWith("PLUGINS"))
                {
                    //create mapping
                    pluginMappings.Add(new PluginMapping(element.Name.ToUpper(), element.Value));
                }
            }
        }

        private IViewerPluginHandler ResolveHandlerMapping(string identifier, List<ISupportedMedia> supportedMedia, SUPPORTED_MEDIA_IDENTIFIER identifierType)
        {
            // Picks one handler out of several matching media entries. For file types it returns
            // null when no mapping fits; for media types it returns null when no entry belongs to
            // the chosen plugin.
            IViewerPluginHandler ph = null;
            switch (identifierType)
            {
                case SUPPORTED_MEDIA_IDENTIFIER.FileType:
                    List<PluginMapping> mappings = new List<PluginMapping>();
                    foreach (PluginMapping m in pluginMappings)
                    {
                        if (identifier.Equals(m.FileExtension, StringComparison.CurrentCultureIgnoreCase))
                        {
                            mappings.Add(m);
                        }
                    }

                    if (mappings.Count > 0)
                    {
                        // Only the first mapping with this extension is used. A candidate must
                        // match its media type exactly (upper case from LoadViewerMappings), its
                        // plugin name exactly and its file type ignoring case. For a setting
                        // VIEWER-VIDEO-MP4 = Video, the first mp4 entry with media type VIDEO
                        // whose handler came from Video wins.
                        PluginMapping mapping = mappings[0];
                        List<string> plugins = new List<string>();

                        foreach (ISupportedMedia m in supportedMedia)
                        {
                            if (m.MediaType == mapping.MediaType && handlers[m.Viewer].AssemblyFileName == mapping.Plugin && mapping.FileExtension.Equals(m.FileType, StringComparison.CurrentCultureIgnoreCase))
                            {
                                plugins.Add(m.Viewer);
                            }
                        }

                        if (plugins.Count > 0)
                        {
                            string viewer = plugins[0];
                            ph = handlers[viewer];
                        }
                    }
                    break;
                case SUPPORTED_MEDIA_IDENTIFIER.MediaType:
                    // Every entry here matched the looked-up media type, so the first entry's type
                    // stands for all of them.
                    string mediaType = supportedMedia[0].MediaType;
                    string viewerPlugin = null;
                    if (!pluginMappings.Exists(a => a.MediaType == mediaType))
                    {
                        // no mapping for this media type: the first viewer that supports it
                        viewerPlugin = handlers[supportedMedia[0].Viewer].AssemblyFileName;
                    }
                    else
                    {
                        // The first mapping for the media type decides, even when a later mapping
                        // names another plugin.
                        foreach (PluginMapping p in pluginMappings)
                        {
                            if (p.MediaType == mediaType)
                            {
                                viewerPlugin = p.Plugin;
                                break;
                            }
                        }
                    }
                    if (viewerPlugin != null)
                    {
                        // The first entry whose handler came from the chosen assembly wins. If no
                        // entry matches, ph stays null.
                        foreach (ISupportedMedia m in supportedMedia)
                        {
                            if (handlers[m.Viewer].AssemblyFileName == viewerPlugin)
                            {
                                ph = handlers[m.Viewer];
                                break;
                            }
                        }
                    }
                    break;
                case SUPPORTED_MEDIA_IDENTIFIER.ViewerType:
                    // every entry is the same viewer's
                    ph = handlers[supportedMedia[0].Viewer];
                    break;
                default:
                    // For any other identifier kind, the first candidate's viewer is used.
                    ph = handlers[supportedMedia[0].Viewer];
                    break;
            }
            return ph;
        }
    }
}
