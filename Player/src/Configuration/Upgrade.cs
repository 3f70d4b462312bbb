/*
 * Patches settings loaded from a file whose ConfigVersion is exactly 7.1: PDFPlugin and PPTPlugin
 * are removed from an explicit plugin list, ImagePlugin is added if missing, the image, PDF and
 * PowerPoint extension keys are mapped to ImagePlugin, and ConfigVersion becomes 7.2 so later
 * loads skip it.
 */
using System;
using System.Linq;

namespace Player.src.Configuration
{
    public class Upgrade
    {
        public static void UpgradeConfig(PlayerConfiguration config)
        {
            

            if (config.PlayerSettings.ConfigVersion == "7.1")
            {
                if (config.PluginsSettings.Plugins != "*")
                {
                    //remove pdf and ppt plugins and replace with ImagePlugin
                    string plugins = config.PluginsSettings.Plugins;
                    plugins = plugins.Replace("PDFPlugin", "");
                    plugins = plugins.Replace("PPTPlugin", "");
                    if (!plugins.Contains("ImagePlugin"))
                    {
                        plugins += ";ImagePlugin";
                    }
                    // Removing names leaves doubled separators, e.g. A;PDFPlugin;B becomes A;;B
                    // and is collapsed to A;B.
                    while(plugins.Contains(";;"))
                        plugins = plugins.Replace(";;", ";");

                    config.PluginsSettings.Plugins = plugins;


                }
                //move PDFPlugin and PPTPLUGIN to ImagePlugin extension mapping
                config.PluginsSettings.SetValue("Plugin_IMAGE-*", "ImagePlugin");
                config.PluginsSettings.SetValue("Plugin_PDF-pdf", "ImagePlugin");
                config.PluginsSettings.SetValue("Plugin_POWERPOINT-*", "ImagePlugin");
                config.PlayerSettings.ConfigVersion = "7.2";
               

            }
            
                
        }
    }
}
