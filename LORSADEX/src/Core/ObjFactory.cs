/*
 * Creates the SDK's definition objects, so that plug-ins and the player use the SDK's own classes.
 * CopyPlayListEntry copies an entry without its media files; the callers add those afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using LORSADEX.Definitions;

namespace LORSADEX.Core
{
    public static class ObjFactory
    {
        public static IFeed CreateFeed(string url)
        {
            Feed feed = new Feed();
            // new Uri rejects a relative or malformed address with UriFormatException and a null
            // one with ArgumentNullException, so no feed is returned without an absolute address.
            feed.Uri = new Uri(url);
            return feed;
        }

        /// <summary>
        /// The viewer's test mode builds its single image file through this FileInfo overload.
        /// </summary>
        public static IMediaFile CreateMediaFile(FileInfo file)
        {
            return new MediaFile(file);
        }

        public static IMediaFile CreateMediaFile(XmlNode node)
        {
            return new MediaFile(node);
        }

        /// <summary>
        /// The bytes must hold one binary-formatted object whose type implements IMediaFile; any
        /// other root type makes the cast throw InvalidCastException, and the using block closes
        /// the stream either way.
        /// </summary>
        public static IMediaFile CreateMediaFile(byte[] serialized)
        {
            using (MemoryStream s = new MemoryStream(serialized))
            {
                return (IMediaFile)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(s);
            }
        }

        public static IPlayListEntry CreatePlayListEntry()
        {
            return new PlayListEntry();
        }

        public static IChannel CreateChannel(int id, string name)
        {
            return new Channel(id, name);
        }

        public static IMediaExtension CreateMediaExtension(string extension)
        {
            return new MediaExtension(extension);
        }

        public static IRegionDisplaySettings CreateRegionSettings()
        {
            return new RegionDisplaySettings();
        }

        /// <summary>
        /// Scalar values are assigned one by one, and each of the four lists is built anew from the
        /// source's items, so adding or removing items on the copy's lists leaves the source's
        /// lists unchanged.
        /// </summary>
        public static IPlayListEntry CopyPlayListEntry(IPlayListEntry entry)
        {
            IPlayListEntry copy = CreatePlayListEntry();
            copy.MediaType = entry.MediaType;
            copy.MediaExtension = entry.MediaExtension;
            copy.Id = entry.Id;
            copy.Identifier = entry.Identifier;
            copy.ShowId = entry.ShowId;
            copy.Order = entry.Order;
            copy.DefaultDisplayTime = entry.DefaultDisplayTime;
            copy.DefaultBreakTime = entry.DefaultBreakTime;
            copy.Duration = entry.Duration;
            copy.FullScreen = entry.FullScreen;
            copy.PlayUntil = entry.PlayUntil;
            copy.Mute = entry.Mute;
            copy.MediaName = entry.MediaName;
            copy.MediaIdentifier = entry.MediaIdentifier;
            copy.MediaType2 = entry.MediaType2;
            // A null list on the source makes the List constructor throw ArgumentNullException, so
            // all four list properties must be set before copying.
            copy.MediaExtensions = new List<IMediaExtension>(entry.MediaExtensions);
            copy.MediaTypes = new List<string>(entry.MediaTypes);
            copy.Feeds = new List<IFeed>(entry.Feeds);
            copy.Segments = new List<BookingSegment>(entry.Segments);
            return copy;
        }
    }
}
