/*
 * Holds one feed's name, URL, file name and type as settable properties. The shorter constructor
 * sets the type to Rss, and RefreshInterval stays TimeSpan.Zero until it is set.
 */
using System;
using SolriTro.Zwf.Feed;

namespace SolriTro.Zwf
{
    public class ZwfFeed : IZwfFeed
    {
        public ZwfFeed(string name, string url, string fileName)
            : this(name, url, fileName, FeedTypes.Rss)
        {
        }

        public ZwfFeed(string name, string url, string fileName, FeedTypes feedType)
        {
            Name = name;
            Url = url;
            FileName = fileName;
            FeedType = feedType;
        }

        public string Name { get; set; }
        public string Url { get; set; }
        public string FileName { get; set; }
        public FeedTypes FeedType { get; set; }
        public TimeSpan RefreshInterval { get; set; }
    }
}
