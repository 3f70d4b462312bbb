/*
 * Builds the single guardian service and hands it, with the arguments, to the shared helper that
 * runs it as a service or from the console.
 */
using System;
using System.ServiceProcess;

namespace SS7Server
{
    class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        static void Main(string[] args)
        {
            ServiceBase[] ServicesToRun = new ServiceBase[] { new GuardianService.GuardianServiceHost() };
            ProgHelper.DoWork(ServicesToRun,args);
        }
    }
}
