/*
 * Checks that a player configuration saved to a file reads back with its server host and port,
 * trigger port and player identifier intact, even after a second save with nothing changed. Each
 * test instance creates its own folder under the temp path, and Dispose deletes that folder
 * recursively.
 */
using System;
using System.IO;
using LORSADEX.Configuration;
using Xunit;

namespace Tests.SolriTro
{
    public class ConfigurationTests : IDisposable
    {
        private readonly DirectoryInfo dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));

        public void Dispose()
        {
            dir.Delete(true);
        }

        private PlayerConfigurationBase Load(FileInfo file)
        {
            // Each read uses a new instance, so it reflects only what is on disk; the first call
            // here happens before the file exists.
            PlayerConfigurationBase conf = new PlayerConfigurationBase();
            conf.Load(file);
            return conf;
        }

        [Fact]
        public void SectionsKeepTheirValuesAcrossSavesAndLoads()
        {
            FileInfo file = new FileInfo(Path.Combine(dir.FullName, "player.config"));
            PlayerConfigurationBase conf = Load(file);
            // The identifier is captured before any save so the reload can confirm that the same
            // value comes back.
            string identifier = conf.PlayerSettings.Identifier;
            conf.ServerConnectionSection.Host = "server.example";
            conf.ServerConnectionSection.Port = 8081;
            conf.TriggerSettings.WcfPort = 9123;
            conf.Save();
            // A second save with nothing changed must keep every section
            conf.Save();

            // A fresh FileInfo and a fresh configuration object mean the assertions below see only
            // what was written.
            conf = Load(new FileInfo(file.FullName));
            Assert.Equal("server.example", conf.ServerConnectionSection.Host);
            Assert.Equal(8081, conf.ServerConnectionSection.Port);
            Assert.Equal(9123, conf.TriggerSettings.WcfPort);
            Assert.Equal(identifier, conf.PlayerSettings.Identifier);
            // The keys the server pushes are matched by exact name
            Assert.NotNull(conf.ServerConnectionSection.Settings["port"]);
            Assert.Null(conf.ServerConnectionSection.Settings["Port"]);
        }
    }
}
