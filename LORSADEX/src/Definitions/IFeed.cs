/*
 * Describes a feed that is fetched from Uri and kept in LocalFile, then reloaded after
 * RefreshInterval. It also carries a display name, a string Identifier and a FeedType that tells
 * which kind of feed it is.
 */
using System;
using System.IO;
using SolriTro.Zwf.Feed;

namespace LORSADEX.Definitions
{
    public interface IFeed
    {
        /// <summary>
        /// Necessary to load the feed.
        /// </summary>
        Uri Uri { get; set; }
        /// <summary>
        /// Shows the user selected name.
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Indicates the time until a reload should be done.
        /// </summary>
        TimeSpan RefreshInterval { get; set; }

        /// <summary>
        /// Points to the local file or does not exist if no file is avaliable.
        /// </summary>
        FileInfo LocalFile { get; set; }

        string Identifier { get; set; }

        FeedTypes FeedType { get; set; }
    }
}
