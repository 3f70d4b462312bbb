/*
 * Turns a playlist entry's .wgt widget into player feeds. ExtractFeeds unpacks the widget with
 * WidgetFactory into a fresh temporary folder, wraps each feed the handler reports as an IFeed
 * named after the media file, and then deletes the folder. Init tags the handler with the plugin
 * identifier, and Configuration asks configSettings for two browser values with their defaults
 * once the base setup is done.
 */
namespace WebbrowserPlugin
{
  using System;
  using System.IO;
  using System.Xml;

  using LORSADEX.Core;
  using LORSADEX.Plugins;
  using LORSADEX.Configuration;
  using LORSADEX.Definitions;

  using SolriTro.Zwf;
  using System.Collections.Generic;


  public class RemoteHandler : GenericViewerHandler
  {
    public override void Init(XmlDocument data)
    {
      base.Init(data);

      this.Name = WebbrowserPlugin.Constants.Identifier;
    }

     public override LORSADEX.Definitions.IFeed[] ExtractFeeds(LORSADEX.Definitions.IPlayListEntry entry)
     {
       List<IFeed> feedListRef = new List<IFeed>();
       FileInfo fileInfoRef = null;
       //Find the zipfile, save the pointer and create a list for all the feeds
       IMediaFile mediaFile = null;
       // If several .wgt files are listed, the last one wins, and the extension test ignores case.
       foreach (IMediaFile mFile in entry.MediaFiles)
       {
         if (mFile.Extension.ToLower().Equals(".wgt"))
         {
           fileInfoRef = new FileInfo(mFile.FileURL);
           mediaFile = mFile;
         }
       }

       //Now start the feeds
       if (fileInfoRef != null)
       {
         //Unzip the file
         DirectoryInfo tmpDir = configuration.DirectorySettings.GetFolder(FOLDERS.Temp);
         // A GUID-named subfolder of the temp folder gives each call its own place, which the
         // finally block removes in one step.
         DirectoryInfo rssDir = new DirectoryInfo(Path.Combine(tmpDir.FullName, Guid.NewGuid().ToString()));
         rssDir.Create();

         try
         {
           //Create a widgethandler
           using (IZwfHandler zHandler = WidgetFactory.CreateWidgetHandler(fileInfoRef, rssDir))
           {
             List<SolriTro.Zwf.Feed.IZwfFeed> feeds = zHandler.GetFeeds(zHandler.CreateSxmlFile());
             int feedCount = 0;
             foreach (SolriTro.Zwf.Feed.IZwfFeed zFeed in feeds)
             {
               string url = zFeed.Url;

               LORSADEX.Definitions.IFeed newFeed = LORSADEX.Core.ObjFactory.CreateFeed(url);
               // Numbering starts at 1 for each call, so media file M yields M_1.rss, M_2.rss and
               // so on, and the name doubles as the identifier.
               newFeed.Name = mediaFile.Identifier + "_" + ++feedCount + ".rss";

               newFeed.FeedType = zFeed.FeedType;
               newFeed.Identifier = newFeed.Name;
               newFeed.RefreshInterval = zFeed.RefreshInterval;

               feedListRef.Add(newFeed);
             }


           }
         }
         finally
         {
           //Delete the temporary files
           try
           {
             // Delete errors are swallowed so they cannot replace the feeds or an exception from
             // extraction.
             rssDir.Delete(true);
           }
           catch
           {
           }
         }

         // An empty result is reported as null, just as when no widget is found.
         if (feedListRef.Count == 0) return null;

         return feedListRef.ToArray();
       }

       return null;
     }

    public override void Configuration(IPlayerConfiguration conf)
    {
      base.Configuration(conf);

      this.configSettings.GetValue("UseOldHideScrollbars", false.ToString());
      this.configSettings.GetValue("BrowserEmulationMode", "11000");
    }
  }
}
