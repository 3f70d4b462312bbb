using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using log4net;
using LORSADEX.Configuration;
using LORSADEX.Core;
using LORSADEX.Definitions;
using LORSADEX.Modules;

namespace Player.src.Core
{
    /// <summary>
    /// Loads every public IModule of the dlls in the modules folder, gives each its settings section
    /// "&lt;Name&gt;Settings", the player's root folder and the activity hook, and starts and stops
    /// them. An entry plays only while every condition module accepts it.
    /// </summary>
    public class ModuleManager : IModuleManager
    {
        private ILog log = LogManager.GetLogger(typeof(ModuleManager));
        private List<IModule> modules = new List<IModule>();

        public bool LoadModules(IPlayerConfiguration conf, IPlayerActivityHook pHook)
        {
            bool loaded = true;
            foreach (FileInfo file in conf.DirectorySettings.GetFolder(FOLDERS.Modules).GetFiles("*.dll"))
            {
                try
                {
                    foreach (Type t in Assembly.LoadFile(file.FullName).GetTypes())
                    {
                        if (t.IsClass && t.IsPublic && typeof(IModule).IsAssignableFrom(t))
                        {
                            IModule module = (IModule)Activator.CreateInstance(t);
                            log.Info("Load module " + module.Name + " from " + file.Name);
                            module.WorkingDirectory(conf.DirectorySettings.GetFolder(FOLDERS.Root));
                            module.SetIntegrationObject(pHook);
                            module.Init(((PlayerConfigurationBase)conf).GetModuleSettings(module.Name));
                            modules.Add(module);
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Error("Could not load modules from " + file.Name, e);
                    loaded = false;
                }
            }
            return loaded;
        }

        public bool RunConditionModules(IPlayListEntry entry)
        {
            foreach (IModule module in modules)
            {
                if (module is IConditionModule && !((IConditionModule)module).CheckCondition(entry))
                {
                    return false;
                }
            }
            return true;
        }

        public void StartModules()
        {
            foreach (IModule module in modules)
            {
                log.Debug("Start module " + module.Name);
                module.Start();
            }
        }

        public void StopModules()
        {
            foreach (IModule module in modules)
            {
                try
                {
                    log.Debug("Stop module " + module.Name);
                    module.Stop();
                }
                catch (Exception e)
                {
                    log.Warn("Could not stop module " + module.Name, e);
                }
            }
        }

        public void SendDataToModules(object data, Type dataType)
        {
            foreach (IModule module in modules)
            {
                module.SetData(data, dataType);
            }
        }
    }
}
