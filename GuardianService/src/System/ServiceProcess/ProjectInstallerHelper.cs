/*
 * Installs the service to run as LocalSystem with automatic start, then sets it to restart after
 * failures and starts it. The constructor first asks the service control manager about a fixed
 * service name. Only when that query fails does it build the installers and apply the name it was
 * given. Otherwise Install does nothing. After a real install, the AfterInstall handler runs sc to
 * set recovery and then starts the service, and a start failure fails the install.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;

namespace System.ServiceProcess
{

    [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.ServiceProcess.ServiceController.#ctor(System.String)")]
    public class ProjectInstallerHelper : Installer
    {
        /// <summary>
        /// This is the only name checked for an existing install; the constructor replaces it with
        /// its argument only when that check fails.
        /// </summary>
        private string m_serviceName = "Valvavel Player Guardian";
        private Boolean serviceInstalled = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public ProjectInstallerHelper(string serviceName)
        {
            //Check if service is installed
            try
            {
                // Reading Status throws when no service by this name is registered, which leaves
                // serviceInstalled false. The query uses this field's initial value, not the
                // constructor argument.
                ServiceController ServcHost = new ServiceController(m_serviceName);
                ServiceControllerStatus status = ServcHost.Status;
                if (ServcHost != null)
                {
                    serviceInstalled = true;
                }
            }
            catch { }
            // When the service already exists, InitializeComponent never runs, so the installer
            // fields below stay null.
            if (!serviceInstalled)
            {
                m_serviceName = serviceName;
                //Initialize service
                this.InitializeComponent();

                this.svcMonServiceInstaller.DisplayName = this.m_serviceName;
                this.svcMonServiceInstaller.ServiceName = this.m_serviceName;
                this.svcMonServiceInstaller.StartType = ServiceStartMode.Automatic;
            }
        }



        /// <summary>
        /// Skipping the base install also skips the AfterInstall handler, so an existing service is
        /// neither reconfigured nor started.
        /// </summary>
        public override void Install(IDictionary stateSaver)
        {
            if (!serviceInstalled)
            {
                base.Install(stateSaver);
            }
        }



        private void ProjectInstaller_AfterInstall(object sender, System.Configuration.Install.InstallEventArgs e)
        {
            // Recovery is set before the start, and AddAutoRecovery discards its own errors, so a
            // failed sc call never blocks starting the service.
            AddAutoRecovery();
            // Start the service now that it is installed
            try
            {
                ServiceController sc = new ServiceController(this.m_serviceName);
                sc.Start();
                sc.Status.ToString();
            }
            catch (Exception)
            {
                // Rethrowing fails the whole install when the service cannot be started.
                throw;
            }
        }


        //added these two functions to set an auto recovery for the service when it fails
        private void AddAutoRecovery()
        {
            try
            {
                SetRecoveryOptions(this.m_serviceName);
            }
            catch
            {
            }
        }
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        private static void SetRecoveryOptions(string serviceName)
        {
            int exitCode;
            using (Process process = new Process())
            {
                ProcessStartInfo startInfo = process.StartInfo;
                startInfo.FileName = "sc";
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // For a service named X, this runs: sc failure "X" reset= 0 actions=
                // restart/60000. That restarts the service 60000 ms, one minute, after a failure.
                startInfo.Arguments = string.Format("failure \"{0}\" reset= 0 actions= restart/60000", serviceName);
                process.Start();
                process.WaitForExit();
                exitCode = process.ExitCode;
                process.Close();
            }

            // A nonzero sc exit code becomes an exception, which AddAutoRecovery swallows.
            if (exitCode != 0)
                throw new InvalidOperationException();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

#pragma warning disable 169,169
        private System.ComponentModel.IContainer components;

        private ServiceProcessInstaller serviceProcessInstaller1;
        /// <summary>
        /// Both are created only by InitializeComponent.
        /// </summary>
        private ServiceInstaller svcMonServiceInstaller;
#pragma warning restore 169,169

        /// <summary>
        /// Initialize Component
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.svcMonServiceInstaller = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            // 
            // svcMonServiceInstaller
            // 
            this.svcMonServiceInstaller.Description = "Valvavel Server 7";
            this.svcMonServiceInstaller.StartType = ServiceStartMode.Automatic;
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.svcMonServiceInstaller,
            this.serviceProcessInstaller1});
            this.AfterInstall += new System.Configuration.Install.InstallEventHandler(this.ProjectInstaller_AfterInstall);
        }
        #endregion

    }
}
