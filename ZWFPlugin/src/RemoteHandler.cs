/*
 * Derives player feeds from a playlist entry's .zwf widget. The last .zwf media file is unpacked
 * by WidgetFactory into a GUID-named subfolder of the temp folder. Each feed the handler reports
 * becomes an IFeed built from its URL and named <identifier>_<n>.rss, and the folder is removed
 * afterwards. Only the name is set on each feed, so its type and refresh interval stay as
 * ObjFactory.CreateFeed leaves them.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using LORSADEX;
using LORSADEX.Definitions;
using LORSADEX.Core;
using LORSADEX.Configuration;
using LORSADEX.Plugins;
using System.IO;
using SolriTro.Zwf.Feed;
using SolriTro.Zwf;


namespace ZWFPlugin
{
    public class RemoteHandler : GenericViewerHandler
    {
        public override void Init(XmlDocument data)
        {
            base.Init(data);
            this.Name = Constants.Identifier;
        }

        public override LORSADEX.Definitions.IFeed[] ExtractFeeds(LORSADEX.Definitions.IPlayListEntry entry)
        {
            List<LORSADEX.Definitions.IFeed> feeds = new List<LORSADEX.Definitions.IFeed>();
            FileInfo widgetFile = null;
            IMediaFile mediaFile = null;
            foreach (IMediaFile myMediaFile in entry.MediaFiles)
            {
                if (myMediaFile.Extension.ToLower().Equals(".zwf"))
                {
                    widgetFile = new FileInfo(myMediaFile.FileURL);
                    mediaFile = myMediaFile;
                }
            }
            // No .zwf file means no feeds, and the answer is null rather than an empty array.
            if (widgetFile == null)
                return null;

            DirectoryInfo baseDir = this.configuration.DirectorySettings.GetFolder(LORSADEX.Configuration.FOLDERS.Temp);
            DirectoryInfo tmpDir = new DirectoryInfo(System.IO.Path.Combine(baseDir.FullName, System.Guid.NewGuid().ToString())  );
            tmpDir.Create();                       
            try
            {
                using (IZwfHandler widgetHandler = WidgetFactory.CreateWidgetHandler(widgetFile,tmpDir))
                {
                   List<IZwfFeed> zwfFeeds = widgetHandler.GetFeeds(widgetHandler.CreateSxmlFile());
                   // Numbering starts at 1, so the first feed of media file M is M_1.rss.
                   int iter=0;
                   foreach (IZwfFeed zwfFeed in zwfFeeds)
                   {
                       string url = zwfFeed.Url;
                       LORSADEX.Definitions.IFeed feed = ObjFactory.CreateFeed(url);
                       feed.Name = mediaFile.Identifier + "_" + (++iter) + ".rss";
                       feeds.Add(feed);
                   }
                }
            }
            finally
            {
                try
                {
                    // A failed delete is ignored so it cannot mask the outcome of extraction.
                    tmpDir.Delete(true);
                }
                catch { }
            }
            // Also null when the widget lists no feeds.
            if (feeds.Count == 0)
                return null;

            return feeds.ToArray();
           
        }
    }   

}
