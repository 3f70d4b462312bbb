/*
 * Provides the single process-wide player configuration: on first access it locates or creates the
 * config file under the common application data folder, migrating it from other file names or
 * older installation folders, or else from a template beside the executable or an embedded
 * default. The file is then loaded through the base class, the directory and config sections are
 * bound, UpgradeConfig patches old settings and the result is saved. After loading, migrated
 * installs may have their media files moved into the current media folder, and missing plugin
 * mappings are filled in and saved. ToXml builds a cached flat key/value XML snapshot of selected
 * settings.
 */
using System;
using SolriTro.Configuration;
using System.IO;
using Player.src.Definitions;
using LORSADEX.Configuration;
using Player.src.Configuration;
using System.Reflection;
using System.Xml;
using System.Collections.Generic;

namespace Player.src.Configuration
{
    public class PlayerConfiguration : PlayerConfigurationBase
    {
        /// <summary>
        /// Lazily created instance; Instance creates it on first read, which runs the whole Load
        /// sequence in the constructor.
        /// </summary>
        private static PlayerConfiguration config = null;
        /// <summary>
        /// Cached snapshot returned by ToXml.
        /// </summary>
        private XmlDocument doc = null;

        private PlayerConfiguration()
        {
            Load();
        }

        public static PlayerConfiguration Instance
        {
            get
            {
                // Creation here performs file I/O and possible migration, so the first read of
                // Instance can be slow and can throw if the config folder cannot be created.
                if (config == null)
                {
                    config = new PlayerConfiguration();
                }
                return config;
            }
        }

        protected void Load()
        {
            Program.Log("Init Configuration");
            // The config folder is CommonApplicationData\Company\Application from
            // Constants.Company_Name and Constants.Application_Name; it is created if absent so
            // later copies have a destination.
            string appdata = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);

            var parentFolder = new DirectoryInfo(Path.Combine(Path.Combine(appdata, Constants.Company_Name), Constants.Application_Name));
            Program.Log("Load config from folder " + parentFolder.FullName);
            if (!parentFolder.Exists)
            {
                parentFolder.Create();
            }
            var conffile = new FileInfo(Path.Combine(parentFolder.FullName, Constants.Application_Conffile));
            FileInfo existingConfig;
            // Two other file names in the same folder are tried first: Application9_8_Conffile is
            // renamed into place, otherwise Application9_conffile is copied and the source is left
            // in place.
            if (!conffile.Exists)
            {
                existingConfig = new FileInfo(Path.Combine(parentFolder.FullName, Constants.Application9_8_Conffile));
                if (existingConfig.Exists)
                {
                    existingConfig.MoveTo(conffile.FullName);
                    // FileInfo caches Exists, so without Refresh conffile would still report
                    // missing and the migration branches below would run.
                    conffile.Refresh();
                }
                else
                {
                    existingConfig = new FileInfo(Path.Combine(parentFolder.FullName, Constants.Application9_conffile));
                    if (existingConfig.Exists)
                    {
                        existingConfig.CopyTo(conffile.FullName);
                        conffile.Refresh();
                    }
                }
            }

            // These flags record which older installation folder the settings came from; they
            // decide whether media is moved after loading.
            bool upgraded8 = false;
            bool upgraded7 = false;

