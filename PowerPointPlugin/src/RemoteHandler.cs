using System;

namespace PowerPointPlugin
{
    public class Constants
    {
        public static string Identifier = "PowerPointPlugin";
        public static string DefaultPowerPointLocation = "";

        public static bool DefaultActive = false;
    }

    public class RemoteHandler : LORSADEX.Plugins.GenericViewerHandler
    {
        public override void Init(System.Xml.XmlDocument data)
        {
            base.Init(data);
            Name = Constants.Identifier;
        }

        public override void Configuration(LORSADEX.Configuration.IPlayerConfiguration conf)
        {
            base.Configuration(conf);

            Constants.DefaultPowerPointLocation = GetDefaultInstallationLocation();

            base.configSettings.GetValue("PPTViewer", Constants.DefaultPowerPointLocation);
        }

        private string GetDefaultInstallationLocation()
        {
            string programFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string officeVersion = System.IO.Path.Combine("Microsoft Office", "Office14");
            string powerPointViewerExecutable = "PPTVIEW.exe";

            return System.IO.Path.Combine(programFilesPath, System.IO.Path.Combine(officeVersion, powerPointViewerExecutable));
        }

        public override void Stop()
        {
            // Find all processes with the name PPTVIEW.
            var processes = System.Diagnostics.Process.GetProcessesByName("PPTVIEW");
            // Iterate through all instances of the process and attempt to kill them.
            foreach (var process in processes)
            {
                try
                {
                    process.Kill();
                }
                catch (Exception) // An exception will only be thrown if we could not kill the process.
                {
                }
            }

            base.Stop();
        }
    }
}
