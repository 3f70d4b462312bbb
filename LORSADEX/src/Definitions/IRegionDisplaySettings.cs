/*
 * Declares a region's display settings: colours, opacity and alpha, a fit mode, a configuration
 * object, and two sets of geometry, X/Y/Width/Height and separate Screen coordinates. Serialize
 * returns the settings as a byte array.
 */
using System.Drawing;
using LorvoDex.Entities;

namespace LORSADEX.Definitions
{
    public interface IRegionDisplaySettings
    {
        byte[] Serialize();
        Color BackColor { get; set; }

        Color TransparencyColor { get; set; }

        double Opacity { get; set; }

        int Alpha { get; set; }

        int X { get; set; }

        int Y { get; set; }

        int Width { get; set; }

        int Height { get; set; }

        FitModes FitMode { get; set; }

        Conf Configuration { get; set; }

        int ScreenX { get; set; }

        int ScreenY { get; set; }

        int ScreenWidth { get; set; }

        int ScreenHeight { get; set; }
    }
}
