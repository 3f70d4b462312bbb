/*
 * Stores display options in a configuration section as strings and converts them to ints and bools
 * on each read. Flags are kept as "1" or "0". Window position and size go through
 * ResolveDisplaySettings, which caches them in four fields. When Maximize is on, that method
 * replaces the stored geometry with the bounds of the primary screen or of all screens together.
 * The cache is filled on the first read of X, Y, Width or Height and refreshed by each of their
 * setters.
 */
using System.Configuration;
using System.Windows.Forms;
using System.Xml.Schema;
using SolriTro;
using SolriTro.Configuration;

namespace LORSADEX.Configuration
{
	public class DisplaySettings : ConfigBaseSection, IDisplaySettings
	{
        #region Member Variables

        /// <summary>
        /// Fallback values used when a key is missing from the section; the ints are turned into
        /// strings with ToString before being passed as the default.
        /// </summary>
        private static int Display_Inactive_PowerOff = 180;
        private static int Display_Rotation = 0;
        private static int Display_Allow_Screensaver = 1;
        private static int Display_PowerOff = 1;
        private static int Display_Maximize = 1;
        private static int Display_AllDisplays = 0;
        private static int Display_X = 0;
        private static int Display_Y = 0;
        private static int Display_Width = 1440;
        private static int Display_Height = 900;
        private static string ownDesktop = "0";
        private static string hideMouse = "1";
        private static string hideTaskbar = "0";
        #endregion

        #region Properties
        /// <summary>
        /// Stored under its key as a decimal string; int.Parse throws if the stored text is not a
        /// whole number.
        /// </summary>
        public int InactivePowerOff
        {
            get {return int.Parse(base.GetValue("Display_Inactive_PowerOff",Display_Inactive_PowerOff.ToString()));}
            set { base.SetValue("Display_Inactive_PowerOff", value.ToString()); }
        }

        public int DisplayRotation
        {
            get {return int.Parse(base.GetValue("Display_Rotation", Display_Rotation.ToString())); }
            set { base.SetValue("Display_Rotation", value.ToString()); }
        }

        /// <summary>
        /// Only the exact string "1" reads as true, so a stored "true" or "yes" reads as false; the
        /// setter always writes "1" or "0".
        /// </summary>
        public bool AllowScreensaver
        {
            get { return base.GetValue("Display_Allow_Screensaver", Display_Allow_Screensaver.ToString()) == "1";}
            set { if (value) { base.SetValue("Display_Allow_Screensaver", "1"); } else { base.SetValue("Display_Allow_Screensaver", "0");}}
        }

         public bool PowerOff
        {
            get { return base.GetValue("Display_PowerOff", Display_PowerOff.ToString()) == "1"; }
            set { if (value) { base.SetValue("Display_PowerOff", "1"); } else { base.SetValue("Display_PowerOff", "0"); }}
        }

        public bool Maximize
        {
            get { return base.GetValue("Display_Maximize", Display_Maximize.ToString()) == "1";}
            set { if (value) { base.SetValue("Display_Maximize", "1"); } else { base.SetValue("Display_Maximize", "0"); }}
        }

        public bool AllDisplays
        {
            get { return base.GetValue("Display_AllDisplays", Display_AllDisplays.ToString()) == "1";}
            set { if (value) { base.SetValue("Display_AllDisplays", "1"); } else { base.SetValue("Display_AllDisplays", "0"); }}
        }

        /// <summary>
        /// int.MinValue marks the cache as not yet filled, so the first read loads all four
        /// geometry values at once.
        /// </summary>
        public int X
        {
            get { if (this.x == int.MinValue)
                this.ResolveDisplaySettings();
                return this.x; }

            // The value is stored first and then resolved, so with Maximize on the getter returns
            // the screen bounds rather than the value just written.
            set { base.SetValue("Display_X", value.ToString());
            this.ResolveDisplaySettings();} 
        }

        public int Y
        {
            get
            {
                if (this.y == int.MinValue)
                    this.ResolveDisplaySettings();
                return this.y;
            }

            set
            {
                base.SetValue("Display_Y", value.ToString());
                this.ResolveDisplaySettings();
            } 
        }

