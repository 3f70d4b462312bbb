/*
 * Base for pluggable modules: stores the configuration passed to Init, runs the overridable Run
 * method on its own thread when Start is called, and reports the runtime type's name and assembly
 * version.
 */
using System;
using LORSADEX.Definitions;
using System.IO;
using log4net;
using System.Threading;
using System.Reflection;
using SolriTro.Configuration;


namespace LORSADEX.Modules
{
    public class GenericModule : IModule
    {
        protected ConfigBaseSection Settings;

        protected DirectoryInfo wD;

        protected IPlayerActivityHook pHook;

        protected Thread runningThread;


        /// <summary>
        /// Logger is tied to GenericModule rather than the subclass, so subclass messages share
        /// this category.
        /// </summary>
        protected ILog log = LogManager.GetLogger(typeof(GenericModule));
        /// <summary>
        /// Stop only clears this flag; the thread is not joined or aborted, so a Run override ends
        /// only when it checks run.
        /// </summary>
        protected bool run = true;


        #region IModule Members

        /// <summary>
        /// Must be called before Start if a Run override reads Settings.
        /// </summary>
        public virtual void Init( ConfigBaseSection settings)
        {
            Settings = settings;
        }

        public virtual void Start()
        {

            log.Debug("Start module thread");

            runningThread = new Thread(Run);
            runningThread.Priority = ThreadPriority.Normal;
            runningThread.Start();

            

            

        }

        public virtual void Stop()
        {
            log.Debug("Stop module Thread");
            run = false;



        }

        /// <summary>
        /// Running method to be overridden
        /// </summary>
        public virtual void Run()
        {
        }

        /// <summary>
        /// Set working directory to help in finding configuration files 
        /// </summary>
        /// <param name="dir"></param>
        public void WorkingDirectory(DirectoryInfo dir)
        {
            wD = dir;
        }

        public void UseLogManager(LogManager logM)
        {
            
        }

        public virtual string Version
        {
            get
            {
                // Uses the runtime type, so a subclass in another assembly reports that assembly's
                // version.
                return GetType().Assembly.GetName().Version.ToString();
            }
            
        }

        public void SetIntegrationObject(IPlayerActivityHook hook)
        {
            pHook = hook;
        }

        public virtual string  Name
        {
            get 
            { 
                return this.GetType().Name; 
            }
        }

        /// <summary>
        /// Null until Start has created the thread.
        /// </summary>
        public Thread Thread
        {
	        get 
	        { 
		         return runningThread;
	        }
        }

        public virtual void SetData(object data, Type dataType)
        {

        }

        #endregion
    }
}
