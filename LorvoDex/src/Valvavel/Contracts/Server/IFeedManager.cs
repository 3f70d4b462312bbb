/*
 * Contract for registering and unregistering feeds by identifier and URL, each tied to a
 * destination file and refresh interval, and for signalling a change.
 */
using LorvoDex;
using System;
using System.IO;

namespace Valvavel.Contracts.Server {
	public interface IFeedManager {
		void TriggerFeedChanged(Uri url);

		void RegisterFeed(string identifier, Uri url, FileInfo destinationFile, TimeSpan refreshInterval, bool wait = true);


		void UnregisterFeed(string identifier, Uri url);
	}
}
