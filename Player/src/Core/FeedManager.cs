/*
 * Keeps a set of registered feeds downloaded to local files, using a background thread.
 * RegisterFeed runs on the caller's thread, builds one FeedEntry per feed that has an identifier,
 * and enqueues it under a lock on newFeeds. MaintainProcess, started by Start, moves queued
 * entries into the feeds dictionary about once a second and then passes every entry to SynchFeed.
 * SynchFeed downloads into a temporary file, optionally rewrites podcast enclosure URLs and the
 * XML encoding declaration, then moves the result over the entry's local file. RegisterFeed
 * depends on the data folder that Start sets, so Start must run first.
 */
using System;
using System.IO;
using System.Web;
using System.Xml;
using System.Collections.Generic;
using System.Threading;
using log4net;
using LORSADEX.Core;
using LORSADEX.Definitions;
using LORSADEX.Configuration;
using SolriTro.Tools;
using SolriTro.Zwf;

namespace Player.src.Core
{
	public class FeedManager : IFeedManager
	{
		private Thread runThread;
		/// <summary>
		/// Entries keyed by feed identifier; in this code only the worker thread reads or changes
		/// this dictionary.
		/// </summary>
		private Dictionary<string, FeedEntry> feeds;
		/// <summary>
		/// Hand-off from RegisterFeed on the caller's thread to the worker; Enqueue and Dequeue are
		/// both done under a lock on this queue.
		/// </summary>
		private Queue<FeedEntry> newFeeds;
		/// <summary>
		/// Identifiers that SynchFeed marks as expired. They are removed only after the foreach
		/// over feeds.Values ends, because removing inside that loop would invalidate its
		/// enumerator.
		/// </summary>
		private Queue<string> delQueue;
		/// <summary>
		/// Cleared by Stop. The worker checks it between steps, so a sync in progress skips its
		/// remaining file moves once Stop is called.
		/// </summary>
		private bool run = true;
		private DirectoryInfo tempDir;
		private string dataDir;
		/// <summary>
		/// Static because the static ReplaceUri logs through it; it is assigned in the constructor,
		/// so it is null until a FeedManager has been created.
		/// </summary>
		private static ILog log;
		
		public FeedManager()
		{
			log = LogManager.GetLogger(typeof(FeedManager));
			feeds = new Dictionary<string, FeedEntry>();
			newFeeds = new Queue<FeedEntry>();
			delQueue = new Queue<string>();
		}
		
		public void Start()
		{
			log.Debug("Start FeedManager thread");
			tempDir =LORSADEX.Core.Managers.Configuration.DirectorySettings.GetFolder(FOLDERS.Temp);
			dataDir = LORSADEX.Core.Managers.Configuration.DirectorySettings.GetFolder(FOLDERS.ConfCache).FullName;
			runThread = new Thread(new ThreadStart(MaintainProcess));
			runThread.Start();
		}

		public void Stop()
		{
			// Gives the worker up to two seconds to see run == false and leave its loop, checking
			// every 10 ms, before the thread is aborted.
			DateTime timeout = DateTime.Now.AddSeconds(2);
			log.Debug("Stop FeedManager thread");
			run = false;
			while(runThread != null && runThread.IsAlive && DateTime.Now < timeout)
			{
				Thread.Sleep(10);
			}
			
			if (runThread != null && runThread.IsAlive) 
			{
				runThread.Abort();
			}
			log.Debug("FeedManager stopped!");
		}
		
