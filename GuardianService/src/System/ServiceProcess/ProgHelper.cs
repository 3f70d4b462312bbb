/*
 * Runs the given services either under the service control manager or, with /c or /command, from
 * the console until a key is pressed. Before either, it hooks unhandled exceptions and configures
 * log4net from a log.config beside the executable. When that file is missing, it writes a default
 * one from an embedded template. Unhandled exceptions go to the event log and, once a logger
 * exists, to the log file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using Quartz.Impl;
using Quartz;


namespace System.ServiceProcess
{
    public static class ProgHelper 
    {
        /// <summary>
        /// Stays null if InitLogger fails, and its users check for that before writing to it.
        /// </summary>
        private static log4net.ILog log;
        public static void DoWork(ServiceBase[] ServicesToRun, string[] args)
        {
            Boolean cmdMode = false;
             
            // Registered before the logger is set up, so failures during setup still reach the
            // event log.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            InitLogger();

            foreach (string s in args)
            {
                // Arguments match without regard to case, so /C or /Command also selects console
                // mode.
                if (s.ToLower() == "/c" || s.ToLower() == "/command")
                {
                    cmdMode = true;
                    break;
                }
            }

            if (cmdMode)
            {
                // In console mode only services that implement ICmdLineStarter are started, and
                // any others are ignored.
                foreach (ServiceBase ss in ServicesToRun)
                {
                    if (ss is ICmdLineStarter)
                        ((ICmdLineStarter)ss).CmdStart(args);
                }

                log?.Info("Click on keyboard to stop the guardian...");
                Console.ReadKey();
                log?.Info("Key pressed... stopping guardian");
            }
            else
                ServiceBase.Run(ServicesToRun);

            // Only console mode needs this stop pass, because ServiceBase.Run returns only after
            // all services have stopped.
            if (cmdMode)
                foreach (ServiceBase ss in ServicesToRun)
                    if (ss is ICmdLineStarter)
                        ((ICmdLineStarter)ss).CmdStop();

        }
         
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            string msg = "Unhandled Exception. " + Environment.NewLine;

            try
            {
                // If the object is not an Exception, the cast failure is swallowed and the message
                // keeps only its header line.
                Exception ex = (Exception)e.ExceptionObject;
                msg += ex.Message + Environment.NewLine;
                msg += ex.StackTrace + Environment.NewLine;

                //check for extra exception information
                System.Collections.IDictionaryEnumerator myEnumerator = ex.Data.GetEnumerator();
                // Each entry of the exception's Data dictionary is added as a key=value line.
                while (myEnumerator.MoveNext())
                    msg += myEnumerator.Key.ToString() + "=" + myEnumerator.Value.ToString() + Environment.NewLine;
            }
            catch { }

            Log(msg, 0, EventLogEntryType.Error);
        }

        private static void Log(string message, int code, EventLogEntryType type)
        {
            try
            {
                // Writes to the log file, then under the service's own event source. If that throws,
                // the entry is retried under the Application source, and an error there is dropped.
                if (log != null)
                    log.Error(message);
                EventLog.WriteEntry("Valvavel Player Guardian", message, type, code);
            }
            catch
            {
                try
                {
                    EventLog.WriteEntry("Application", message, type, code);
                }
                catch { }
            }
        }

        private static void InitLogger()
        {
            // Any failure in this block is swallowed, which leaves log null so that messages reach
            // only the event log.
            try
            {
                System.IO.FileInfo logFi = null;
                System.IO.DirectoryInfo DI = null;

                //Default directory into the current executable path
                DI = new DirectoryInfo(System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
                if (!DI.Exists)
                    DI.Create();

                //check and build logging configuration
                logFi = new FileInfo(System.IO.Path.Combine(DI.FullName, "log.config"));
                // An existing log.config is kept as it is, so edits to it survive restarts; only a
                // missing file is regenerated.
                if (!logFi.Exists)
                {
                    string logConfigData = GuardianService.Properties.Resources.log;
                    // The [LOG_DIR] and [LOG_LEVEL] placeholders in the template become the
                    // executable's directory and INFO.
                    logConfigData = logConfigData.Replace("[LOG_DIR]", DI.FullName);
                    logConfigData = logConfigData.Replace("[LOG_LEVEL]", "INFO");
                    try
                    {
                        // The logger is still null here, so this notice goes only to the event
                        // log.
                        Log("Valvavel Player Guardian started logging to: " + DI.FullName, 0, EventLogEntryType.Information);
                    }
                    catch { }
                    FileStream fs = logFi.Create();
                    StreamWriter sw = new StreamWriter(fs);
                    sw.Write(logConfigData);
                    sw.Close();
                    fs.Close();
                    sw = null;
                    fs = null;
                }

                //Initiate logging 
                log4net.Config.XmlConfigurator.Configure(logFi);
                log = log4net.LogManager.GetLogger(typeof(ProgHelper));

                log.Info("Logger initalized and started with Log level: INFO");
            }
            catch (Exception)
            {
            }
        }



    }
}
