/*
 * Turns a playlist entry whose first media file name starts with "http" into a one-element feed
 * array; Init gives the handler the shared plugin identifier as its name.
 */
using System;
using System.IO;
using System.Xml;
using LORSADEX.Plugins;
using LORSADEX.Definitions;
using LORSADEX.Core;

namespace RSSFlashPlugin
{
    public class RemoteHandler : GenericViewerHandler
    {		
        
        public override void Init(XmlDocument data )
        {
            base.Init (data);
            Name = Constants.Identifier;
        }

        public override IFeed[] ExtractFeeds( IPlayListEntry entry ) {
            IFeed[] feeds = new IFeed[1];
            IMediaFile mediafile = entry.MediaFiles[0];
            
            String strHTTP = mediafile.Name;
            // Lower-casing makes the check case-insensitive; other names yield null, not an empty
            // array.
            if (!strHTTP.ToLower().StartsWith("http"))
				return null;

            IFeed feed = ObjFactory.CreateFeed(mediafile.Name);
            // Feed name is the last path component of the file URL.
            feed.Name = new FileInfo(mediafile.FileURL).Name;
            feeds[0] = feed;
            return feeds;
        }
     } 
}