        public int Width
        {
            get
            {
                if (this.width == int.MinValue)
                    this.ResolveDisplaySettings();
                return this.width;
            }

            set
            {
                base.SetValue("Display_Width", value.ToString());
                this.ResolveDisplaySettings();
            } 
        }

        public int Height
        {
            get
            {
                if (this.height == int.MinValue)
                    this.ResolveDisplaySettings();
                return this.height;
            }

            set
            {
                base.SetValue("Display_Height", value.ToString());
                this.ResolveDisplaySettings();
            }
        }

        /// <summary>
        /// These three flags pass their string defaults directly instead of formatting an int.
        /// </summary>
        public bool HideMouse
        {
            get { return base.GetValue("Display_HideMouse", hideMouse) == "1";}
            set { if (value) { base.SetValue("Display_HideMouse", "1"); } else { base.SetValue("Display_HideMouse", "0"); }}
        }

        public bool OwnDesktop
        {
            get { return base.GetValue("Display_OwnDesktop", ownDesktop) == "1"; }
            set { if (value) { base.SetValue("Display_OwnDesktop", "1"); } else { base.SetValue("Display_OwnDesktop", "0"); }}
        }

        public bool HideTaskbar
        {
            get { return base.GetValue("Display_HideTaskbar", hideTaskbar) == "1"; }
            set { if (value) { base.SetValue("Display_HideTaskbar", "1"); } else { base.SetValue("Display_HideTaskbar", "0"); }}
        }

        /// <summary>
        /// Reads the four stored geometry values and, if Maximize is on, overwrites them from the
        /// screens; with Maximize off the stored values stand. Maximize and AllDisplays are read
        /// only during this call, so a later change to them shows up only after the next geometry
        /// setter runs.
        /// </summary>
        private void ResolveDisplaySettings()
        {
            this.x = int.Parse(base.GetValue("Display_X", Display_X.ToString()));
            this.y = int.Parse(base.GetValue("Display_Y", Display_Y.ToString()));
            this.width = int.Parse(base.GetValue("Display_Width", Display_Width.ToString())); ;
            this.height = int.Parse(base.GetValue("Display_Height", Display_Height.ToString()));;

            if (this.Maximize)
            {
                // Starting at the opposite extremes lets the first screen always replace them.
                int total_left = int.MaxValue;
                int total_top = int.MaxValue;
                int total_width = int.MinValue;
                int total_height = int.MinValue;
                
                // The first pass finds the top-left corner of the union of all screens.
                foreach (Screen s in Screen.AllScreens)
                {
                    if (s.Bounds.Left < total_left)
                        total_left = s.Bounds.Left;

                    if (s.Bounds.Top < total_top)
                        total_top = s.Bounds.Top;
                }
                
                // This pass needs the final left and top, so it can't be merged with the first; it
                // keeps the furthest right and bottom edges measured from that corner. Example:
                // screens 1920x1080 at (0,0) and 1280x1024 at (-1280,0) give left -1280, top 0,
                // width 3200, height 1080.
                foreach (Screen s in Screen.AllScreens)
                {
                    if ((s.Bounds.Left + s.Bounds.Width- total_left) > total_width)
                        total_width = s.Bounds.Left + s.Bounds.Width - total_left;

                    if ((s.Bounds.Top + s.Bounds.Height - total_top) > total_height)
                        total_height = s.Bounds.Top + s.Bounds.Height - total_top;
                }

                // The union is computed even when only the primary screen is used.
                if (this.AllDisplays == false)
                {
                    Screen  primaryScreen = Screen.PrimaryScreen;
                    
                    x = primaryScreen.Bounds.Left;
                    y = primaryScreen.Bounds.Top;
                    width = primaryScreen.Bounds.Width;
                    height = primaryScreen.Bounds.Height;
                }
                else if (this.AllDisplays == true)
                {
                    x = total_left;
                    y = total_top;
                    width = total_width;
                    height = total_height;
                }
            }
        }

        #endregion

        /// <summary>
        /// Cached geometry, where int.MinValue means not loaded yet.
        /// </summary>
        int x = int.MinValue;
        int y = int.MinValue;
        int width = int.MinValue;
        int height = int.MinValue;

        /// <summary>
        /// The section is named after its class.
        /// </summary>
        public override string SectionName
        {
            get
            {
                return typeof(DisplaySettings).Name;
            }
        }
	}
}
