/*
 * Finds a widget (.wgt) media file in a playlist entry, unpacks it into a fresh temporary folder
 * through the widget factory, and turns each feed the widget declares into an IFeed named after
 * the media file plus a running number. The temporary folder is removed afterwards whether or not
 * extraction succeeded. ExtractFeeds returns null when the entry has no widget or the widget
 * yields no feeds. Init takes the shared identifier as the name after the base setup, and
 * Configuration defers entirely to the base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORSADEX.Plugins;
using System.Xml;
using LORSADEX.Definitions;
using LORSADEX.Configuration;
using LORSADEX.Core;
using System.IO;
using SolriTro.Zwf.Feed;

namespace CEFPlugin
{
    public class RemoteHandler : GenericViewerHandler
    {
        public override void Init(XmlDocument data)
        {
            base.Init(data);
            Name = Constants.Identifier;
        }

        public override IFeed[] ExtractFeeds(IPlayListEntry entry)
        {
            List<IFeed> feeds = new List<IFeed>();
            FileInfo widgetFile = null;
            IMediaFile mediaFile = null;
            // The loop does not break, so with several .wgt files the last one is used; the
            // lowercase compare also matches ".WGT".
            foreach (IMediaFile file in entry.MediaFiles)
            {
                if (file.Extension.ToLower().Equals(".wgt"))
                {
                    widgetFile = new FileInfo(file.FileURL);
                    mediaFile = file;
                }
            }
            if (widgetFile != null)
            {
                DirectoryInfo baseDir = configuration.DirectorySettings.GetFolder(FOLDERS.Temp);
                // A new GUID-named folder under the configured temp folder keeps each extraction
                // apart from any other.
                DirectoryInfo tempDir = new DirectoryInfo(System.IO.Path.Combine(baseDir.FullName, Guid.NewGuid().ToString()));
                tempDir.Create();
                try
                {
                    using (SolriTro.Zwf.IZwfHandler wHandler = SolriTro.Zwf.WidgetFactory.CreateWidgetHandler(widgetFile, tempDir))
                    {
                        // The file that CreateSxmlFile produces is what GetFeeds reads the feed
                        // list from.
                        List<IZwfFeed> widgetFeeds = wHandler.GetFeeds(wHandler.CreateSxmlFile());
                        int i = 0;
                        foreach (IZwfFeed feed in widgetFeeds)
                        {
                            string path = feed.Url;
                            IFeed f = ObjFactory.CreateFeed(path);
                            // The pre-increment numbers feeds from 1, so for a media file with
                            // identifier "abc" two feeds become "abc_1.rss" and "abc_2.rss", and
                            // each name doubles as the identifier.
                            f.Name = mediaFile.Identifier + "_" + (++i) + ".rss";
                            f.FeedType = feed.FeedType;
                            f.Identifier = f.Name;
                            f.RefreshInterval = feed.RefreshInterval;
                            feeds.Add(f);
                        }
                    }
                }
                finally
                {
                    // A failed delete is swallowed so it cannot replace the result or the
                    // exception from the extraction above.
                    try
                    {
                        tempDir.Delete(true);
                    }
                    catch
                    {
                    }
                }
                // An empty list gives null rather than an empty array, the same answer as when
                // there is no widget.
                if (feeds.Count == 0) return null;
                return feeds.ToArray();
            }
            return null;
        }

        public override void Configuration(IPlayerConfiguration conf)
        {
            base.Configuration(conf);
        }
    }
}
