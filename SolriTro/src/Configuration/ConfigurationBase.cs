/*
 * Keeps the loaded Configuration in a static field shared by all instances and exposes the
 * binding, server connection and log sections read from it. Load opens or creates the file, then
 * LoadSection fetches each section by name, adding an empty one when the file lacks it, and
 * records it in a per-instance dictionary. Save runs SaveAll on every recorded section so property
 * defaults become stored settings, then writes the file and gives the built-in Users group the
 * right to modify it. Load must run before Save, Refresh or LoadSection do any work.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using log4net;
using SolriTro.Configuration;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace SolriTro.Configuration
{
    public class ConfigurationBase
    {

        /// <summary>
        /// Static, so loading through one instance changes the configuration every instance saves
        /// and reads.
        /// </summary>
        static System.Configuration.Configuration conf = null;
        protected static ILog log = LogManager.GetLogger(typeof(ConfigurationBase));
        /// <summary>
        /// Per instance and filled only by LoadSection, so the sections made in the constructor are
        /// not in it and get no SaveAll.
        /// </summary>
        Dictionary<string, ConfigBaseSection> sections = null;
        protected ConfigurationBase()
        {
            sections = new Dictionary<string, ConfigBaseSection>();
            // These sections belong to no Configuration; Load replaces them with the ones read
            // from the file.
            UseBindingSection = new UseBindingSection();
            ServerConnectionSection = new ServerConnectionSection();
            LogSection = new LogSection();
        }

        public static System.Configuration.Configuration Configuration { get { return conf; } }


        public UseBindingSection UseBindingSection { get; set; }
        public ServerConnectionSection ServerConnectionSection { get; set; }
        public LogSection LogSection { get; set; }


        /// <summary>
        /// Save all config sections to config file
        /// </summary>
        public virtual void Save()
        {
            Save(true);
        }

        /// <summary>
        /// Save all config sections to config file
        /// </summary>
        public virtual void Save(bool forceSaveAll)
        {
            // With no loaded configuration nothing is saved and no error is raised.
            if (conf != null)
            {
                // With forceSaveAll false, defaults never read through a property are not added to
                // the file.
                if (forceSaveAll)
                {
                    // store to config.
                    foreach (ConfigBaseSection section in sections.Values)
                    {
                        section.SaveAll();
                    }
                }
                // The access rule is applied both before and after the write, so it is on the file
                // as saved.
                CheckFile(conf.FilePath);
                // Full mode: a Modified save drops the sections that did not change since the last save
                conf.Save(ConfigurationSaveMode.Full);
                CheckFile(conf.FilePath);
            }
        }

        /// <summary>
        /// Make sure the file is writable. 
        /// </summary>
        /// <param name="path"></param>
        private void CheckFile(string path)
        {
            // Any failure, such as a missing file or no right to change permissions, is ignored
            // and the file keeps its existing permissions.
            try
            {
                FileSecurity fileSecurity = File.GetAccessControl(path);
                
                // BU is the SDDL alias of the built-in Users group, so the rule covers every local
                // user account in that group.
                SecurityIdentifier usersID = new SecurityIdentifier("BU");

                // Modify lets every player user save the file, but not change its permissions or owner.
                FileSystemAccessRule rule = new FileSystemAccessRule(usersID, FileSystemRights.Modify, AccessControlType.Allow);

                // SetAccessRule replaces an existing allow rule for the same group instead of
                // adding a second one.
                fileSecurity.SetAccessRule(rule);

                File.SetAccessControl(path, fileSecurity);
            }
            catch (Exception e)
            {
                
            }
        }

        /// <summary>
        /// Save all config sections to config file
        /// </summary>
        /// <param name="configFile"></param>
        public virtual void Save(FileInfo configFile)
        {
            if (conf != null)
            {
                // The file is deleted first so SaveAs writes a fresh one; unlike Save, SaveAll is
                // not run, so only settings already in the sections are written.
                if (configFile.Exists)
                {
                    configFile.Delete();
                }
                conf.SaveAs(configFile.FullName);
                CheckFile(configFile.FullName);
            }
        }


        /// <summary>
        /// Load the config file
        /// </summary>
        /// <param name="configuration"></param>
        public virtual void Load(System.Configuration.Configuration configuration)
        {
            // Replaces the shared configuration for every instance before reading the sections
            // from it.
            conf = configuration;
            Load();
        }


        /// <summary>
        /// Refresh all sections of the config file
        /// </summary>
        public virtual void Refresh()
        {
            string name = "";
            // Names come from conf, but RefreshSection acts on ConfigurationManager's cache, so
            // later ConfigurationManager reads of those names go back to disk; conf and the loaded
            // section objects stay unchanged.
            foreach(object o in conf.Sections.Keys) {
                name = o.ToString();
                ConfigurationManager.RefreshSection(name);
            }
        }


        /// <summary>
        /// Load the config file
        /// </summary>
        /// <param name="configFile"></param>
        public virtual void Load(FileInfo configFile)
        {
            // A missing file is created as a copy of the running program's own configuration and
            // given the access rule.
            if (!configFile.Exists)
            {
                // Create new
                conf = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                conf.SaveAs(configFile.FullName, ConfigurationSaveMode.Full);
                // FileInfo caches its state; without Refresh, Exists would stay false and the
                // mapped configuration below would not be opened.
                configFile.Refresh();
                CheckFile(configFile.FullName);
            }


            // Re-create file map 
            if (configFile.Exists)
            {
                // The file map ties conf to this exact file, so Save later writes back to it.
                conf = ConfigurationManager.OpenMappedExeConfiguration(
                    new ExeConfigurationFileMap
                    {
                        ExeConfigFilename = configFile.FullName
                    },
                    ConfigurationUserLevel.None
                );

                Load();
            }
        }

        private void Load()
        {
            // A throwaway instance supplies each section name; a section LoadSection cannot load
            // ends up null.
            UseBindingSection = LoadSection<UseBindingSection>(new UseBindingSection().SectionName);

            // Load the server section
            ServerConnectionSection = LoadSection<ServerConnectionSection>(new ServerConnectionSection().SectionName);


            LogSection = LoadSection<LogSection>(new LogSection().SectionName);
        }



        public void RemoveRootSection(string name)
        {
            // Removes a section group of that name from the root group; nothing is written until a
            // save.
            conf.RootSectionGroup.SectionGroups.Remove(name);
        }

        public T LoadSection<T>(string name) 
        {
            try 
            {    
                if (conf.GetSection(name) == null)
                {
                    try
                    {
                        // T needs a public parameterless constructor; otherwise GetConstructor
                        // returns null, Invoke fails and the error is swallowed here, leaving the
                        // section missing.
                        conf.Sections.Add(name, (ConfigurationSection)typeof(T).GetConstructor(Type.EmptyTypes).Invoke(null));
                    }
                    catch (Exception e)
                    {
                    }
                }

                try
                {
                    // A section type not derived from ConfigBaseSection fails this cast silently
                    // and is not recorded for SaveAll, but is still returned below.
                    ConfigBaseSection section = (ConfigBaseSection)conf.GetSection(name);
                    if (!sections.ContainsKey(name))
                    {
                        sections.Add(name, section);
                    }
                }
                catch { }

                // Fetches the section again so a newly added instance is returned; on failure the
                // warning is logged and default(T), null for a class, is returned.
                return (T)(object)conf.GetSection(name);
            }
            catch (Exception e)
            {
                log.Warn("Failed to load config section with error: " + e);
            }

            return default(T);
        }

        public List<ConfigBaseSection> Sections
        {
            get
            {
                return sections.Values.ToList<ConfigBaseSection>();
            }
        }

        public ConfigBaseSection LoadSection(string name, Type T)
        {
            // Same steps as LoadSection<T>, but with no catch: a missing constructor or a failed
            // cast reaches the caller.
            if (conf.GetSection(name) == null)
            {
                conf.Sections.Add(name, (ConfigurationSection)T.GetConstructor(Type.EmptyTypes).Invoke(null));
            }
            ConfigBaseSection section = (ConfigBaseSection)conf.GetSection(name);
            if (!sections.ContainsKey(name))
            {
                sections.Add(name, section);
            }
            return section;
        }


        /// <summary>
        /// Resolves a uri by replacing the host, port and protocol parts with the ones specified 
        /// in this section object
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public Uri ResolveUri(Uri uri)
        {
            UriBuilder builder = new UriBuilder(uri);
            builder.Host = ServerConnectionSection.Host;
            builder.Port = ServerConnectionSection.Port;
            builder.Scheme = ServerConnectionSection.Protocol;
            return builder.Uri;
        }
    }
}
