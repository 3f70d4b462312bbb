/*
 * Loads the player's configuration file and exposes its sections as typed properties. Load reads
 * the version section first. At version 99 or above it loads every section. At 97 it marks the
 * file as 99, saves and reloads. Any other version below 99 also has old type names rewritten in
 * the raw file text before the reload. ToBaseSettings flattens the settings of all sections into a
 * categorized BaseSettings.
 */
using System;
using System.Xml;
using SolriTro.Configuration;
using LorvoDex.Entities;
using System.Configuration;
using LORSADEX.Core.Settings;

namespace LORSADEX.Configuration
{
	public class PlayerConfigurationBase : ConfigurationBase, IPlayerConfiguration
	{
				/// <summary>
				/// Comma-terminated names of settings that are added only when ToBaseSettings is
				/// called with all set to true.
				/// </summary>
				private const string ExtraSettings = "WcfBaseAddress,WcfPort,";

				public PlayerConfigurationBase() { }
				public PluginsSettings PluginsSettings { get; set; }

				public FeedManagerSettings FeedManagerSettings { get; set; }


				public TriggerSettings TriggerSettings { get; set; }

				/// <summary>
				/// The section name is the module name plus "Settings", so "Video" loads the
				/// section "VideoSettings".
				/// </summary>
				public ModuleSettings GetModuleSettings(string ModuleName)
				{
					return base.LoadSection<ModuleSettings>(ModuleName + "Settings");
				}

				public IDirectorySettings DirectorySettings { get; set; }

				    public VersionSettings Version { get; set; }
				    private IDisplaySettings _displaySettings;
				    /// <summary>
				    /// A default instance is created on read whenever the field is null, so this
				    /// getter never returns null.
				    /// </summary>
				    public IDisplaySettings DisplaySettings
				    {
				        get
				        {
				            if (_displaySettings == null)
				            {
				                _displaySettings = new DisplaySettings();
				            }
				            return _displaySettings;
				        }
				        set { _displaySettings = value; }
				    }
				    private IPlayerSettings _playerSettings;
				    public IPlayerSettings PlayerSettings
				    {
				        get
				        {
				            if(_playerSettings==null)
				            {
				                _playerSettings = new PlayerSettings();
				            }
				            return _playerSettings;
				        }
				        set
				        {
				            _playerSettings = value;
				        }
				    }
				  
				public IConfigSettings ConfigSettings { get; set; }
				  
				public IFileTransferSettings FileTransferSettings { get; set; }
				  
				/// <summary>
				/// The version has to be loaded first because its value chooses the branch; a file
				/// without CurrentVersion reads 90 and takes the last branch.
				/// </summary>
				public override void Load(System.IO.FileInfo configFile)
			{
			    base.Load(configFile);
			    Version = base.LoadSection<VersionSettings>("VersionSettings");
			    if (Version.CurrentVersion >= 99)
			    {
			        DisplaySettings = base.LoadSection<DisplaySettings>("DisplaySection");
			        PlayerSettings = base.LoadSection<PlayerSettings>("PlayerSection");
					PluginsSettings = base.LoadSection<PluginsSettings>("PluginSettings");
					FeedManagerSettings = base.LoadSection<FeedManagerSettings>("FeedManagerSettings");
					FileTransferSettings = base.LoadSection<FileTransferSettings>("FileTransferSettings");
					TriggerSettings = base.LoadSection<TriggerSettings>("TriggerSettings");
			        string ident = PlayerSettings.Identifier;
			    }
			    else if (Version.CurrentVersion == 97)
			    {
			        // The recursive Load relies on the saved version now reading 99, so that it
			        // takes the first branch instead of repeating the migration.
			        Version.CurrentVersion = 99;
			        // Sections are loaded only in the first branch, so this uses whatever
			        // PlayerSettings was assigned or a default instance created by the getter.
			        PlayerSettings.WindowSortInterval = TimeSpan.Zero;
			        Save();
			        configFile.Refresh();
			        Load(configFile);
			    }
			    else
			    {
			        Version.CurrentVersion = 99;
			        PlayerSettings.WindowSortInterval = TimeSpan.Zero;
			        Save();
			        // Upgrade runs after Save and before the reload, so the reload sees the
			        // rewritten type names; Refresh updates the FileInfo before the file is read
			        // again.
			        Upgrade(configFile);
			        configFile.Refresh();
			        Load(configFile); 
			    }
				}

