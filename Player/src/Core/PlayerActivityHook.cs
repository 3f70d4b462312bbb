using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using log4net;
using LORSADEX.Core;
using LORSADEX.Definitions;

namespace Player.src.Core
{
    /// <summary>
    /// Watches the player's keyboard and mouse and raises their events for the modules, raises the
    /// online status the coordinator reports, and keeps Managers.ScreenSaverActive. Input and the
    /// screen saver are read from the X server (libX11, libXss), polled; without one it only passes
    /// the online status on.
    /// </summary>
    public class PlayerActivityHook : IPlayerActivityHook
    {
        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr name);

        [DllImport("libX11.so.6")]
        private static extern IntPtr XDefaultRootWindow(IntPtr display);

        [DllImport("libX11.so.6")]
        private static extern int XQueryKeymap(IntPtr display, byte[] keys);

        [DllImport("libX11.so.6")]
        private static extern IntPtr XKeycodeToKeysym(IntPtr display, int keycode, int index);

        [DllImport("libX11.so.6")]
        private static extern bool XQueryPointer(IntPtr display, IntPtr window, out IntPtr root, out IntPtr child, out int rootX, out int rootY, out int x, out int y, out uint mask);

        [DllImport("libXss.so.1")]
        private static extern int XScreenSaverQueryInfo(IntPtr display, IntPtr drawable, IntPtr info);

        private const int ScreenSaverOn = 1;

        private ILog log = LogManager.GetLogger(typeof(PlayerActivityHook));
        private Thread thread;
        private bool run;

        public event KeyPress KeyPressEvent;

        public event OnMouseActivity OnMouseActivityEvent;

        public event OnlineStatusChange OnlineStatusChangeEvent;

        public void OnlineStatusChange(bool isOnline)
        {
            OnlineStatusChangeEvent?.Invoke(this, new OnlineStatusEventArgs(isOnline));
        }

        public void Start()
        {
            run = true;
            thread = new Thread(Watch);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            run = false;
        }

        private void Watch()
        {
            IntPtr display;
            try
            {
                display = XOpenDisplay(IntPtr.Zero);
            }
            catch (Exception e)
            {
                log.Info("No X server to watch input on: " + e.Message);
                return;
            }
            if (display == IntPtr.Zero)
            {
                log.Info("No X server to watch input on");
                return;
            }
            IntPtr root = XDefaultRootWindow(display);
            IntPtr info = Marshal.AllocHGlobal(64);
            byte[] keys = new byte[32], before = new byte[32];
            int lastX = -1, lastY = -1;
            while (run)
            {
                XQueryKeymap(display, keys);
                for (int code = 8; code < 256; code++)
                {
                    if ((keys[code / 8] & (1 << (code % 8))) != 0 && (before[code / 8] & (1 << (code % 8))) == 0)
                    {
                        long sym = XKeycodeToKeysym(display, code, 0).ToInt64();
                        // Latin-1 keys are their own character; the function keys (0xff..) carry it in the low byte
                        char key = (char)(sym < 0x100 ? sym : sym & 0x7f);
                        KeyPressEvent?.Invoke(this, new KeyPressEventArgs(key));
                    }
                }
                Array.Copy(keys, before, keys.Length);

                IntPtr r, child;
                int x, y, wx, wy;
                uint mask;
                if (XQueryPointer(display, root, out r, out child, out x, out y, out wx, out wy, out mask) && (x != lastX || y != lastY))
                {
                    if (lastX >= 0)
                    {
                        OnMouseActivityEvent?.Invoke(this, new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
                    }
                    lastX = x;
                    lastY = y;
                }

                try
                {
                    // XScreenSaverInfo: window, state, ...
                    XScreenSaverQueryInfo(display, root, info);
                    Managers.ScreenSaverActive = Marshal.ReadInt32(info, IntPtr.Size) == ScreenSaverOn;
                }
                catch (DllNotFoundException)
                {
                }
                Thread.Sleep(20);
            }
            Marshal.FreeHGlobal(info);
        }
    }
}
