using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using LORSADEX.IPComm;
using LORSADEX.Plugins;
using Xunit;

namespace Tests.Viewers
{
    [Collection("Viewers")]
    public class ImageViewerTests : IDisposable
    {
        private readonly DirectoryInfo root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));

        public void Dispose()
        {
            root.Delete(true);
        }

        /// <summary>Stands in for the player's server object: keeps the uri a viewer registers.</summary>
        public class PlayerServer : MarshalByRefObject, IClientServerMethods
        {
            /// <summary>
            /// Register sets this field, and the test reads it as the URI of the viewer's remote
            /// object.
            /// </summary>
            public string Registered;
            public void Register(string client) { Registered = client; }
            /// <summary>
            /// Status and message calls are accepted and dropped, since only registration matters
            /// here.
            /// </summary>
            public void Status(IntPtr process, EVENT_TYPE type) { }
            public void Status(IntPtr process, EVENT_TYPE type, string message) { }
            public void SendMessage(IntPtr process, string message) { }
        }

        [Fact]
        public void TestModeShowsTheImageAndExitsCleanly()
        {
            // The layout the viewer expects: Viewers/ImageViewer/ImageViewer.exe and plugins/ImagePlugin.xml
            string bin = Path.GetDirectoryName(typeof(ImageViewerTests).Assembly.Location);
            DirectoryInfo viewer = root.CreateSubdirectory(Path.Combine("Viewers", "ImageViewer"));
            foreach (string file in Directory.GetFiles(bin, "*.dll"))
            {
                File.Copy(file, Path.Combine(viewer.FullName, Path.GetFileName(file)));
            }
            File.Copy(Path.Combine(bin, "ImageViewer.exe"), Path.Combine(viewer.FullName, "ImageViewer.exe"));
            File.Copy(Path.Combine(bin, "ImagePlugin.xml"), Path.Combine(root.CreateSubdirectory("plugins").FullName, "ImagePlugin.xml"));
            // A distinctive colour lets one sampled pixel prove that the image is on screen.
            Color colour = Color.FromArgb(40, 200, 90);
            string image = Path.Combine(root.FullName, "green.png");
            using (Bitmap bitmap = new Bitmap(16, 9))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(colour);
                }
                bitmap.Save(image, System.Drawing.Imaging.ImageFormat.Png);
            }

            // Test mode shows the image for 5 s in the default region (1280x720 at 0,0), then exits
            bool shown = false;
            // Both paths are quoted in case they contain spaces, and UseShellExecute is false so
            // mono is started directly.
            using (Process process = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(viewer.FullName, "ImageViewer.exe") + "\" test \"" + image + "\"") { UseShellExecute = false }))
            using (Bitmap pixel = new Bitmap(1, 1))
            using (Graphics screen = Graphics.FromImage(pixel))
            {
                try
                {
                    // Polls every 100 ms until the pixel matches or the process exits; a match
                    // ends the loop early, and the exit is then awaited below.
                    while (!shown && !process.WaitForExit(100))
                    {
                        // 640,360 is the centre of the 1280x720 default region at 0,0.
                        screen.CopyFromScreen(640, 360, 0, 0, pixel.Size);
                        shown = pixel.GetPixel(0, 0).ToArgb() == colour.ToArgb();
                    }
                    // The process gets up to 30 s more to finish its 5 s display, and exit code 0
                    // counts as a clean exit.
                    Assert.True(process.WaitForExit(30000), "viewer still running");
                    Assert.Equal(0, process.ExitCode);
                }
                finally
                {
                    // Kills a viewer left running after a failed assert so that it does not
                    // outlive the test.
                    if (!process.HasExited)
                    {
                        process.Kill();
                    }
                }
            }
            Assert.True(shown, "image not seen on screen");
        }

        [Fact]
        public void ViewerRegistersWithAPlayerInTheSameProcessAndIsAccepted()
        {
            // Player and viewer channels side by side, as in a player that runs its viewer handlers
            string port = Guid.NewGuid().ToString("N");
            IpcServerChannel channel = new IpcServerChannel(port, port);
            ChannelServices.RegisterChannel(channel, false);
            PlayerServer player = new PlayerServer();
            // The player object is published as 'ServerRemoteMethods' on this port, which is where
            // the viewer side must find it.
            RemotingServices.Marshal(player, "ServerRemoteMethods", typeof(IClientServerMethods));
            try
            {
                // The channel name is set on the static IpcServerCon before it connects, and
                // 'ImagePlugin' is the viewer type it registers as.
                IpcServerCon.ChannelName = port;
                IpcServerCon.CreateServerConnection("ImagePlugin");
                Assert.NotNull(player.Registered);

                // What GenericViewerHandler does with the registration
                ViewerRemote remote = new ViewerRemote((IServerClientMethods)Activator.GetObject(typeof(IServerClientMethods), player.Registered), null);
                Assert.Equal("ImagePlugin", remote.ViewerType);
                Assert.Equal(Process.GetCurrentProcess().Id, remote.ProcessId.ToInt32());
            }
            finally
            {
                // The object is disconnected and the channel unregistered so a later test in this
                // process can register channels again.
                RemotingServices.Disconnect(player);
                ChannelServices.UnregisterChannel(channel);
            }
        }
    }
}
