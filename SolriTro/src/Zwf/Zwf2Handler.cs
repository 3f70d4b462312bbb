/*
 * Handles second-generation packages whose settings document describes the edit movie, default
 * duration, tags, feeds, and preview and preload flags. Its readers use SettingsDocument without a
 * null check, so this handler expects the constructor to receive a document. PrepareForStartup
 * leaves the package unchanged.
 */
using System.Collections.Generic;
using System.IO;
using System;
using LorvoDex.Entities;
using System.Xml;
using SolriTro.Zwf.SxmlDocument;
using SolriTro.Zwf.Feed;

namespace SolriTro.Zwf
{
    public class Zwf2Handler : ZwfBaseHandler
    {
        #region Constructors
        public Zwf2Handler(DirectoryInfo tempDir, XmlDocument settingsDocument): base(tempDir, settingsDocument)
        {
        }
        #endregion

        /// <summary>
        /// Returns null when there is no edit node. When the node names a missing file, or one
        /// outside the package, the first *.swf in the folder is used instead. If no .swf exists,
        /// the result stays null or the missing file.
        /// </summary>
        public override FileInfo GetEditFile()
        {
            FileInfo editFile = null;
            XmlNode editNode = SettingsDocument.SelectSingleNode("content/publisher/edit");
            if (editNode != null) {
                editFile = GetPackageFile(editNode.InnerXml);
            }

            if (editNode != null && (editFile == null || !editFile.Exists))
            {
                FileInfo[] swfFiles = TempDir.GetFiles("*.swf");
                foreach (var swf in swfFiles){
                    editFile = swf;
                    break;
                }
            }
            return editFile;
        }

        /// <summary>
        /// Returns null when relativePath resolves outside the package folder, as "../a.swf" does.
        /// The trailing separator keeps a sibling folder with a longer name from matching the
        /// prefix.
        /// </summary>
        private FileInfo GetPackageFile(string relativePath)
        {
            string baseDir = Path.GetFullPath(TempDir.FullName);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseDir += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(Path.Combine(baseDir, relativePath));
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return new FileInfo(fullPath);
        }

       
        
    
        /// <summary>
        /// content/time/duration holds milliseconds, so "45000" gives 45 seconds. Missing or
        /// non-numeric text keeps the default and logs a warning.
        /// </summary>
        public override TimeSpan GetDefaultDuration(FileInfo sxmlFile)
        {
            TimeSpan defaultDuration = new TimeSpan(0, 5, 0); // FIVE MINUTES!
            XmlNode defaultDurationNode = SettingsDocument.SelectSingleNode("content/time/duration");
            if (defaultDurationNode != null)
            {
                long durationTicks = 0;
                if (!Int64.TryParse(defaultDurationNode.InnerText, out durationTicks))
                {
                    log.Warn("Failed to parse time from zwf-node");
                }
                else
                {
                    defaultDuration = new TimeSpan(durationTicks * 1000*10);    // converts from milliseconds to ticks
                }
            }
            else
            {
                log.Warn("Failed to find the node content/time/duration");
            }
            return defaultDuration;
        }

        public override string GetDefaultTags()
        {
            string defaultTags = null;
            XmlNode startTagsNode = SettingsDocument.SelectSingleNode("content/properties/tags");
            if (startTagsNode != null)
            {
                defaultTags = startTagsNode.InnerText;
            }
            else
            {
                log.Debug("Failed to find the node content/properties/tags");
            }
            return defaultTags;
        }

        /// <summary>
        /// Only text that Boolean.TryParse reads as true, such as "True", returns true; a missing
        /// node gives false.
        /// </summary>
        public override bool IsUserEditableTime()
        {
            XmlNode node = SettingsDocument.SelectSingleNode("content/time/userEditableTime");
            if (node != null)
            {
                bool editable;
                Boolean.TryParse(node.InnerText, out editable);
                return editable;
            }
            return false;
        }

        public override void PrepareForStartup(FileInfo sxmlFile)
        {
        }


        /// <summary>
        /// Unlike WgtHandler, this reads only feeds, not podcasts, and applies no refresh interval
        /// or smart-value substitution.
        /// </summary>
        public override List<IZwfFeed> GetFeeds(FileInfo sxmlFile)
        {
            List<IZwfFeed> feeds = new List<IZwfFeed>();
            XmlNodeList feednodes = SettingsDocument.SelectNodes("content/feeds/feed");
            foreach (XmlNode node in feednodes)
            {
                feeds.Add(new ZwfFeed(node.Attributes["name"].Value, node.InnerText, node.Attributes["filename"].Value));
            }
            return feeds;
        }

        public override bool IsPreviewEnabled() {
            XmlNode previewNode = SettingsDocument.SelectSingleNode("content/publisher/preview");
            if (previewNode != null && previewNode.Attributes["enabled"] != null) {
                bool ret = false;
                Boolean.TryParse(previewNode.Attributes["enabled"].Value, out ret);
                return ret;
            }
            // Since this is a legacy ZWF, the default value should be true for backward compatibility.
            return true;
        }

        /// <summary>
        /// Preload is on only when content/player/preload has enabled="true" in any case; otherwise
        /// it is false, the opposite default from preview.
        /// </summary>
        public override bool IsPreloadEnabled()
        {
            XmlNode preloadNode = SettingsDocument.SelectSingleNode("content/player/preload");
            if (preloadNode != null && preloadNode.Attributes["enabled"] != null)
            {
                bool ret = false;
                Boolean.TryParse(preloadNode.Attributes["enabled"].Value, out ret);
                return ret;
            }
            return false;
        }

        public override string Version()
        {
            return "2.0";
        }
        #region Settings
        /// <summary>
        /// Editable is true whenever GetEditFile returns a file object, even one that does not
        /// exist; HasFeeds follows the feed count.
        /// </summary>
        public override void ApplyDefaultSettings(FileInfo sxmlFile, BaseSettings settings)
        {
            settings.SetValue("Editable", (GetEditFile()!=null).ToString(), "");
            settings.SetValue("HasFeeds", (GetFeeds(sxmlFile).Count > 0).ToString(), "");
        }
        #endregion
    }
}
