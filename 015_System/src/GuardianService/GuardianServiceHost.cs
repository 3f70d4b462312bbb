/*
 * Hosts the guardian core as a Windows service and starts it on a new thread, so OnStart returns
 * at once. StartServer sets the static core field to the one core WCF serves, and OnStop reads it.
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
        public override string ServiceName
        {
            get
            {
                return "Valvavel Player Guardian"; 
            }
        }

        protected override void OnStart(string[] args)
        {
            new System.Threading.Thread(new System.Threading.ThreadStart(StartServer)).Start();
        }

        public static void StartServer()
        {
            core = RefObject;
            core.Start();
        }

        protected override void OnStop()
        {
            // Hosting is stopped before the core itself.
            StopHosting();
            core.Stop();

        }
    }
}
