/*
 * Parses one plugin setting key into a media type and a file extension, and keeps the setting
 * value as the plugin name. ViewerManager builds these mappings and uses them when several viewers
 * claim the same media.
 */
using System;

namespace Player.src.Core
{
    public class PluginMapping
    {
        private string plugin = null;
        private string mType = "UNKNOWN";
        private string fileExtension = "*";

        public PluginMapping(String key, String value)
        {
            plugin = value;
            // The key needs a '-' at index 7 or later. For VIEWER-VIDEO-MP4 the last '-' is at
            // index 12, so the media type is VIDEO and the extension is MP4.
            mType = key.Substring(7, key.LastIndexOf("-") - 7);
            fileExtension = key.Substring(key.LastIndexOf("-")+1);
        }

        public string Plugin
        {
            get { return plugin; }
            set { plugin = value; }
        }

        public string MediaType
        {
            get { return mType; }
            set { mType = value; }
        }

        public string FileExtension
        {
            get { return fileExtension; }
            set { fileExtension = value; }
        }
    }

}