		private void MaintainProcess()
		{
			while (run == true)
			{
				try
				{
					// Newly registered feeds are handled first, so each gets a sync attempt
					// straight after registration.
					while (newFeeds.Count > 0 && run == true)
					{
						FeedEntry feed;
						// RegisterFeed enqueues on the caller's thread
						lock (newFeeds)
						{
							feed = newFeeds.Dequeue();
						}
						// A new identifier is added. A known identifier keeps its sync state and
						// only takes the new validity window, so registering the same feed again
						// moves its window instead of adding a duplicate.
						if (feed != null && !feeds.ContainsKey(feed.Identifier)) {
							feeds.Add(feed.Identifier, feed);
						} else if (feed != null && feeds.ContainsKey(feed.Identifier)) {
                            feeds[feed.Identifier].ValidFrom = feed.ValidFrom;
                            feeds[feed.Identifier].ValidTo = feed.ValidTo;
						}
						log.Debug("Synch feed " + feed.Identifier);
						// Syncs the stored entry rather than the queued one, so an existing
						// entry's LastSynch and LastUpdated values are used.
						SynchFeed(feeds[feed.Identifier]);
					}
					lock (newFeeds)
					{
						// Shrinks the queue's spare capacity once it has been drained.
						newFeeds.TrimExcess();
					}
					
					if (run == true)
					{
						// Every entry is visited on each pass; SynchFeed decides from LastSynch,
						// RefreshTime and the file's write time whether a download is due.
						foreach(FeedEntry feed in feeds.Values)
						{
							SynchFeed(feed);
						}
						
						while (delQueue.Count > 0)
						{
							feeds.Remove(delQueue.Dequeue());
						}
						delQueue.TrimExcess();
					}
				}
				catch (Exception e)
				{
					// A failure anywhere in a pass is logged, and the loop continues with the next
					// pass.
					log.Warn("FeedManager failed to maintain feeds", e);
				}
				// Waits about one second in 100 ms steps, so a call to Stop is noticed within
				// roughly 100 ms.
				for(int i=0; i<10 && run == true; i++) 
				{
					Thread.Sleep(new TimeSpan(0, 0, 0, 0, 100));
				}
			}
		}
		
