using System;
using System.IO;
using System.Reflection;
using log4net;
using LORSADEX.Core;
using LORSADEX.IPComm;
using Player.Properties;
using Player.src.Configuration;
using Player.src.Core;
using Player.src.Core.Statistic;
using Player.src.Definitions;
using SolriTro.Connection;

namespace Player
{
    class Program
    {
        static ILog log = null;

        /// <summary>
        /// Logs to log4net once it is configured, to the console before that
        /// </summary>
        public static void Log(string message)
        {
            if (log != null)
            {
                log.Info(message);
            }
            else
            {
                Console.WriteLine(DateTime.Now + " " + message);
            }
        }

        static void InitLogger(PlayerConfiguration conf)
        {
            try
            {
                FileInfo logFile = new FileInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), conf.LogSection.LogFile));
                if (conf.LogSection.ForceCreate || !logFile.Exists)
                {
                    string log4netConfigFileString = Resources.log;
                    log4netConfigFileString = log4netConfigFileString.Replace("[LOG_DIR]", conf.DirectorySettings.GetFolder(LORSADEX.Configuration.FOLDERS.Log).FullName);
                    log4netConfigFileString = log4netConfigFileString.Replace("[LOG_LEVEL]", conf.LogSection.LogLevel);
                    File.WriteAllText(logFile.FullName, log4netConfigFileString);
                }
                log4net.Config.XmlConfigurator.Configure(logFile);
                log = LogManager.GetLogger(typeof(Program));
                log.Info("Logger initalized and started with Log level: " + conf.LogSection.LogLevel);
            }
            catch (Exception e)
            {
                Log("Failed to start logging with exception: " + e);
            }
        }

        [STAThread]
        static void Main(string[] args)
        {
            // "/s" (or "/S", "/s:<handle>") runs the player as the screen saver
            bool runAsScreensaver = args.Length > 0 && args[0].StartsWith("/s", StringComparison.OrdinalIgnoreCase);
            PlayerConfiguration conf = PlayerConfiguration.Instance;
            InitLogger(conf);
            Log("Start player " + conf.PlayerSettings.Identifier + (runAsScreensaver ? " as screen saver" : ""));

            Connection connection = new Connection(conf, conf.PlayerSettings.Identifier, conf.PlayerSettings.ServerCheckInterval, conf.PlayerSettings.ServerRetryInterval);
            Managers.Configuration = conf;
            Managers.LogLevel = conf.LogSection.LogLevel;
            FileManager.Instance.Init(conf, connection);
            Managers.FileManager = FileManager.Instance;
            Managers.FeedManager = new FeedManager();
            ConvertManager convertManager = new ConvertManager(conf);
            convertManager.Initialize();
            Managers.ConvertManager = convertManager;
            ProcessManager processManager = new ProcessManager();
            Managers.ProcessManager = processManager;
            IpcServer ipcServer = new IpcServer(Constants.IpcChannel_Name);
            ViewerManager viewerManager = new ViewerManager(conf, ipcServer);
            Managers.ViewerManager = viewerManager;
            Managers.TriggerManager = new TriggerManager();
            PlayerActivityHook hook = new PlayerActivityHook();
            Managers.pHook = hook;
            ModuleManager moduleManager = new ModuleManager();
            Managers.ModuleManager = moduleManager;
            PlayListManager playListManager = new PlayListManager(ipcServer, new StatisticManager(conf));
            Managers.PlayListManager = playListManager;

            FileManager.Instance.Start();
            Managers.FeedManager.Start();
            convertManager.Start();
            processManager.Start();
            viewerManager.LoadViewers();
            viewerManager.StartViewerHandlers();
            Managers.TriggerManager.Start();
            moduleManager.LoadModules(conf, Managers.pHook);
            moduleManager.StartModules();
            hook.Start();

            ICoordinator coordinator = Coordinator.Instance;
            coordinator.Init(runAsScreensaver, connection, conf);
            coordinator.Start();
            coordinator.Run();

            playListManager.Stop();
            moduleManager.StopModules();
            hook.Stop();
            viewerManager.StopViewerHandlers();
            Managers.TriggerManager.Stop();
            ipcServer.Stop();
            Managers.FeedManager.Stop();
            FileManager.Instance.Stop();
            convertManager.Stop();
            processManager.Stop();
            Log("Player stopped");
        }
    }
}
