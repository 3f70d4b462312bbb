/*
 * Starts the viewer with the arguments GenericViewerHandler.StartProcess passes (channel, log level,
 * window styles, maximum size, ...); the form connects to the player once it is shown.
 */
using System;
using System.Windows.Forms;

namespace VideoViewer
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new Viewer2(args));
        }
    }
}
