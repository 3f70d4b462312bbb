using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using LorvoDex.Entities;
using LORSADEX.Definitions;
using LORSADEX.Core;
using LORSADEX.Configuration;
using Player.src.Configuration;

namespace Player.src.Core
{
	/// <summary>
	/// Turns the server's playlist segments into the player's playlist: one LayerPlaylist per layer
	/// and one entry per media booking, with the segments the booking is in and its media files
	/// where FileManager stores them.
	/// </summary>
	public class PlayListBuilder
	{
		private static PlayListBuilder playListBuilder;
		private ILog log = LogManager.GetLogger(typeof(PlayListBuilder));

		private PlayListBuilder()
		{
		}

		public static PlayListBuilder Instance
		{
			get {
				if (playListBuilder == null)
				{
					playListBuilder = new PlayListBuilder();
				}
				return playListBuilder;
			}
		}

		public PlayList CreatePlayList(List<PlaylistSegmentDTO> segments)
		{
			PlayList playList = new PlayList();
			foreach (PlaylistSegmentDTO segment in segments)
			{
				foreach (PlaylistLayerDTO layer in segment.playlistLayers ?? new List<PlaylistLayerDTO>())
				{
					LayerPlaylist layerPlaylist = playList.PlayListEntries.Find(a => a.Layer.LayerId == layer.LayerId);
					if (layerPlaylist == null)
					{
						layerPlaylist = new LayerPlaylist(layer);
						playList.PlayListEntries.Add(layerPlaylist);
					}
					foreach (MediaBookingDTO booking in layer.MediaBookings ?? new List<MediaBookingDTO>())
					{
						IPlayListEntry entry = layerPlaylist.Bookings.Find(a => a.Id == booking.ID.ToString());
						if (entry == null)
						{
							entry = CreateEntry(booking, layerPlaylist.Bookings.Count);
							layerPlaylist.Bookings.Add(entry);
						}
						entry.AddSegment(new BookingSegment(segment.StartTime, segment.EndTime));
					}
				}
			}
			log.Debug("Created playlist with " + playList.PlayListEntries.Count + " layers");
			playList.Ready = true;
			return playList;
		}

		private IPlayListEntry CreateEntry(MediaBookingDTO booking, int order)
		{
			IPlayListEntry entry = ObjFactory.CreatePlayListEntry();
			entry.Id = booking.ID.ToString();
			entry.Order = order;
			entry.MediaName = booking.Name;
			entry.MediaType2 = booking.MediaType;
			entry.Duration = booking.Duration;
			DirectoryInfo mediaFolder = PlayerConfiguration.Instance.DirectorySettings.GetFolder(FOLDERS.Media);
			for (int i = 0; i < booking.MediaBookingElements.Count; i++)
			{
				MediaBookingElementDTO element = booking.MediaBookingElements[i];
				MediaItemDTO item = element.MediaItem;
				if (i == 0)
				{
					entry.MediaIdentifier = item.BaseDetail.Identifier;
					entry.MediaType = item.MediaType.MediaCode;
					entry.MediaExtension = item.Extension;
					entry.Mute = element.Mute;
					entry.FullScreen = element.FullScreen;
				}
				if (!entry.MediaTypes.Contains(item.MediaType.MediaCode))
				{
					entry.MediaTypes.Add(item.MediaType.MediaCode);
				}
				if (!entry.MediaExtensions.Exists(a => a.Extension == item.Extension))
				{
					entry.MediaExtensions.Add(ObjFactory.CreateMediaExtension(item.Extension));
				}

				MediaFile file = new MediaFile();
				file.Id = item.ID;
				file.Identifier = item.BaseDetail.Identifier;
				file.Name = item.Name;
				file.Extension = item.Extension;
				file.FileURL = Path.Combine(mediaFolder.FullName, item.BaseDetail.Identifier + item.Extension);
				file.Duration = element.Duration > TimeSpan.Zero ? element.Duration : booking.Duration;
				file.Length = item.Size;
				file.Order = i;
				file.MediaType = item.MediaType.MediaCode;
				file.LastWriteTime = item.ModifiedDate;
				file.IsOriginal = item.IsOriginal;
				file.Mute = element.Mute;
				file.CustomBookingData = element.Settings;
				file.FileTypes = FILE_TYPES.MEDIA;
				// Items without a media file (e.g. URLs) are ready as they are, as in FileManager
				file.Ready = item.Size == 0 || item.MediaType.MediaCode == "URL";
				entry.MediaFiles.Add(file);
			}
			return entry;
		}
	}
}
