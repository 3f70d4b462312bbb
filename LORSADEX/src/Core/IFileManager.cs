/*
 * Tracks the media files the player needs. Whole playlists, or single items with a start and stop
 * time, are registered. Ready tells whether an item's or booking's files are available, and
 * IsDownloading reports whether transfers are in progress.
 */
using System;
using System.Collections.Generic;
using LorvoDex.Entities;
using SolriTro.Connection;
using LORSADEX.Configuration;

namespace LORSADEX.Core
{
    public interface IFileManager
    {
        void Register(List<PlaylistSegmentDTO> playlist);

        void Register(MediaItemDTO item, DateTime start, DateTime stop);
        
        void Start();
        
        void Stop();

        void Init(IPlayerConfiguration conf, Connection connection);

        bool IsDownloading();
        
        bool Ready(MediaItemDTO item);

        bool Ready(MediaBookingDTO mediaBooking);
    }

}
