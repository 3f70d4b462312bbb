/*
 * Hosts the guardian core as a Windows service and starts it on a new thread, so OnStart returns
 * at once. StartServer sets the static core field to the one core WCF serves, and OnStop waits for
 * it before reading it.
 */
using System.ServiceProcess;
using System.ServiceModel;
using Quartz.Impl;
using Quartz;
using GuardianService.Core;

namespace GuardianService
{
    class GuardianServiceHost : CmdLineService<GuardianCore>
    {
        public static GuardianCore core;
        private System.Threading.Thread starter;
        public override string ServiceName
        {
            get
            {
                return "Valvavel Player Guardian"; 
            }
        }

        protected override void OnStart(string[] args)
        {
            starter = new System.Threading.Thread(new System.Threading.ThreadStart(StartServer));
            starter.Start();
        }

        public static void StartServer()
        {
            core = RefObject;
            core.Start();
        }

        protected override void OnStop()
        {
            // Waits for the start to finish; hosting is stopped before the core itself.
            starter.Join();
            StopHosting();
            core.Stop();

        }
    }
}
