/*
 * Declares a pluggable module's lifecycle: initialisation from a configuration section, injection
 * of data, working directory and an integration hook, then start, stop and run, plus its name,
 * version and thread.
 */
using System;
using System.IO;
using System.Threading;
using LORSADEX.Definitions;
using SolriTro.Configuration;

namespace LORSADEX.Modules
{
    public interface IModule
    {
        void Stop();
        void Start();
        void Init(ConfigBaseSection settings);
        void SetData(object data, Type dataType);
        void WorkingDirectory(DirectoryInfo dir);
        void SetIntegrationObject(IPlayerActivityHook hook);
        void Run();
        string Name { get; }
        string Version { get; }
        Thread Thread { get; }
    }
}
