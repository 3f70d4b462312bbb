/*
 * Serves a widget package unpacked in a temporary folder, reading its settings XML (content/...)
 * for startup, edit and template files, default duration, tags, feeds and settings. Named smart
 * values from smartdata.txt replace $$key$$ tokens both in feed URLs and in the HTML template, and
 * BuildPlayFile writes the substituted template to the startup file. AddSmartValue keeps
 * smartdata.txt in step with the in-memory dictionary, while AddDefaultValue changes only memory.
 * Paths named in the settings go through GetPackageFile, which returns only files inside the
 * folder. Most readers check SettingsDocument for null, so a package without settings falls back
 * to fixed names and defaults.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using LorvoDex.Entities;
using System.IO;
using SolriTro.Zwf.SxmlDocument;
using System.Xml;
using SolriTro.Zwf.Feed;


namespace SolriTro.Zwf
{
    public class WgtHandler : ZwfBaseHandler, IWgtHandler
    {
        /// <summary>
        /// Maps each key to its replacement text; it is filled from smartdata.txt by the
        /// constructor and changed by AddSmartValue and AddDefaultValue.
        /// </summary>
        Dictionary<string, string> SmartValues = new Dictionary<string, string>();

        public WgtHandler(DirectoryInfo tempDir)
            : base(tempDir)
        {
            FileInfo f = new FileInfo(Path.Combine(TempDir.FullName, "smartdata.txt"));
            if (f.Exists)
            {
                string[] lines = File.ReadAllLines(f.FullName);
                // Each line splits at its first '=' only, so "title=a=b" gives key "title" and
                // value "a=b", and a line with nothing after '=' gives an empty value.
                SmartValues = lines.Select(l => l.Split(new char[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries))
                                   .Distinct()
                                   .ToDictionary(a => a[0], a => a.Length > 1 ? a[1] : "");
            }
        }

        /// <summary>
        /// Resolves the startup page: index.html, unless content/player/startup names a file inside
        /// the package. With fallback set and that file missing, it tries the edit node's
        /// templateFile, then the first *.html in the folder. If none exists, the missing file is
        /// still returned, so callers must check Exists.
        /// </summary>
        public virtual FileInfo GetStartupFile(bool fallback)
        {
            FileInfo startupFile = new FileInfo(Path.Combine(TempDir.FullName, "index.html"));
            XmlNode startupNode = null;
            if (SettingsDocument != null)
            {
                startupNode = SettingsDocument.SelectSingleNode("content/player/startup");
            }

            if (startupNode != null)
            {
                // A path that resolves outside the folder gives null here, and the default name is
                // kept.
                FileInfo configuredFile = GetPackageFile(startupNode.InnerXml);
                if (configuredFile != null)
                {
                    startupFile = configuredFile;
                }
            }

            if (fallback && !startupFile.Exists)
            {
                if(SettingsDocument != null)
                {
                    XmlNode editNode = SettingsDocument.SelectSingleNode("content/publisher/edit");
                    if (editNode != null && editNode.Attributes["templateFile"] != null)
                    {
                        FileInfo fallbackFile = GetPackageFile(editNode.Attributes["templateFile"].Value);
                        if (fallbackFile != null && fallbackFile.Exists) return fallbackFile;
                    }

                }

                // GetFiles order is set by the file system, so with several pages it is not fixed
                // which one is taken.
                FileInfo[] htmlFiles = TempDir.GetFiles("*.html");
                foreach (var html in htmlFiles)
                {
                    startupFile = html;
                    break;
                }
            }
            return startupFile;
        }

        public override FileInfo GetStartupFile()
        {
            return GetStartupFile(true);
        }

        /// <summary>
        /// Returns edit.html or the file named by content/publisher/edit. It throws
        /// NotSupportedException when that file is missing or lies outside the package.
        /// ApplyDefaultSettings relies on this throw to mark the widget as not editable.
        /// </summary>
        public override FileInfo GetEditFile()
        {
            FileInfo editFile = new FileInfo(Path.Combine(TempDir.FullName, "edit.html"));
            XmlNode editNode = null;
            if (SettingsDocument != null)
            {
                editNode = SettingsDocument.SelectSingleNode("content/publisher/edit");
            }

            if (editNode != null)
            {
                editFile = GetPackageFile(editNode.InnerXml);
            }

            if (editFile == null || !editFile.Exists)
            {
                throw new NotSupportedException("Could not find any edit file in this widget");
            }
            return editFile;
        }

        /// <summary>
        /// Picks the template that BuildPlayFile substitutes into: the edit node's templateFile
        /// when it resolves inside the package, else edit.html. Existence is not checked here, so a
        /// missing file only fails later in File.ReadAllText.
        /// </summary>
        public FileInfo GetReplaceFile()
        {
          
                FileInfo editFile = new FileInfo(Path.Combine(TempDir.FullName, "edit.html"));
                XmlNode editNode = null;
                if (SettingsDocument != null)
                {
                    editNode = SettingsDocument.SelectSingleNode("content/publisher/edit");
                }

                if (editNode != null && editNode.Attributes["templateFile"] != null)
                {
                    FileInfo templateFile = GetPackageFile(editNode.Attributes["templateFile"].Value);
                    if (templateFile != null)
                    {
                        editFile = templateFile;
                    }
                }
                return editFile;
            
        }

        /// <summary>
        /// Reads content/time/duration as whole milliseconds: "30000" gives 30000 * 10000 ticks,
        /// which is 30 seconds. A missing node, or text that is not an integer, keeps the default
        /// and logs a warning.
        /// </summary>
        public override TimeSpan GetDefaultDuration(FileInfo sxmlFile)
        {
            TimeSpan defaultDuration = new TimeSpan(0, 5, 0); // FIVE MINUTES!
            if (SettingsDocument != null)
            {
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
                        defaultDuration = new TimeSpan(durationTicks * 1000 * 10);    // converts from milliseconds to ticks
                    }
                }
                else
                {
                    log.Warn("Failed to find the node content/time/duration");
                }
            }
            
            
            return defaultDuration;
        }
        
   
        /// <summary>
        /// Returns the tags text as written, or null when there is no settings document or no tags
        /// node.
        /// </summary>
        public override string GetDefaultTags() {
            string defaultTags = null;
            if (SettingsDocument != null)
            {
                XmlNode tagsNode = SettingsDocument.SelectSingleNode("content/properties/tags");
                if (tagsNode != null)
                {
                    defaultTags = tagsNode.InnerText;
                }
                else
                {
                    log.Debug("Failed to find the node content/properties/tags");
                }
            }
            return defaultTags;
        }

        /// <summary>
        /// Boolean.TryParse ignores case, so "true" or "True" returns true; any other text, or no
        /// node, yields false.
        /// </summary>
        public override bool IsUserEditableTime()
        {
            if (SettingsDocument != null)
            {
                XmlNode node = SettingsDocument.SelectSingleNode("content/time/userEditableTime");
                if (node != null)
                {
                    bool editable;
                    Boolean.TryParse(node.InnerText, out editable);
                    return editable;
                }
            }
            return false;
        }

        /// <summary>
        /// Play preparation here is only the smart-value substitution into the startup file;
        /// sxmlFile is not used.
        /// </summary>
        public override void PrepareForStartup(FileInfo sxmlFile)
        {
            BuildPlayFile();
        }
        

        /// <summary>
        /// Collects feeds first, then podcasts, from the settings. Only feeds get a refresh
        /// interval, and podcast URLs are trimmed of surrounding whitespace. Smart values are
        /// substituted into each URL before it is added.
        /// </summary>
        public override List<IZwfFeed> GetFeeds(FileInfo sxmlFile)
        {
            List<IZwfFeed> feeds = new List<IZwfFeed>();
            if (SettingsDocument != null)
            {
                // Add feeds
                XmlNodeList feednodes = SettingsDocument.SelectNodes("content/feeds/feed");
                foreach (XmlNode node in feednodes)
                {
                    ZwfFeed feed = new ZwfFeed(node.Attributes["name"].Value, node.InnerText, node.Attributes["filename"].Value);
                    feed.RefreshInterval = TryParseRefreshInterval(node);
                    ReplaceSmartDataInFeed(feed);
                    feeds.Add(feed);
                }

                // Add podcasts
                feednodes = SettingsDocument.SelectNodes("content/podcasts/podcast");
                foreach (XmlNode node in feednodes)
                {
                    ZwfFeed feed = new ZwfFeed(node.Attributes["name"].Value, node.InnerText.Trim(), node.Attributes["filename"].Value, FeedTypes.Podcast);
                    ReplaceSmartDataInFeed(feed);
                    feeds.Add(feed);
                }
            }

            return feeds;
        }

        private void ReplaceSmartDataInFeed(ZwfFeed feed) {
            foreach (var kvp in SmartValues)
            {
                // A URL such as "feed?city=$$city$$" with the smart value city=Oslo becomes
                // "feed?city=Oslo"; tokens without a matching key stay in place.
                feed.Url = feed.Url.Replace("$$" + kvp.Key + "$$", kvp.Value);
            }
        }

        /// <summary>
        /// Parses the refreshinterval attribute with TimeSpan.Parse, so "00:15:00" is fifteen
        /// minutes. A missing attribute or a parse exception both end in TimeSpan.Zero rather than
        /// an error.
        /// </summary>
        private TimeSpan TryParseRefreshInterval(XmlNode node)
        {
            try
            {
                if (node.Attributes["refreshinterval"] != null)
                {
                    return TimeSpan.Parse(node.Attributes["refreshinterval"].Value);
                }
            }
            catch (Exception)
            {
            }
            return new TimeSpan(); //if not able to parse attribute then return 0
        }
        
        public override bool IsPreviewEnabled()
        {
            return false;
        }

        public override bool IsPreloadEnabled()
        {
            return false;
        }

        /// <summary>
        /// Reads the version attribute of the content root. Any failure, including a missing
        /// settings document, node or attribute, returns "1.0".
        /// </summary>
        public override string Version()
        {
            try
            {
                return SettingsDocument.SelectSingleNode("content").Attributes["version"].Value;
            }
            catch (Exception)
            {
                return "1.0";
            }
        }

        #region Smartvalue
        /// <summary>
        /// Replaces any earlier value for the key, then rewrites smartdata.txt with every entry,
        /// one key=value per line, the format the constructor reads back. Values added by
        /// AddDefaultValue are written out as well at this point.
        /// </summary>
        public void AddSmartValue(string key, string value)
        {
            // Make sure the smart values are saved
            if (SmartValues.ContainsKey(key))
            {
                SmartValues.Remove(key);
            }
            SmartValues.Add(key, value);
            FileInfo smartdataTxt = new FileInfo(Path.Combine(TempDir.FullName, "smartdata.txt"));
            string[] lines = SmartValues.Select(kvp => kvp.Key + "=" + kvp.Value).ToArray();
            File.WriteAllLines(smartdataTxt.FullName, lines);
        }

        /// <summary>
        /// Adds a value only when the key is absent, so it never overrides a saved value. It
        /// changes memory only, until the next AddSmartValue persists the whole dictionary.
        /// </summary>
        public void AddDefaultValue(string key, string value)
        {
            if (!SmartValues.ContainsKey(key))
            {
                SmartValues.Add(key, value);
            }
        }

        /// <summary>
        /// The source is GetReplaceFile and the output is the startup file, so the template stays
        /// untouched and can be substituted again.
        /// </summary>
        public void BuildPlayFile()
        {
            AddSmartDataToFile(GetReplaceFile().FullName);
        }

        /// <summary>
        /// Substitutes into the edit page but, like BuildPlayFile, writes the result to the startup
        /// file.
        /// </summary>
        public void BuildEditingFile()
        {
            AddSmartDataToFile(GetEditFile().FullName);
        }

        /// <summary>
        /// Reads fileName, replaces every $$key$$ token, and writes the text as UTF-8 to
        /// GetStartupFile(false). Without fallback, the output path is the configured or default
        /// startup page even when it does not exist yet, so a template or other fallback page is
        /// not chosen as the target.
        /// </summary>
        public void AddSmartDataToFile(string fileName)
        {
            // Edit the file with the smartvalues
            string content = File.ReadAllText(fileName);
            foreach (var key in SmartValues.Keys)
            {
                content = content.Replace("$$" + key + "$$", SmartValues[key]);
            }
            File.WriteAllText(GetStartupFile(false).FullName, content, Encoding.UTF8);
        }
        #endregion

        #region Settings
        /// <summary>
        /// Sets Editable from whether GetEditFile succeeds, then copies each
        /// content/properties/settings/param (name, value, category) into settings. Last it sets
        /// HasFeeds from GetFeeds, which ignores its argument in this class.
        /// </summary>
        public override void ApplyDefaultSettings(FileInfo sxmlFile, BaseSettings settings)
        {
            try
            {
                settings.SetValue("Editable", (GetEditFile() != null).ToString(), "");
            }
            catch (Exception)
            {
                settings.SetValue("Editable", false.ToString(), "");
            }
            if (SettingsDocument != null)
            {
                XmlNodeList settingsNodeList = SettingsDocument.SelectNodes("content/properties/settings/param");
                foreach (XmlNode n in settingsNodeList)
                {
                    try
                    {
                        // A param missing any of the three attributes throws here; it is logged
                        // and skipped, so the remaining params still apply.
                        settings.SetValue(n.Attributes["name"].Value, n.Attributes["value"].Value, n.Attributes["category"].Value);
                    }
                    catch (Exception e)
                    {
                        this.log.Warn("Faild to parse default settings for \"" + this.TempDir.FullName + "\" with error: " + e);
                    }
                }
            }
            settings.SetValue("HasFeeds", (GetFeeds(null).Count > 0).ToString(), "");
        }
        #endregion


        public DirectoryInfo GetFolder()
        {
            return TempDir;
        }

        /// <summary>
        /// Each entry is "filename=url", split at the first '='. For example, "news.xml=feed-url"
        /// sets the text of the feed or podcast whose filename attribute is news.xml, and feeds are
        /// searched before podcasts. The filename is trimmed but the URL is not. The whole settings
        /// document is then saved to SettingsFileName in the package folder.
        /// </summary>
        public void SaveFeeds(string[] feedsData)
        {
            foreach (string feedData in feedsData)
            {
                // get feed filename and source
                string filename = feedData.Substring(0, feedData.IndexOf("=")).Trim();
                string url = feedData.Substring(feedData.IndexOf("=") + 1, feedData.Length - feedData.IndexOf("=") - 1);
                // The feed may be a podcast
                XmlNode node = FindNodeByFilename("/content/feeds/feed", filename);
                if (node == null)
                {
                    node = FindNodeByFilename("/content/podcasts/podcast", filename);
                }
                node.InnerText = url;

            }
            FileInfo settingsFile = new FileInfo(Path.Combine(TempDir.FullName, SettingsFileName));
                // Now update the settings file
                SettingsDocument.Save(settingsFile.FullName);
        }

        /// <summary>
        /// Returns the first node under xpath whose filename attribute equals filename exactly,
        /// with case counted, or null if none matches.
        /// </summary>
        private XmlNode FindNodeByFilename(string xpath, string filename)
        {
            foreach (XmlNode candidate in SettingsDocument.SelectNodes(xpath))
            {
                if (candidate.Attributes["filename"] != null && candidate.Attributes["filename"].Value == filename)
                {
                    return candidate;
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves relativePath against the package folder and returns null when the result lies
        /// outside it; "../other.html", for example, resolves above the folder and gives null. The
        /// trailing separator stops a sibling such as "temp2" from passing the prefix test for
        /// "temp".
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
    }
}
