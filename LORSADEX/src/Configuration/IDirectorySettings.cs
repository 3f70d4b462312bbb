/*
 * Maps each FOLDERS value to a directory on disk for the player to use.
 */
using System.IO;

namespace LORSADEX.Configuration
{
    public interface IDirectorySettings
    {
        DirectoryInfo GetFolder(FOLDERS folder);
    }
}