		private void SynchFeed(FeedEntry feed)
		{
			try 
			{
				// Once past ValidTo, the local copy is deleted and the identifier is queued; the
				// entry stays in the dictionary until MaintainProcess drains delQueue.
				if (DateTime.Now > feed.ValidTo)
				{
					log.Info("Removing feed " + feed.Feed.Name + " since its no longer valid. Valid from: " + feed.ValidFrom + " Valid to: " + feed.ValidTo);
					if (feed.LocalFile.Exists) 
					{
						feed.LocalFile.Delete();
					}
					delQueue.Enqueue(feed.Feed.Identifier);
					return;
				}

				// A sync is due when the feed has never been synced (LastSynch is MinValue), which
				// ignores the validity window. It is also due when RefreshTime has passed since
				// the last sync and now lies inside the window. Example: LastSynch 10:00 with a
				// RefreshTime of 5 minutes is due from 10:05.
				if (feed.LastSynch == DateTime.MinValue || (feed.LastSynch.Add(feed.RefreshTime) <= DateTime.Now && DateTime.Now >= feed.ValidFrom && DateTime.Now <= feed.ValidTo)) {
					feed.LocalFile.Refresh();
					// A second check uses the local file's write time, so a file written within
					// RefreshTime counts as up to date and nothing is downloaded. A missing file
					// reports an early default time and passes this check.
					if (feed.LocalFile.LastWriteTime.Add(feed.RefreshTime) <= DateTime.Now)
					{
						log.Debug("Synch feed " + feed.Feed.Name + " of type " + feed.FeedType);
						try
						{
							// A unique name in the temp folder keeps parallel or leftover
							// downloads apart.
							FileInfo tempFile = new FileInfo(Path.Combine(tempDir.FullName, Guid.NewGuid().ToString() + ".tmp"));
							Uri uri = ReplaceUri(feed.Feed.Uri);
						
							// LastUpdated is passed so the helper can return false for an
							// unchanged feed, as the log below says. A false result leaves the
							// local file as it is.
							bool success = Utils.LoadDataFromUri(uri, 
							                                     tempFile, 
							                                     tempDir, 
							                                     feed.LastUpdated, 
							                                     Managers.Configuration.FeedManagerSettings.AuthenticationLevel,
							                                     Managers.Configuration.FeedManagerSettings.Credentials,
							                                     Managers.Configuration.FeedManagerSettings.RequestTimeout, 
							                                     Managers.Configuration.FeedManagerSettings.ForceNoCache,
							                                     Managers.Configuration.FeedManagerSettings.RssUserAgent);
							tempFile.Refresh();
							
							if (!success)
							{
								log.Debug("Success is false for feed \"" + uri + "\", either download failed or feed was not changed since last update: "+feed.LastUpdated);
							}
							if (!tempFile.Exists)
							{
								log.Debug("Got no file from LoadDataFromUri, maybe download failed for feed \"" + uri + "\"?");
							}
							if (run == true)
							{
								// Podcast enclosures are rewritten in the temp file before it
								// replaces the local copy.
								if (success == true && feed.FeedType == SolriTro.Zwf.Feed.FeedTypes.Podcast) 
								{
									try {
										DownloadPodcastMedia(feed, tempFile);
									} catch (Exception e) 
									{
										log.Warn("Failed to extract podcasts from feed. Make sure the feed is correct formated");
										log.Debug("", e);
									}
								}
							}

							if (run == true) 
							{
								if (success == true && LORSADEX.Core.Managers.Configuration.PlayerSettings.ConvertRssFeedsToUTF8)
								{
									try
									{
										XmlDocument doc = new XmlDocument();
										// With a null resolver, the load does not fetch external
										// resources such as DTDs.
										doc.XmlResolver = null;
										doc.Load(tempFile.FullName);
										
										// An existing declaration is changed to UTF-8 and a
										// missing one is inserted, so that Save writes the
										// document as UTF-8.
										if (doc.FirstChild.NodeType == XmlNodeType.XmlDeclaration)
										{
											XmlDeclaration xmldecl = (XmlDeclaration)doc.FirstChild;
											xmldecl.Encoding = "UTF-8";
										}
										else 
										{
											XmlDeclaration declaration = doc.CreateXmlDeclaration("1.0","utf-8", string.Empty);
											doc.InsertBefore(declaration, doc.FirstChild);
										}
									
										// Saved under a second name ("2" plus the temp name) in
										// the same folder, and swapped over the temp file only if
										// that save produced a file.
										FileInfo f = new FileInfo(Path.Combine(tempFile.Directory.FullName, "2"+tempFile.Name));
										doc.Save(f.FullName);
										log.Debug("Converted feed to utf8 format and saved to \""+f.FullName+"\"");
									
										f.Refresh(); 
										if (f.Exists) {
											tempFile.Delete();
											f.MoveTo(tempFile.FullName);
											tempFile.Refresh();
											log.Debug("Copied utf8-temp-file from \""+f.FullName+"\" to \""+tempFile.FullName+"\"");
										}
									}
									catch (Exception e) 
									{
										log.Warn("Failed to convert feed to utf-8 encoding " + feed.Feed.Uri, e);
									}
								}
							}

							if (run == true)
							{
								if (success == true)
								{
									feed.LocalFile.Refresh();
									if (feed.LocalFile.Exists) {
										// The existing local file is deleted first, because
										// FileInfo.MoveTo fails when the target already exists.
										feed.LocalFile.Delete();
										tempFile.MoveTo(feed.LocalFile.FullName);
									} else {
										tempFile.MoveTo(feed.LocalFile.FullName);
									}
									log.Debug("Copied temp-file from \""+tempFile.FullName+"\" to \""+feed.LocalFile.FullName+"\"");
									
									feed.LocalFile.Refresh();
									Files.AllowAllUsersAccess(feed.LocalFile);
									// LastUpdated advances only when a download actually replaced
									// the local file.
									feed.LastUpdated = DateTime.Now;
								}	
							}
							
							// Set even after a failed or unchanged download, so the next attempt
							// waits a full RefreshTime.
							feed.LastSynch = DateTime.Now;
							try
							{
								// Touching the write time keeps the write-time check in step with
								// LastSynch. This fails when there is no local file, and that is
								// only logged.
								feed.LocalFile.LastWriteTime = DateTime.Now;
								feed.LocalFile.Refresh();
							}
							catch (Exception e) 
							{
								log.Debug("Failed to refresh rss temp file " + feed.LocalFile.Name, e);
							}

							// When the temp file is reported missing, DownloadPodcastMedia reads
							// the local file instead and registers its items, but does not save,
							// because it saves only when the temp file exists.
							if (run == true && feed.FeedType == SolriTro.Zwf.Feed.FeedTypes.Podcast && !tempFile.Exists)
							{
								DownloadPodcastMedia(feed, tempFile);
							}
						}
						catch (Exception e)
						{
							log.Warn("Failed to synch feed " + feed.Feed.Name + " " + e.Message);
							log.Warn("", e);
						}
					} else {
						//feed is up to date
						log.Debug("feed " + feed.Feed.Name + " is up to date");
						// An up-to-date file still counts as a sync, which restarts the
						// RefreshTime wait.
						feed.LastSynch = DateTime.Now;
					}
				}
			} 
			catch (Exception e)
			{
				log.Warn("Failed to synch feed " + feed.Feed.Name + ". Retry at next synch", e);
				// After an outer failure the attempt is recorded, so a retry waits a full
				// RefreshTime.
				feed.LastSynch = DateTime.Now;
			}
		}
		
