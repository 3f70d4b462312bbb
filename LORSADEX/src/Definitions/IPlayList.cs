/*
 * Represents a playlist as a list of LayerPlaylist entries; the property has no setter, but the
 * returned list itself can still be changed.
 */
using System.Collections.Generic;

namespace LORSADEX.Definitions
{
    public interface IPlayList
    {
        List<LayerPlaylist> PlayListEntries { get; }
    }
}
