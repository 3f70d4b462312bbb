/*
 * Groups the player's directory, display, player, file-transfer and config settings. It can write
 * them out as XML, with folders optionally resolved, and can load a named section as type T.
 */
using System.Xml;

namespace LORSADEX.Configuration
{
    public interface IPlayerConfiguration {

        IDirectorySettings DirectorySettings { get; set; }

        IDisplaySettings DisplaySettings { get; set; }

        IPlayerSettings PlayerSettings { get; set; }

        IFileTransferSettings FileTransferSettings { get; set; }

        IConfigSettings ConfigSettings { get; set; }

        XmlDocument ToXml(bool resolveFolders);

        T LoadSection<T>(string name);
    }
}