				/// <summary>
				/// Reads the whole file as text, replaces each old assembly-qualified section type
				/// name with its LORSADEX one, and writes the text back through a new stream.
				/// </summary>
				private void Upgrade(System.IO.FileInfo configFile)
				{
					string configData = null;
					using (System.IO.StreamReader sr = new System.IO.StreamReader(configFile.OpenRead()))
					{
						configData = sr.ReadToEnd();
					}

					configData = configData.Replace("Player.src.Configuration.DisplaySettings, Player", "LORSADEX.Configuration.DisplaySettings, LORSADEX");
					configData = configData.Replace("Player.src.Configuration.PlayerSettings, Player", "LORSADEX.Configuration.PlayerSettings, LORSADEX");
					configData = configData.Replace("Player.src.Configuration.PluginsSettings, Player", "LORSADEX.Configuration.PluginsSettings, LORSADEX");
					configData = configData.Replace("Player.src.Configuration.FeedManagerSettings, Player", "LORSADEX.Configuration.FeedManagerSettings, LORSADEX");
					configData = configData.Replace("Player.src.Configuration.FileTransferSettings, Player", "LORSADEX.Configuration.FileTransferSettings, LORSADEX");
					configData = configData.Replace("Player.src.Configuration.TriggerSettings, Player", "LORSADEX.Configuration.TriggerSettings, LORSADEX");
					configData = configData.Replace("Player.src.Configuration.ModuleSettings, Player", "LORSADEX.Configuration.ModuleSettings, LORSADEX");

					using (System.IO.StreamWriter sw = new System.IO.StreamWriter(configFile.OpenWrite()))
					{
						sw.Write(configData);
					}
					configFile.Refresh();
				}

				/// <summary>
				/// Each setting named in SettingsFilter takes the filter's category, except
				/// settings in the PluginSettings section, which go under "Plugins". With all set,
				/// names found in ExtraSettings are added under "Player", and settings matching
				/// neither are left out.
				/// </summary>
				public BaseSettings ToBaseSettings(bool all = false)
				{
					var settings = new BaseSettings();

					foreach (ConfigBaseSection section in Sections)
					{
						foreach (SolriTro.Configuration.SettingElement element in section.Settings)
						{
							if (SettingsFilter.Contains(element.Name))
							{
								if (section.SectionInformation.Name != "PluginSettings")
									settings.SetValue(element.Name, element.Value.ToString(), SettingsFilter.GetCategory(element.Name));
                                else
									settings.SetValue(element.Name, element.Value.ToString(), "Plugins");
							}
							else if (all && ExtraSettings.Contains(element.Name + ","))
							{
								settings.SetValue(element.Name, element.Value.ToString(), "Player");
							}							
						}
					}

					return settings;
				}

				public PluginSettings GetPluginSettings(string plugin)
				{
					return base.LoadSection<PluginSettings>(plugin);
                    }

				/// <summary>
				/// Virtual so a subclass can supply the XML; this version returns null.
				/// </summary>
				public virtual XmlDocument ToXml(bool resolveFolders)
				{
					return null;
				}

				/// <summary>
				/// Explicit interface member that forwards to the inherited LoadSection, so callers
				/// holding an IPlayerConfiguration can load sections by name.
				/// </summary>
				T IPlayerConfiguration.LoadSection<T>(string sectionName)
				{
					return LoadSection<T>(sectionName);
				}			
	}
}
