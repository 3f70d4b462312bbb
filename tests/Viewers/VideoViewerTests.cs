using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LORSADEX.Core;
using LORSADEX.Definitions;
using LORSADEX.IPComm;
using LORSADEX.Plugins;
using Xunit;

namespace Tests.Viewers
{
    /// <summary>
    /// VideoViewer's form run in this process and driven as the player drives a viewer that it keeps
    /// for reuse: INIT once, then LOAD and PLAY for each entry. Its connection is the SDK's one
    /// for the process, which ImageViewerTests sets too: hence one collection.
    /// </summary>
    [Collection("Viewers")]
    public class VideoViewerTests
    {
        private static readonly string Clip = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "tests", "Player", "media", "clip.mp4"));

        /// <summary>Stands in for the player's end of the connection: the commands sent and the statuses received</summary>
        private class PlayerEnd : IClientServer
        {
            public MessageQueue<IIpcMessage> Messages { get; set; } = new MessageQueue<IIpcMessage>();
            public MessageQueue<IpcStatus> OutBox { get; set; } = new MessageQueue<IpcStatus>();
            public void Status(EVENT_TYPE type) { Status(type, ""); }
            public void Status(EVENT_TYPE type, string message) { OutBox.Add(new IpcStatus(type) { Message = message }); }
            public void SendMessage(string message) { Status(EVENT_TYPE.MESSAGE, message); }
            public void SetHandler(IViewerPluginHandler handler) { }

            /// <summary>Sends the command and returns the seconds until the viewer answers with the status</summary>
            public double Send(IIpcMessage command, EVENT_TYPE answer)
            {
                Stopwatch watch = Stopwatch.StartNew();
                Messages.Add(command);
                while (watch.Elapsed.TotalSeconds < 30)
                {
                    foreach (IpcStatus status in OutBox.EmptyQueue())
                    {
                        if (status.Status == answer)
                        {
                            return watch.Elapsed.TotalSeconds;
                        }
                    }
                    Thread.Sleep(10);
                }
                throw new TimeoutException("no " + answer);
            }
        }

        private static IIpcMessage Load(bool mute)
        {
            IMediaFile file = ObjFactory.CreateMediaFile(new FileInfo(Clip));
            file.MediaType = "VIDEO";
            file.Duration = TimeSpan.FromSeconds(2);
            file.CustomBookingData = mute ? "<data><param name=\"Mute\" value=\"True\" /></data>" : "<data />";
            IIpcMessage load = new IpcMessage(COMMAND_TYPE.LOAD);
            load.PlayList = ObjFactory.CreatePlayListEntry();
            load.PlayList.AddMediaFile(file);
            return load;
        }

        [Fact]
        public void ASecondEntryPlaysForItsDurationAndWithItsOwnSound()
        {
            FieldInfo server = typeof(IpcServerCon).GetField("m_server", BindingFlags.NonPublic | BindingFlags.Static);
            object before = server.GetValue(null);
            PlayerEnd player = new PlayerEnd();
            server.SetValue(null, player);
            Form viewer = null;
            Thread ui = new Thread(() =>
            {
                viewer = new VideoViewer.Viewer2(new[] { "test", "INFO", "" });
                Application.Run(viewer);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            try
            {
                IIpcMessage init = new IpcMessage(COMMAND_TYPE.INIT);
                init.ViewerSettings = new RegionDisplaySettings { Width = 320, Height = 180, ScreenWidth = 1280, ScreenHeight = 720, Opacity = 1d, Configuration = new Conf() };
                player.Send(init, EVENT_TYPE.INIT_DONE);
                Func<bool> muted = () => ((AxWMPLib.AxWindowsMediaPlayer)viewer.GetType().GetField("axWindowsMediaPlayer1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(viewer)).mute;

                player.Send(Load(true), EVENT_TYPE.LOAD_DONE);
                Assert.True(muted());
                Assert.InRange(player.Send(new IpcMessage(COMMAND_TYPE.PLAY), EVENT_TYPE.PLAY_DONE), 1.8, 4);

                // The same viewer, the next entry: not muted, and played for its 2 s
                player.Send(Load(false), EVENT_TYPE.LOAD_DONE);
                Assert.False(muted());
                Assert.InRange(player.Send(new IpcMessage(COMMAND_TYPE.PLAY), EVENT_TYPE.PLAY_DONE), 1.8, 4);
            }
            finally
            {
                // Its work thread first: once it ends by itself it exits the process
                Thread work = (Thread)typeof(BaseViewer).GetField("runThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(viewer);
                work.Abort();
                work.Join();
                viewer.Invoke((MethodInvoker)viewer.Close);
                ui.Join();
                server.SetValue(null, before);
            }
        }
    }
}
