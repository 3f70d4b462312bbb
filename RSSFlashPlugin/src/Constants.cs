/*
 * Holds the plugin's identifier string and its default active flag.
 */
using LORSADEX.Definitions;
using LORSADEX.Plugins;

namespace RSSFlashPlugin
{
    public class Constants
    {
        public static string Identifier = "RSSFlash";
        public static bool DefaultActive = true;        
    }
}