		private void DownloadPodcastMedia(FeedEntry feed, FileInfo tempFile)
		{
			log.Debug("Will update podcast media now for feed: " + feed.Feed.Uri);
			
			// Uses the freshly downloaded temp file when there is one; otherwise it uses the
			// current local copy.
			FileInfo file = feed.LocalFile;
			if (tempFile.Exists) 
			{
				file = tempFile;
			}
			
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(file.FullName);
			
			// Each RSS item needs guid, title and an enclosure with url and length. If any of
			// these is missing, an exception ends the whole method and callers catch it. pubDate
			// is optional, and errors in parsing it are ignored.
			XmlNodeList nodes = doc.SelectNodes("//item");
			for (int i = 0; i < nodes.Count; i++) 
			{
				LorvoDex.Entities.MediaItemDTO m = new LorvoDex.Entities.MediaItemDTO();
				m.BaseDetail = new LorvoDex.Entities.BaseDetailDTO();
				XmlNode guid = nodes[i].SelectSingleNode("guid");
				m.BaseDetail.Identifier = guid.InnerText;
				m.MediaType = new LorvoDex.Entities.MediaTypeDTO();
				m.MediaType.MediaCode = "PODCAST";
				XmlNode title = nodes[i].SelectSingleNode("title");
				m.Name = title.InnerText;
				
				try
				{
					XmlNode pubDate = nodes[i].SelectSingleNode("pubDate");
					m.CreatedDate = DateTime.Parse(pubDate.InnerText);
					m.ModifiedDate = DateTime.Parse(pubDate.InnerText);
				} 
				catch 
				{
				}
				
				XmlNode enclosure = nodes[i].SelectSingleNode("enclosure");
				string url = enclosure.Attributes["url"].Value;
				// The extension is taken from the URL's last path segment; for example,
				// ".../ep1.mp3" gives ".mp3".
				m.Extension = new FileInfo(Path.GetFileName(url)).Extension;
				m.Size = long.Parse(enclosure.Attributes["length"].Value);
				
				// Media items get the same validity window as the feed that lists them.
				FileManager.Instance.Register(m, feed.ValidFrom, feed.ValidTo);
				
				// The local media path is the media folder plus guid plus extension. It is written
				// back into the enclosure url, so the saved feed points at local files.
				string localFile = Path.Combine(LORSADEX.Core.Managers.Configuration.DirectorySettings.GetFolder(FOLDERS.Media).FullName, m.BaseDetail.Identifier + m.Extension);
				//change url of podcast
				enclosure.Attributes["url"].Value = localFile;
			}				
			
			if (tempFile.Exists) 
			{
				doc.Save(file.FullName);
			}
			
			log.Debug("Podcast media updated and an updated podcast is save at " + tempFile.FullName);
		}
		
		/// <summary>
		/// Fills {…} placeholders with URL-encoded player settings; the user token is inserted
		/// without encoding. Example: "?id={Identifier}" with identifier "a b" becomes "?id=a+b".
		/// If any step throws, for example because the result is not a valid absolute URI, the
		/// original Uri is returned.
		/// </summary>
		public static Uri ReplaceUri(Uri uri)
		{
			try {
				string url = uri.OriginalString;
				// A URL without "{" is returned unchanged as the same Uri object.
				if (url.Contains("{"))
				{
					url = url.Replace("{IPAddress}", HttpUtility.UrlEncode(Managers.Configuration.PlayerSettings.IPAddress.ToString()));
					url = url.Replace("{Identifier}", HttpUtility.UrlEncode(Managers.Configuration.PlayerSettings.Identifier));
					url = url.Replace("{Name}", HttpUtility.UrlEncode(Managers.Configuration.PlayerSettings.Name));
					url = url.Replace("{MacAddress}", HttpUtility.UrlEncode(Managers.Configuration.PlayerSettings.MacAddress));
					url = url.Replace("{Version}", HttpUtility.UrlEncode(Managers.Configuration.PlayerSettings.Version));
					url = url.Replace("{OsVersion}", HttpUtility.UrlEncode(Managers.Configuration.PlayerSettings.OsVersion));
					url = url.Replace("{UserToken}", Coordinator.Instance.GetUserToken());
					
					// The three UserData placeholders are replaced only when the text "UserData"
					// appears in the URL.
					if (url.Contains("UserData")) {
						url = url.Replace("{UserData1}", HttpUtility.UrlEncode(Managers.Configuration.PlayerSettings.UserData1));
						url = url.Replace("{UserData2}", HttpUtility.UrlEncode(Managers.Configuration.PlayerSettings.UserData2));
						url = url.Replace("{UserData3}", HttpUtility.UrlEncode(Managers.Configuration.PlayerSettings.UserData3));
					}
				
					return new Uri(url);
				}
			} catch (Exception e) {
				log.Warn("Failed to parse url replacements.", e);
			}
			return uri;
		}
		
