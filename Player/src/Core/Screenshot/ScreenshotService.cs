/*
 * Captures the screen area given by the configured X, Y, width and height into a 32-bit ARGB
 * bitmap and writes it as a PNG to the given file. The graphics object and the bitmap are disposed
 * by their using blocks.
 */
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using LORSADEX.Core;

namespace Player.src.Core.Screenshot
{
    public class ScreenshotService
    {
        public static void TakeScreenshot(FileInfo destination)
        {
            int width = Managers.Configuration.DisplaySettings.Width;
            int height = Managers.Configuration.DisplaySettings.Height;
            //create a new bitmap.
            using (Bitmap bmpScreenshot = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                // Create a graphics object from the bitmap.
                using (Graphics gfxScreenshot = Graphics.FromImage(bmpScreenshot))
                {
                    // The source corner comes from the display settings and the target starts at
                    // 0,0. So a display at offset 1440,0 still fills the image from its top-left
                    // corner.
                    gfxScreenshot.CopyFromScreen(Managers.Configuration.DisplaySettings.X, Managers.Configuration.DisplaySettings.Y, 0, 0, new Size(width, height), CopyPixelOperation.SourceCopy);
                }
                bmpScreenshot.Save(destination.FullName, ImageFormat.Png);
            }
        }
    }
}
