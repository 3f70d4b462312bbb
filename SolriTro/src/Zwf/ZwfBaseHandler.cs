/*
 * Base for handlers of a ZWF package that has been unpacked into a temp directory. The
 * one-argument constructor first chains to the two-argument one, which sets up the logger,
 * directory and settings file name. It then loads the settings file from that directory if the
 * file exists, while the two-argument constructor takes a ready document instead. The settings
 * document drives the startup file and the display name. GetPackageFile resolves package-relative
 * paths and refuses any path that lands outside the temp directory. Subclasses supply the edit
 * file, startup preparation, default duration, feeds, version and default settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using LorvoDex.Entities;
using SolriTro.Zwf.Feed;
using log4net;

namespace SolriTro.Zwf
{
    public abstract class ZwfBaseHandler : IZwfHandler
    {
        protected ILog log;

        protected DirectoryInfo TempDir { get; private set; }
        protected XmlDocument SettingsDocument { get; private set; }
        protected string SettingsFileName { get; private set; }

        #region Constructors
        protected ZwfBaseHandler(DirectoryInfo tempDir)
            : this(tempDir, null)
        {
            // This runs after the chained constructor, so log and SettingsFileName are already set
            // when these lines use them.
            FileInfo settingsFile = GetSettingsFile();
            if (settingsFile.Exists)
            {
                log.Debug("Found " + SettingsFileName + ". Read settings");
                XmlDocument settingsDocument = new XmlDocument();
                // A malformed settings file makes Load throw, so the handler is never constructed.
                settingsDocument.Load(settingsFile.FullName);
                SettingsDocument = settingsDocument;
            }
        }

        protected ZwfBaseHandler(DirectoryInfo tempDir, XmlDocument settingsDocument)
        {
            log = LogManager.GetLogger(GetType());
            TempDir = tempDir;
            SettingsDocument = settingsDocument;
            SettingsFileName = ZwfConstants.SettingsFileName;
        }
        #endregion

        protected FileInfo GetPackageFile(string relativePath)
        {
            // The trailing separator keeps a sibling directory from passing the prefix test. For
            // example, with base C:\x\temp\, the path ..\temp2\a resolves to C:\x\temp2\a, which
            // is rejected.
            string baseDir = Path.GetFullPath(TempDir.FullName);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseDir += Path.DirectorySeparatorChar;
            }
            // GetFullPath collapses .. segments before the check. If relativePath is absolute,
            // Combine returns it unchanged, and the case-insensitive prefix test accepts it only
            // if it lies inside the directory.
            string fullPath = Path.GetFullPath(Path.Combine(baseDir, relativePath));
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return new FileInfo(fullPath);
        }

        /// <summary>
        /// Returns null when there is no settings document, no startup element, or a path that
        /// leads outside the package.
        /// </summary>
        public virtual FileInfo GetStartupFile()
        {
            FileInfo startupFile = null;
            if (SettingsDocument != null)
            {
                XmlNode startupNode = SettingsDocument.SelectSingleNode("content/player/startup");
                if (startupNode != null)
                {
                    // InnerXml keeps escaped characters escaped, so text containing & is passed on
                    // as &amp;.
                    startupFile = GetPackageFile(startupNode.InnerXml);
                }
            }
            return startupFile;
        }

        public abstract FileInfo GetEditFile();

        public FileInfo GetSettingsFile()
        {
            return new FileInfo(Path.Combine(TempDir.FullName, SettingsFileName));
        }

        public abstract void PrepareForStartup(FileInfo sxmlFile);

        public void PrepareForEdit()
        {
        }

        /// <summary>
        /// Only ZWF 1 keeps its settings in an sxml file; the others read settings.xml and have none.
        /// </summary>
        /// <returns>null</returns>
        public virtual FileInfo CreateSxmlFile()
        {
            return null;
        }

        public abstract TimeSpan GetDefaultDuration(FileInfo sxmlFile);

        public virtual string GetDefaultTags()
        {
            return null;
        }

        public virtual bool IsUserEditableTime()
        {
            return false;
        }

        public abstract List<IZwfFeed> GetFeeds(FileInfo sxmlFile);

        public virtual bool IsPreviewEnabled()
        {
            // Legacy ZWF's are previewed
            return true;
        }

        public virtual bool IsPreloadEnabled()
        {
            return false;
        }

        public abstract string Version();

        public abstract void ApplyDefaultSettings(FileInfo sxmlFile, BaseSettings settings);

        /// <summary>
        /// The Display name -> the setting "DisplayName" in content/properties/settings
        /// </summary>
        /// <returns>The value of the setting, or null when there is none</returns>
        public String GetDisplayName()
        {
            if (SettingsDocument != null)
            {
                XmlNode node = SettingsDocument.SelectSingleNode("content/properties/settings/param[@name='DisplayName']");
                if (node != null && node.Attributes["value"] != null)
                {
                    return node.Attributes["value"].Value;
                }
            }
            return null;
        }

        public void Dispose()
        {
            // Nothing is kept open; the caller deletes the temp dir
        }
    }
}