		/// <summary>
		/// Returns false only when extraction or setup throws; feeds already enqueued before the
		/// failure stay queued.
		/// </summary>
		public bool RegisterFeed(IPlayListEntry entry, LORSADEX.Plugins.IViewerPluginHandler handler)
		{
			try
			{
				IFeed[] feeds = handler.ExtractFeeds(entry);
				if (feeds != null) 
				{
					int count = 0;
					log.Debug("FeedCount="+feeds.Length);
					foreach (IFeed feed in feeds) 
					{
						log.Debug("Register feed for entry " + entry +" feed \"" + feed.Uri +"\"");
						// Feeds without an identifier are skipped and are not added to the entry.
						if (feed.Identifier != null) 
						{
							FeedEntry f = new FeedEntry();
							f.LastSynch = DateTime.MinValue;
							// The window runs from 5 minutes before the first segment's start to 1
							// minute after the last segment's stop; segments from 12:00 to 13:30
							// give 11:55 to 13:31. An entry with no segments throws here, so the
							// method returns false.
							f.ValidTo = entry.Segments[entry.Segments.Count-1].StopTime.AddMinutes(1);
							f.ValidFrom = entry.Segments[0].StartTime.AddMinutes(-5);
						
							log.Debug("Valid from set to " + f.ValidFrom);
							log.Debug("Valid to set to " + f.ValidTo);
						
							f.Identifier = feed.Identifier;
							if (feed.Name == null || feed.Name == "") 
							{
								// Unnamed feeds are named entry.Id plus "-0.xml", "-1.xml" and so
								// on; the counter advances only for unnamed feeds.
								feed.Name = entry.Id + "-" + count++ +".xml";
							}
							if (feed.RefreshInterval > TimeSpan.Zero) 
							{
								f.RefreshTime = feed.RefreshInterval;
							} 
							else 
							{
								// The configured value is read as whole seconds, so "300" gives 5
								// minutes; a value that is not an integer throws.
								f.RefreshTime = new TimeSpan(0, 0, int.Parse(LORSADEX.Core.Managers.Configuration.ConfigSettings[CONFIG_PARAMS.Feed_Refresh]));
							}
							log.Debug("Refresh interval set to " + f.RefreshTime);
							f.LocalFile = new FileInfo(Path.Combine(dataDir, feed.Name));
							f.Feed = feed;
							f.FeedType = feed.FeedType;
							// The feed and the entry share the same FileInfo, so the entry holder
							// sees the path that the worker writes to.
							feed.LocalFile = f.LocalFile;
						
							entry.AddFeed(feed);

							lock (newFeeds)
							{
								newFeeds.Enqueue(f);
							}
							log.Debug("Add new feed of type " + f.FeedType + " to feedManager with url \"" + f.Feed.Uri + "\" and local file name \"" + f.LocalFile.Name + "\"");
						}
					}
				}
			} 
			catch (Exception e)
			{
				log.Warn("Failed to register feed for entry:" + entry + " " + e.Message);
				log.Warn("", e);
				return false;
			}
			return true;
		}		
	}

	/// <summary>
	/// Per-feed sync state, filled by RegisterFeed and then updated by the worker thread.
	/// </summary>
	class FeedEntry
	{
		public string Identifier { get; set; }

		public IFeed Feed { get; set; }

		public SolriTro.Zwf.Feed.FeedTypes FeedType { get; set; }

		public FileInfo LocalFile { get; set; }

		public DateTime ValidFrom { get; set; }

		public DateTime ValidTo { get; set; }

		/// <summary>
		/// MinValue means the feed has never been synced, which makes SynchFeed attempt a sync at
		/// once.
		/// </summary>
		public DateTime LastSynch { get; set; }

		/// <summary>
		/// Time of the last successful replacement of the local file; it is passed to the download
		/// helper with each request.
		/// </summary>
		public DateTime LastUpdated { get; set; }

		public TimeSpan RefreshTime { get; set; }
	}
}
