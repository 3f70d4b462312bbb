/*
 * Turns a player's activated screens into a PlayerLayout of positioned regions. Screens are sorted
 * by z-index. Each screen's position and size are resolved against the configured display size,
 * and each layer's against its screen, through GetValue, which accepts pixels or percentages.
 * Every layer becomes a PlayerRegion whose coordinates add the display origin, the screen offset
 * and the layer offset. Unless a screen has a full-screen layer or its background is "None", it
 * also gets a BackgroundRegion beneath its layers. As a side effect, the shared
 * PlayerConfiguration's FullScreenZIndexWithOffset is written.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using log4net;
using LorvoDex.Entities;
using LORSADEX.Definitions;
using LORSADEX.Core;
using LORSADEX.Configuration;
using Player.src.Configuration;



namespace Player.src.Core
{
	public class LayoutBuilder
	{
		private static LayoutBuilder layoutBuilder;
        private log4net.ILog log = log4net.LogManager.GetLogger(typeof(LayoutBuilder));

		private LayoutBuilder()
		{
		}
		
		public static LayoutBuilder Instance
		{
			get {
				if (layoutBuilder == null) 
				{
					layoutBuilder = new LayoutBuilder();
				}
				return layoutBuilder;
			}
		}
		
		/// <summary>
		/// With no activated screens, the layout is returned with no calendar, display settings or
		/// regions.
		/// </summary>
		public PlayerLayout CreateLayout(PlayerDTO player)
		{
			PlayerLayout layout = new PlayerLayout();
			
			List<ScreenDTO> screens = new List<ScreenDTO>();
			foreach (ScreenDTO screen in player.Screens) 
			{
				if (screen.Activated == true) 
				{
					screens.Add(screen);
				}
			}
			
			if (screens.Count == 0) 
			{
				return layout;
			}
			
            Calendar cal = new Calendar();
            cal.intervaltype = 0;
            // The calendar runs from DateTime.MinValue to DateTime.MaxValue, so any date falls
            // inside it.
            cal.datestart = DateTime.MinValue;
            cal.dateend = DateTime.MaxValue;
            layout.Calendar = cal;
			
			//sort screens by zIndex
			screens.Sort(delegate(ScreenDTO a, ScreenDTO b) {
				// Ascending ZIndex, so lower screens are processed and their regions added first.
				return a.RenderProperties.ZIndex.CompareTo(b.RenderProperties.ZIndex);
			});

            RegionDisplaySettings ds = new RegionDisplaySettings();
			if (screens.Count > 0) 
			{
				//set back ground information
				ds.BackColor = Color.Black;
				ds.Opacity = 0;
				ds.TransparencyColor = Color.Empty;
				ds.FitMode = FitModes.Fill;
			}
			ds.Configuration = Conf.StaticLoad(LORSADEX.Core.Managers.Configuration.ToXml(true));
			layout.DisplaySettings = ds;
			layout.Name = "Current layout";

            //For each screen, Create player regions. Player regions contain the following:
            //Id = LayerID
            //X = Position X + Monitor X 
            //Y = Position Y + Monitor Y
            //ZIndex = Screen
			foreach (ScreenDTO screen in screens) 
			{
				//set absolute screen values
				int screenX = GetValue(screen.RenderProperties.PositionX, PlayerConfiguration.Instance.DisplaySettings.Width);
				// Screen values are resolved against the display size; for example, "50%" of a
				// width of 1920 gives 960.
				int screenY = GetValue(screen.RenderProperties.PositionY, PlayerConfiguration.Instance.DisplaySettings.Height);
				int screenWidth =  GetValue(screen.RenderProperties.Width, PlayerConfiguration.Instance.DisplaySettings.Width);
				int screenHeight = GetValue(screen.RenderProperties.Height, PlayerConfiguration.Instance.DisplaySettings.Height);
				// Each screen gets its own z band of 10000. Screen ZIndex 2 with layer ZIndex 3
				// gives region z 20003, and that screen's background sits at 19990.
				int screenZ = screen.RenderProperties.ZIndex * 10000;
				// Written again for every screen, so after the loop it holds the value for the
				// last screen processed, which is the one with the highest ZIndex.
				PlayerConfiguration.Instance.PlayerSettings.FullScreenZIndexWithOffset = screenZ + PlayerConfiguration.Instance.PlayerSettings.FullScreenZIndex;
				
				bool hasFullScreenLayer = false;
				bool hasMasterLayer = false;
				List<IRegion> screenRegions = new List<IRegion>();
				//foreach layer on screen, calculate region data
				foreach (ScreenLayerDTO screenLayer in screen.ScreenLayers) {
					//screen layers is of layer type main. decide from LayerProfile and MasterLayer.
					int x = GetValue(screenLayer.RenderProperties.PositionX, screenWidth);
					int y = GetValue(screenLayer.RenderProperties.PositionY, screenHeight);
					int w = GetValue(screenLayer.RenderProperties.Width, screenWidth);
					int h = GetValue(screenLayer.RenderProperties.Height, screenHeight);
					
					// A missing profile, a full-screen profile or a master profile gives Primary,
					// and any other profile gives Dependent. If detection throws, the type stays
					// as it was before the failing call.
					REGION_TYPES type = REGION_TYPES.Primary;
					try 
					{
						if (screenLayer.LayerProfile != null) 
						{
							if (screenLayer.LayerProfile.GetProfileType() == LorvoDex.Entities.LayerProfileTypes.FullScreen)
							{
								hasFullScreenLayer = true;
								type = REGION_TYPES.Primary;
							} else if (screenLayer.LayerProfile.IsMaster) {
								hasMasterLayer = true;
								type = REGION_TYPES.Primary;
							} else {
								type = REGION_TYPES.Dependent;
							}
						}
					} catch (Exception e) 
					{
						log.Info("Could not detect layer type. Will default back to \"Main\" layer type");
						log.Debug("", e);
					}					

					string comment = "(" + screen.ID + "):(" + screenLayer.ID + "):x,y(" + PlayerConfiguration.Instance.DisplaySettings.X + screenX + x + "," + PlayerConfiguration.Instance.DisplaySettings.Y + screenY + y + ")w,h(" + w + "," + h + ")z(" + screenZ + screenLayer.RenderProperties.ZIndex + ")F(" + screenLayer.RenderProperties.Fit.ToString() + ")O(" + screenLayer.RenderProperties.Opacity + ")B(" + screenLayer.RenderProperties.Background + ")T(" + screenLayer.RenderProperties.Transparency + ")";
					
					RegionDisplaySettings regSettings = new RegionDisplaySettings();
					regSettings.BackColor = GetColor(screenLayer.RenderProperties.Background, Color.Black);
					// Opacity is given in percent, so 80 becomes 0.8. Going through ToString lets
					// any numeric type be parsed.
					regSettings.Opacity = double.Parse(screenLayer.RenderProperties.Opacity.ToString())/100;
					regSettings.TransparencyColor = GetColor(screenLayer.RenderProperties.Transparency, Color.Empty);
					regSettings.Configuration = Conf.StaticLoad(LORSADEX.Core.Managers.Configuration.ToXml(true));
					regSettings.FitMode = screenLayer.RenderProperties.Fit;
					regSettings.X = PlayerConfiguration.Instance.DisplaySettings.X + screenX + x;
					regSettings.Y = PlayerConfiguration.Instance.DisplaySettings.Y + screenY + y;
					regSettings.Width = w;
					regSettings.Height = h;
					regSettings.ScreenX = PlayerConfiguration.Instance.DisplaySettings.X + screenX;
					regSettings.ScreenY = PlayerConfiguration.Instance.DisplaySettings.Y +  screenY;
					regSettings.ScreenWidth = screenWidth;
					regSettings.ScreenHeight = screenHeight;
					
					// Absolute coordinates: display X 0, screen X 100 and layer X 50 place the
					// region at X 150.
					PlayerRegion region = new PlayerRegion(screenLayer.Layer.ID, 
					                                       PlayerConfiguration.Instance.DisplaySettings.X + screenX + x, 
					                                       PlayerConfiguration.Instance.DisplaySettings.Y + screenY + y, 
					                                       screenZ + screenLayer.RenderProperties.ZIndex, 
					                                       w,
					                                       h,
					                                       screen.Name + "(" + screen.ID + "):" + screenLayer.Layer.Name + "(" + screenLayer.ID + ")",
					                                       screenLayer.Layer.Name,
					                                       comment, 
					                                       type, 
					                                       regSettings,
					                                       new Channel(screenLayer.Layer.ID, screenLayer.Layer.Name),
					                                       screenLayer.TriggerId,
					                                       screenLayer.TriggerAction);
					layout.AddRegion(region);
					screenRegions.Add(region);
				}
				
				//ensure screen has correct class attribute (main or other)
				if (hasMasterLayer == false) 
				{
					// Without a master layer, every layer region on the screen is made Primary,
					// which overrides any Dependent types set above.
					screenRegions.FindAll(a => a.RegionType != REGION_TYPES.Background).ForEach(a => a.RegionType = REGION_TYPES.Primary);
				}
				
				//create background region
				if (hasFullScreenLayer == false && screen.RenderProperties.Background != "None") 
				{
					// The background covers the whole screen at z screenZ - 10. It is created only
					// when there is no full-screen layer and the background is not "None".
					RegionDisplaySettings regSettings = new RegionDisplaySettings();
					regSettings.BackColor = GetColor(screen.RenderProperties.Background, Color.Black);
					regSettings.Opacity = double.Parse(screen.RenderProperties.Opacity.ToString())/100;
					regSettings.TransparencyColor = GetColor(screen.RenderProperties.Transparency, Color.Empty);
					regSettings.Configuration = Conf.StaticLoad(LORSADEX.Core.Managers.Configuration.ToXml(true));
					regSettings.FitMode = FitModes.Fill;
					regSettings.X = PlayerConfiguration.Instance.DisplaySettings.X + screenX;
					regSettings.Y = PlayerConfiguration.Instance.DisplaySettings.Y + screenY;
					regSettings.Width = screenWidth;
					regSettings.Height = screenHeight;
					
					string comment = "" + screen.Name + "(" + screen.ID + "):BCK(" + regSettings.BackColor.ToString() + "):x,y(" + PlayerConfiguration.Instance.DisplaySettings.X + screenX + "," + PlayerConfiguration.Instance.DisplaySettings.Y + screenY + ")w,h(" + screenWidth + "," + screenHeight + ")z(" + (screenZ - 10) + ")";
					BackgroundRegion background = new BackgroundRegion(regSettings.BackColor.ToArgb(), 
					                                                   PlayerConfiguration.Instance.DisplaySettings.X + screenX, 
					                                                   PlayerConfiguration.Instance.DisplaySettings.Y + screenY, 
					                                                   screenZ - 10, 
					                                                   screenWidth, 
					                                                   screenHeight, 
					                                                   screen.Name + "(" + screen.ID + "):BCK(" + regSettings.BackColor.ToString() + ")",
					                                                   "BCK",
					                                                   comment,
					                                                   REGION_TYPES.Background,
					                                                   regSettings);
					background.SetupBackgroundRegion(PlayerConfiguration.Instance.PlayerSettings.PlayListLookAhead);
					layout.AddRegion(background);
				}
			}
			return layout;
		}
		
		/// <summary>
		/// "none" in any case gives Color.Empty. Strings longer than six characters go to
		/// ColorTranslator.FromHtml as given, while shorter ones are prefixed with "#", so "FF0000"
		/// becomes "#FF0000". Null input or any parse error returns defaultColor.
		/// </summary>
		private Color GetColor(String stringColor, Color defaultColor)
		{
			try {
				if (stringColor.ToLower() == "Transparent")
				{
					return Color.Transparent;
				} 
				if (stringColor.ToLower() == "none")
				{
					return Color.Empty;
				}
                if (stringColor.Length > 6)
                {
                    return ColorTranslator.FromHtml(stringColor);
                }
				return ColorTranslator.FromHtml("#"+ stringColor);
			} catch {
				return defaultColor;
			}
		}
		
		/// <summary>
		/// Percentages are scaled and rounded up: "50%" of 1921 gives 960.5, which becomes 961.
		/// Other values are parsed as whole pixels, and text such as "10px" or "1.5" throws to the
		/// caller of CreateLayout.
		/// </summary>
		private int GetValue(string val, int parentVal)
		{
			if (val.Contains("%")) 
			{
				double percent = double.Parse(val.Replace("%", ""));
				double absVal = (parentVal * percent) / 100;
				return (int)Math.Ceiling(absVal);
			}
			else 
			{
				return int.Parse(val);
			}
		}
	}
}
