/*
 * Role contract for converting media bookings and HTML pages for players, tracking and clearing
 * conversions, and exposing a feed manager.
 */
using LorvoDex;
using LorvoDex.Entities;
using System.Collections.Generic;
using System.IO;

namespace Valvavel.Contracts.Server {
	public interface IConversionRole : IRole {
		void LogCurrentConversions();
		/// <summary>
		/// Returns a list, so one booking can yield several published media.
		/// </summary>
		List<LorvoDex.Server.PublishedMedia> ConvertMedia(LorvoDex.Entities.MediaBookingDTO mediaBooking, Valvavel.Contracts.Server.Definitions.ContentProperties properties, string playerIdentifier);
		void ClearAllConversions(string playerIdentifier);
		void ConvertHtml(string url, FileInfo resultingFile, int width, int height);

		void WorkListChanged();


		IFeedManager FeedManager { get; }
	}
}
