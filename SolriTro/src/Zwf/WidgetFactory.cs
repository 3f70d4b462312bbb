/*
 * Turns a packaged widget file into a handler. It extracts the zip into a temp folder unless the
 * folder already seems populated, and it refuses archives containing .config, .dll or .exe entries
 * or paths that lead outside the folder. It then picks a handler from the file extension and from
 * the content node and version in settings.xml. Callers must handle a null return, which covers
 * every refusal case and a settings file without a content node.
 */
using System;
using System.IO;
using System.Xml;
using System.Linq;
using Ionic.Zip;
using log4net;

namespace SolriTro.Zwf
{
    public class WidgetFactory
    {
        protected static ILog log = LogManager.GetLogger(typeof(WidgetFactory));

        /// <summary>
        /// Create an IZwfHandler
        /// </summary>
        /// <param name="zwfFile">The Zwf file (Will extract if not already extracted)</param>
        /// <param name="tempDir">For extracted content</param>
        /// <returns>Implantantion of IZwfHandler</returns>
        public static IZwfHandler CreateWidgetHandler(FileInfo zwfFile, DirectoryInfo tempDir)
        {
            // Delegates with forceReplace false, so an existing extraction is reused.
            return CreateWidgetHandler(zwfFile, tempDir, false);
        }

        /// <summary>
        /// Create an IZwfHandler
        /// </summary>
        /// <param name="zwfFile">The Zwf file</param>
        /// <param name="tempDir">The temp dir to extract content</param>
        /// <param name="forceReplace">Tells if the content always has to be extracted to tempdir</param>
        /// <returns></returns>
        public static IZwfHandler CreateWidgetHandler(FileInfo zwfFile, DirectoryInfo tempDir, bool forceReplace)
        {
            // Refresh temp folder
            tempDir.Refresh();
            // Refresh above makes Exists reflect the disk now rather than a cached state.
            if (!tempDir.Exists)
            {
                log.Debug("ZWF temp dir does now exist when creating zwf handler, will create it now...");
                tempDir.Create();
            }

            // Extract content

            if (forceReplace || tempDir.GetFiles().Count() < 3)
            {
                // Extraction runs only when forced or when the folder holds fewer than 3 top-level
                // files (subfolders are not counted). Otherwise the existing files are reused.
                using (ZipFile zip = ZipFile.Read(zwfFile.FullName))
                {
                    // The extension test is case-insensitive, and a match stops the process before
                    // anything is extracted.
                    if (zip.EntryFileNames.Any(a =>
                        a.ToLower().EndsWith(".config") ||
                        a.ToLower().EndsWith(".dll") ||
                        a.ToLower().EndsWith(".exe")))
                    {
                        log.Warn("Will not extract template (" + zwfFile.FullName + ") since \".config\" files are forbidden!");
                        return null;
                    }
                    // Every entry is checked before extraction, so one entry that leads outside
                    // the folder rejects the whole archive.
                    if (zip.Entries.Any(e => !IsInsideFolder(tempDir, e.FileName)))
                    {
                        log.Warn("Will not extract template (" + zwfFile.FullName + ") since it contains entries outside the extraction folder!");
                        return null;
                    }
                    // Files already in the folder are overwritten.
                    zip.ExtractAll(tempDir.FullName, ExtractExistingFileAction.OverwriteSilently);
                    zip.Dispose();
                }
                log.Debug("Files extracted.");
            }
            else
            {
                log.Debug("Files already extracted.");
            }

            // Create IZwfHandler
            if (zwfFile.Extension.ToLower() == ".wgt")
            {
                // The extension test is case-insensitive. A .wgt package with config.xml at the
                // top of the folder gets Wgt3Handler, and one without it gets WgtHandler.
                var wgtConfig = new FileInfo(Path.Combine(tempDir.FullName, "config.xml"));
                if (wgtConfig.Exists)
                {
                    return new Wgt3Handler(tempDir);
                }

                return new WgtHandler(tempDir);
            }

            var settingsFile = new FileInfo(Path.Combine(tempDir.FullName, ZwfConstants.SettingsFileName));
            if (settingsFile.Exists)
            {
                log.Debug("Found settings.xml. Read settings");
                var zwfXmlDoc = new XmlDocument();
                zwfXmlDoc.Load(settingsFile.FullName);
                // The root element must be named content.
                XmlNode contentNode = zwfXmlDoc.SelectSingleNode("content");
                if (contentNode != null)
                {
                    // A missing version attribute is treated as 1.0.
                    string version = "1.0";
                    if (null != contentNode.Attributes["version"])
                    {
                        version = contentNode.Attributes["version"].Value;
                    }

                    log.Debug("Got version: " + version);

                    // Only a prefix of "2." selects Zwf2Handler. "2.1" does, but "20" or "1.5"
                    // fall through to Zwf1Handler.
                    if (version.StartsWith("2."))
                    {
                        return new Zwf2Handler(tempDir, zwfXmlDoc);
                    }
                    return new Zwf1Handler(tempDir, zwfXmlDoc);
                }

                log.Warn("Could not find the content node in the zwf");
                return null;
            }

            log.Warn("Could not find settings file in the zwf");
            // A package without settings.xml still gets a Zwf1Handler, with a null settings
            // document.
            return new Zwf1Handler(tempDir, null);
        }

        /// <summary>
        /// Resolves the entry against the folder and requires the result to begin with the folder
        /// path, ignoring case.
        /// </summary>
        private static bool IsInsideFolder(DirectoryInfo folder, string entryName)
        {
            string basePath = Path.GetFullPath(folder.FullName);
            // The trailing separator keeps a sibling such as "tmp2" from passing as inside "tmp".
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string targetPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            // Example: with base "C:\t\", the entry "..\x.txt" resolves to "C:\x.txt" and is
            // rejected.
            return targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
