/*
 * Describes how and where the player shows its output. It covers power-off and screensaver
 * behaviour, rotation, whether the player maximises or spans all displays, an explicit window
 * rectangle, and hiding the mouse or taskbar.
 */
namespace LORSADEX.Configuration
{
    public interface IDisplaySettings
    {
        int InactivePowerOff { get; set; }
        int DisplayRotation { get; set; }
        bool AllowScreensaver { get; set; }
        bool PowerOff { get; set; }
        bool Maximize { get; set; }
        bool AllDisplays { get; set; }

        int X { get; set; }
        int Y { get; set; }
        int Width { get; set; }
        int Height { get; set; }

        bool HideMouse { get; set; }
        bool OwnDesktop { get; set; }
        bool HideTaskbar { get; set; }
    }
}
