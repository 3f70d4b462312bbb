/*
 * Storage categories for media, layouts, layers, playlists and players, each with an explicit
 * integer value; 3 is unassigned.
 */
using System.ServiceModel;
using LorvoDex;
using LorvoDex.Entities;
namespace LorvoDex.Services
{
	public enum MediaStorageCategories { Media = 0, ScreenLayoutThumbnails = 1, LayerThumbnails = 2, Playlist = 4, PlayerThumbnails = 5 }
}