            if (!conffile.Exists)
            {
                Program.Log("Config file " + conffile.FullName + " is missing. Check if we are uppgrading from version 8");
                try
                {
                    // The sibling folder named by Constants.Application8_Name is checked first;
                    // the Application7_Name folder is only tried when it is absent.
                    var appdataFolder8 = new DirectoryInfo(Path.Combine(Path.Combine(appdata, Constants.Company_Name), Constants.Application8_Name));
                    if (appdataFolder8.Exists)
                    {
                        Program.Log("Copy settings files from version 8.");
                        // CopySettings brings the .config and .cmd files into parentFolder, so
                        // Application8_Conffile is then looked up in parentFolder, not in the old
                        // folder.
                        CopySettings(appdataFolder8, parentFolder);
                        var configFile = new FileInfo(Path.Combine(parentFolder.FullName, Constants.Application8_Conffile));

                        if (configFile.Exists)
                        {
                            configFile.CopyTo(conffile.FullName);
                            // Rewrites namespace, section and type names in the copied text so the
                            // file refers to SolriTro types and ServerConnectionSection before the
                            // base loader reads it.
                            PrepConfigForVersion9(conffile);
                            upgraded8 = true;
                        }
                        else
                        {
                            Program.Log("Failed to use settings from version 8. Will revert to new installation instead");
                        }

                    }
                    else
                    {
                        var appdataFolder7 = new DirectoryInfo(Path.Combine(Path.Combine(appdata, Constants.Company_Name), Constants.Application7_Name));
                        if (appdataFolder7.Exists)
                        {

                            // The older folder is only used when its Application7_Conffile exists;
                            // copy failures are logged and tolerated, and the file then taken is
                            // Application8_Conffile in parentFolder.
                            var player7conf = new FileInfo(Path.Combine(appdataFolder7.FullName, Constants.Application7_Conffile));
                            if (player7conf.Exists)
                            {
                                try
                                {
                                    CopySettings(appdataFolder7, parentFolder);

                                }
                                catch
                                {
                                    Program.Log("Failed to copy all setting files from version 7. You may need to config some settings manually");
                                }

                                var configFile = new FileInfo(Path.Combine(parentFolder.FullName, Constants.Application8_Conffile));

                                if (configFile.Exists)
                                {
                                    configFile.CopyTo(conffile.FullName);
                                    PrepConfigForVersion9(conffile);
                                    upgraded7 = true;
                                }
                                else
                                {
                                    Program.Log("Failed to use settings from version 7. Will revert to new installation instead");
                                }


                                // Refreshed so the checks below see whether the copy produced the
                                // config file.
                                conffile.Refresh();

                            }


                        }
                    }
                }
                catch (Exception c)
                {
                    // Failures anywhere in the migration attempt are only logged; if conffile is
                    // still missing, the template branch below creates a fresh one.
                    Program.Log("Failed to determine if version 7 already exists on computer " + c.Message + c.StackTrace);
                }
            }
            if (!conffile.Exists)
            {
                Program.Log("config file " + conffile.FullName + " is missing. Create new from template");
                // The template is a file with the same Application_Conffile name in the folder of
                // the executing assembly's first module.
                var templateFile = new FileInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName), Constants.Application_Conffile));

                Program.Log("Try use file " + templateFile.FullName + " as template");
                if (templateFile.Exists)
                {
                    templateFile.CopyTo(conffile.FullName);

                }
                else
                {
                    Program.Log("Found no template file in program folder. Will use default settings instead");
                    // With no template file, the text of the embedded resource player_exe is
                    // written as the new config file.
                    var defaultConfig = Player.Properties.Resources.player_exe;
                    using (var sw = new StreamWriter(conffile.Create()))
                    {
                        sw.Write(defaultConfig);
                    }
                }
                conffile.Refresh();
                // The fresh file also goes through PrepConfigForVersion9, so a template holding
                // old type names is rewritten as well.
                PrepConfigForVersion9(conffile);
                SolriTro.Tools.Files.AllowAllUsersAccess(conffile);

            }
            Program.Log("Load config file");
            // Calls the override below, which binds sections, runs Upgrade.UpgradeConfig and
            // saves, so the file can be rewritten during this call.
            this.Load(conffile);


            // set user rights
            SolriTro.Tools.Files.AllowAllUsersAccess(conffile);

            if (upgraded7 || upgraded8)
            {
                // Resolving the media folder through GetFolder creates it if missing and caches it
                // for this DirectorySettings instance.
                var mediaFolder = this.DirectorySettings.GetFolder(FOLDERS.Media);
                var oldDefaultMediaFolder = new DirectoryInfo(Path.Combine(Path.Combine(Path.Combine(appdata, Constants.Company_Name), Constants.Application_Name), "Media"));
                // Media is only moved when the resolved folder equals
                // CommonApplicationData\Company\Application\Media, compared ignoring case, so a
                // custom media setting is left alone.
                if (mediaFolder.FullName.Equals(oldDefaultMediaFolder.FullName, StringComparison.CurrentCultureIgnoreCase))
                {
                    //we are using default folder. move to new
                    DirectoryInfo movefrom = null;
                    if (upgraded7)
                    {
                        var player7defaultMediaFolder = new DirectoryInfo(Path.Combine(Path.Combine(Path.Combine(appdata, Constants.Company_Name), Constants.Application7_Name), "Media"));
                        // When the old default folder is the same path as the current one,
                        // movefrom stays null and nothing is moved onto itself.
                        if (!mediaFolder.FullName.Equals(player7defaultMediaFolder.FullName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            movefrom = player7defaultMediaFolder;
                        }

                    }
                    else if (upgraded8)
                    {
                        var player8defaultMediaFolder = new DirectoryInfo(Path.Combine(Path.Combine(Path.Combine(appdata, Constants.Company_Name), Constants.Application8_Name), "Media"));
                        if (!mediaFolder.FullName.Equals(player8defaultMediaFolder.FullName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            movefrom = player8defaultMediaFolder;
                        }

                    }
                    if (movefrom != null && movefrom.Exists)
                    {
                        // Only top-level files are moved; afterwards every subdirectory of the old
                        // application folder, including the old media folder, is deleted
                        // recursively.
                        MoveMedia(movefrom, mediaFolder);
                        CleanupOldFolder(movefrom.Parent);
                    }
                }
            }

            // Runs after Load(conffile) has bound the sections, because it reads and writes
            // PluginsSettings and may call Save.
            CheckPluginSettings();
            Program.Log("Config loaded done");
        }

        /// <summary>
        /// A Plugins value of "*" is replaced with an explicit list, and each key in plugins that
        /// has no stored setting gets the plugin at the same index of defaultplugins. Save runs
        /// only if something changed; any exception is swallowed, leaving the settings as they were
        /// in memory at that point.
        /// </summary>
        void CheckPluginSettings()
        {
            try
            {
                string[] plugins = new string[] { "Plugin_CONTENTPACKAGE-*", "Plugin_FLASH-swf", "Plugin_POWERPOINT-*", "Plugin_IMAGE-*", "Plugin_PDF-pdf", "Plugin_WORD-*", "Plugin_EXCEL-*", "Plugin_RSS-*", "Plugin_URL-*", "Plugin_HTML_WIDGET-*", "Plugin_VIDEO-*", "Plugin_SOUND-*", "Plugin_VIDEO_STREAMING-*" };
                // Paired by index with plugins, so both arrays must keep the same length and
                // order; for example index 4 maps Plugin_PDF-pdf to ImagePlugin.
                string[] defaultplugins = new string[] { "ZWFPlugin", "FlashPlugin", "ImagePlugin", "ImagePlugin", "ImagePlugin", "ImagePlugin", "ImagePlugin", "RSSFlashPlugin", "WebbrowserPlugin", "WebbrowserPlugin", "VLCPlugin", "VLCPlugin", "VLCPlugin" };
                bool saveneeded = false;
                if (this.PluginsSettings.Plugins == "*")
                {
                    saveneeded = true;
                    this.PluginsSettings.Plugins = "FlashPlugin;ImagePlugin;RSSFlashPlugin;VLCPlugin;WebbrowserPlugin;ZWFPlugin;CEFPlugin";
                }
                for (int i = 0; i < plugins.Length; i++)
                {
                    // Existing entries are not overwritten; only keys whose setting reads null
                    // receive the default.
                    if (this.PluginsSettings.Settings[plugins[i]] == null)
                    {
                        saveneeded = true;
                        this.PluginsSettings.SetValue(plugins[i], defaultplugins[i]);
                    }
                }
                if (saveneeded)
                {
                    Save();
                }
            }
            catch { }
        }

        /// <summary>
        /// Copies every *.config and *.cmd file from the old folder into settingsDir and moves its
        /// DXnPXn_PanelCtrl subfolder there. Each step is attempted separately and failures, such
        /// as a file that already exists because CopyTo does not overwrite, are ignored.
        /// </summary>
        private void CopySettings(DirectoryInfo directory, DirectoryInfo settingsDir)
        {
            foreach (var file in directory.GetFiles("*.config"))
            {
                //copy files
                try
                {
                    file.CopyTo(Path.Combine(settingsDir.FullName, file.Name));
                }
                catch
                {
                }
            }
            foreach (var file in directory.GetFiles("*.cmd"))
            {
                //copy files
                try
                {
                    file.CopyTo(Path.Combine(settingsDir.FullName, file.Name));
                }
                catch
                {
                }
            }

            //check for plugings for panel control
            {
                try
                {

                    var panlctlDir = new DirectoryInfo(Path.Combine(directory.FullName, "DXnPXn_PanelCtrl"));
                    if (panlctlDir.Exists)
                    {
                        // MoveTo relocates the folder rather than copying it; it throws, ignored
                        // here, if the target already exists or is on another volume.
                        panlctlDir.MoveTo(Path.Combine(settingsDir.FullName, "DXnPXn_PanelCtrl"));
                    }

                }
                catch
                {

                }

            }
        }

        /// <summary>
        /// Deletes each subdirectory of the given folder with its contents, ignoring any that fail;
        /// files directly inside the folder and the folder itself are kept.
        /// </summary>
        private void CleanupOldFolder(DirectoryInfo directoryInfo)
        {
            foreach (var directory in directoryInfo.GetDirectories())
            {
                try
                {
                    directory.Delete(true);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Moves only the files directly in source to target, keeping their names; subfolders are
        /// not moved, and a file whose move fails, for example because the name already exists in
        /// target, stays behind.
        /// </summary>
        private void MoveMedia(DirectoryInfo source, DirectoryInfo target)
        {
            foreach (var file in source.GetFiles())
            {
                try
                {
                    file.MoveTo(Path.Combine(target.FullName, file.Name));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Reads the whole file, applies three plain text replacements for the namespace, the
        /// server section name and assembly-qualified type names, then writes the text back to the
        /// same file.
        /// </summary>
        void PrepConfigForVersion9(FileInfo configFile)
        {
            string configText = null;
            using (var sr = new StreamReader(configFile.OpenRead()))
            {
                configText = sr.ReadToEnd();
            }
            // These are substring swaps with no XML parsing, so every occurrence of the strings
            // anywhere in the file is changed.
            configText = configText.Replace("SS7Utils.Configuration.", "SolriTro.Configuration.");
            //replace servernamespace, old section is not autmatically added since this old version is no longer in use
            configText = configText.Replace("ServerSection", "ServerConnectionSection");
            //replace type SS7Utils
            configText = configText.Replace("SS7Utils,", "SolriTro,");


            using (var sw = new StreamWriter(configFile.OpenWrite()))
            {
                sw.Write(configText);
            }
            configFile.Refresh();
        }

        /// <summary>
        /// A missing key or text that int.Parse rejects, such as "abc" or a number too large for
        /// int, yields defaultValue.
        /// </summary>
        private int GetSetting(Dictionary<string, string> settings, string key, int defaultValue)
        {
            if (!settings.ContainsKey(key))
                return defaultValue;
            try
            {
                return int.Parse(settings[key]);
            }
            catch { }
            return defaultValue;
        }
        /// <summary>
        /// Once the key exists, only the exact text "1" counts as true; "true", "0" or anything
        /// else gives false.
        /// </summary>
        private bool GetSetting(Dictionary<string, string> list, string key, bool defaultValue)
        {
            if (!list.ContainsKey(key))
                return defaultValue;

            return list[key] == "1";
        }
        /// <summary>
        /// The stored text is returned as is; only a missing key gives defaultValue.
        /// </summary>
        private string GetSetting(Dictionary<string, string> list, string key, string defaultValue)
        {
            if (!list.ContainsKey(key))
                return defaultValue;

            return list[key];
        }
        /// <summary>
        /// Loads the file through the base class, then binds DirectorySection and ConfigSection to
        /// the typed section classes. UpgradeConfig runs on every load but only changes settings at
        /// ConfigVersion 7.1, and Save then writes the file back each time.
        /// </summary>
        public override void Load(FileInfo configFile)
        {
            base.Load(configFile);
            this.DirectorySettings = base.LoadSection<DirectorySettings>("DirectorySection");
            this.ConfigSettings = base.LoadSection<ConfigurationSettings>("ConfigSection");


            Upgrade.UpgradeConfig(this);
            this.Save();
        }


        public override XmlDocument ToXml(bool resolveFolders)
        {
            // Only the resolved form is supported, where folders are written as full paths from
            // GetFolder; passing false throws.
            if (!resolveFolders)
                throw new Exception("You can only use resolved folders");

            // Built once per instance; later calls return the same document even if settings have
            // changed since.
            if (doc == null)
            {
                doc = new XmlDocument();
                XmlDeclaration xmldecl;
                xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
                doc.AppendChild(xmldecl);
                XmlNode settingList = doc.CreateElement("Settings");
                doc.AppendChild(settingList);
                settingList.AppendChild(CreateEntry(doc, "Name", base.PlayerSettings.Name));
                settingList.AppendChild(CreateEntry(doc, "Identifier", base.PlayerSettings.Identifier));
                settingList.AppendChild(CreateEntry(doc, "UserData1", base.PlayerSettings.UserData1));
                settingList.AppendChild(CreateEntry(doc, "UserData2", base.PlayerSettings.UserData2));
                settingList.AppendChild(CreateEntry(doc, "UserData3", base.PlayerSettings.UserData3));
                settingList.AppendChild(CreateEntry(doc, "Version", base.PlayerSettings.Version));
                settingList.AppendChild(CreateEntry(doc, "IpAddress", base.PlayerSettings.IPAddress.ToString()));
                // GetFolder resolves and creates the temp folder, so building the snapshot can
                // create a directory on disk.
                settingList.AppendChild(CreateEntry(doc, "Directory_Temp", base.DirectorySettings.GetFolder(FOLDERS.Temp).FullName));
                settingList.AppendChild(CreateEntry(doc, "AuthenticationLevel", base.FeedManagerSettings.AuthenticationLevel));
                settingList.AppendChild(CreateEntry(doc, "Credentials", base.FeedManagerSettings.Credentials));
                settingList.AppendChild(CreateEntry(doc, "RequestTimeout", base.FeedManagerSettings.RequestTimeout.ToString()));
                settingList.AppendChild(CreateEntry(doc, "ForceNoCache", base.FeedManagerSettings.ForceNoCache.ToString()));
                settingList.AppendChild(CreateEntry(doc, "RssUserAgent", base.FeedManagerSettings.RssUserAgent));
                settingList.AppendChild(CreateEntry(doc, "OsVersion", base.PlayerSettings.OsVersion));
                // The trigger service address is assembled from localhost, the WCF port and the
                // base address, with a slash between port and base address.
                settingList.AppendChild(CreateEntry(doc, "TriggerServiceUrl", "http://localhost:" + base.TriggerSettings.WcfPort + "/" + base.TriggerSettings.WcfBaseAddress));
                settingList.AppendChild(CreateEntry(doc, "ShowCursor", base.PlayerSettings.ShowCursor.ToString()));
                settingList.AppendChild(CreateEntry(doc, "PreLoadUrl", base.PlayerSettings.PreLoadUrl.ToString()));
                settingList.AppendChild(CreateEntry(doc, "RefreshWidget", base.PlayerSettings.RefreshWidget.ToString()));
                settingList.AppendChild(CreateEntry(doc, "ShowScrollbars", base.PlayerSettings.ShowScrollbars.ToString()));
                settingList.AppendChild(CreateEntry(doc, "UseUrlValidationRequest", base.PlayerSettings.UseUrlValidationRequest.ToString()));
                settingList.AppendChild(CreateEntry(doc, "KeepTempData", base.PlayerSettings.KeepTempData.ToString()));


            }
            

            return doc;
        }

        /// <summary>
        /// Produces a Setting element with key and value attributes; it is created by doc but not
        /// attached, so the caller appends it.
        /// </summary>
        private XmlNode CreateEntry(XmlDocument doc, string key, string value)
        {
            XmlNode setting = doc.CreateElement("Setting");
            XmlAttribute keyAttribute = doc.CreateAttribute("key");
            keyAttribute.Value = key;
            setting.Attributes.Append(keyAttribute);
            keyAttribute = doc.CreateAttribute("value");
            keyAttribute.Value = value;
            setting.Attributes.Append(keyAttribute);
            return setting;
        }
    }
}
