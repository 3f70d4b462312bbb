/*
 * Starts the viewer with the arguments GenericViewerHandler.StartProcess passes (channel, log level,
 * window styles, maximum size, ...) and connects it to the player through a ViewerCoordinator.
 * "test <image file>" instead runs it alone against the SDK's TestIpcServerCon, which inits the
 * viewer, shows that image for five seconds and shuts it down.
 */
using System;
using System.IO;
using System.Windows.Forms;
using LORSADEX.Core;
using LORSADEX.Definitions;
using LORSADEX.IPComm;
using LORSADEX.Plugins;

namespace ImageViewer
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            bool test = args.Length > 1 && args[0] == "test";
            if (test)
            {
                IMediaFile file = ObjFactory.CreateMediaFile(new FileInfo(args[1]));
                file.MediaType = "IMAGE";
                file.Duration = TimeSpan.FromSeconds(5);
                TestIpcServerCon.PlayListEntry = ObjFactory.CreatePlayListEntry();
                TestIpcServerCon.PlayListEntry.AddMediaFile(file);
            }
            ImageViewer2 form = new ImageViewer2(args);
            new ViewerCoordinator(args, form, test);
            Application.Run(form);
        }
    }
}
