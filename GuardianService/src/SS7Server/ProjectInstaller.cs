/*
 * Marks the installer for discovery by installation tools and gives the shared installer base its
 * service name.
 */
using System.Diagnostics.CodeAnalysis;
using System.ServiceProcess;
using System.ComponentModel;
using System.Configuration.Install;

namespace SS7Server
{
    [RunInstaller(true)]
    public class ProjectInstaller : System.ServiceProcess.ProjectInstallerHelper
    {
        public ProjectInstaller() : base("Valvavel Player Guardian") { }
    }
}
