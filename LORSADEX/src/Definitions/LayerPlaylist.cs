/*
 * Pairs a playlist layer with its bookings; the constructor starts with an empty, non-null list,
 * ready for entries to be added.
 */
using System.Collections.Generic;
using LorvoDex.Entities;

namespace LORSADEX.Definitions
{
    public class LayerPlaylist
    {
        public PlaylistLayerDTO Layer { get; set; }
        public List<IPlayListEntry> Bookings { get; set; }

        public LayerPlaylist(PlaylistLayerDTO layer)
        {
            Layer = layer;
            Bookings = new List<IPlayListEntry>();
        }
    }
}
