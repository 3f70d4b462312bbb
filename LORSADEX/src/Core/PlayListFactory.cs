/*
 * Reads a playlist XML file into playlist entry objects. LoadEntry treats each child of the
 * document's first node as one entry: it copies that node's attributes and child elements onto an
 * entry from ObjFactory, and the LoadMedia helpers turn the nested list elements into lists. All
 * parsing runs inside one try block, so the first malformed node ends loading, and the caller gets
 * only the entries finished before it. LoadCalendar and LoadChannels read schedule and channel
 * elements in the same attribute-and-element way.
 */
using System;
using System.Collections.Generic;
using LORSADEX.Definitions;
using System.IO;
using System.Xml;
namespace LORSADEX.Core
{
    public class PlayListFactory
    {
        private string packagePath;
        private string mediaPath;

        public PlayListFactory(string packagePath, string mediaPath)
        {
            this.packagePath = packagePath;
            this.mediaPath = mediaPath;
        }

        public static List<IPlayListEntry> LoadEntry(FileInfo file)
        {
            XmlDocument xml = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities that the file refers
            // to.
            xml.XmlResolver = null;
            List<IPlayListEntry> items = new List<IPlayListEntry>();
            IPlayListEntry entry = null;
            try
            {
                xml.Load(file.FullName);
                foreach (XmlNode node in xml.FirstChild.ChildNodes)
                {
                    entry = ObjFactory.CreatePlayListEntry();
                    // A missing attribute or element gives null, so the next member access throws;
                    // int.Parse also throws on text that is not a number. In both cases the empty
                    // catch ends the loop and returns only the entries already added.
                    entry.Id = node.Attributes["id"].Value;
                    entry.DefaultBreakTime = int.Parse(node.Attributes["defaultbreaktime"].Value);
                    entry.DefaultDisplayTime = int.Parse(node.Attributes["defaultdisplaytime"].Value);
                    entry.Order = int.Parse(node.Attributes["order"].Value);
                    entry.ShowId = int.Parse(node.Attributes["showid"].Value);

                    entry.MediaExtension = node.SelectSingleNode("MediaExtension").InnerXml;
                    entry.MediaExtensions = LoadMediaExtensions(node.SelectSingleNode("MediaExtensions"));
                    entry.MediaType = node.SelectSingleNode("MediaType").InnerXml;
                    entry.MediaTypes = LoadMediaTypes(node.SelectSingleNode("MediaTypes"));
                    entry.MediaFiles = LoadMediaFiles(node.SelectSingleNode("MediaFiles"), entry.DefaultDisplayTime);
                    // Each entry gets one booking segment that starts at load time and runs to
                    // DateTime.MaxValue, so it has no end date.
                    entry.Segments.Add(new BookingSegment(DateTime.Now, DateTime.MaxValue));

                    items.Add(entry);
                }
            }
            catch
            {
            }
            return items;
        }

        private static ICalendar LoadCalendar(XmlNode node)
        {
            // The date, time and duration attributes hold tick counts, so a duration of
            // 864000000000 becomes one day. The seven weekday flags go through bool.Parse, which
            // accepts only True or False in any letter case.
            return new Calendar()
            {
                dateend = new DateTime(long.Parse(node.Attributes["dateend"].Value)),
                datestart = new DateTime(long.Parse(node.Attributes["datestart"].Value)),
                duration = new TimeSpan(long.Parse(node.Attributes["duration"].Value)),
                timestart = new DateTime(long.Parse(node.Attributes["timestart"].Value)),
                intervaltype = int.Parse(node.Attributes["intervaltype"].Value),
                show_id = int.Parse(node.SelectSingleNode("ShowId").InnerXml),
                monday = bool.Parse(node.SelectSingleNode("WeekDays/Monday").InnerXml),
                tuesday = bool.Parse(node.SelectSingleNode("WeekDays/Tuesday").InnerXml),
                wednesday = bool.Parse(node.SelectSingleNode("WeekDays/Wednesday").InnerXml),
                thursday = bool.Parse(node.SelectSingleNode("WeekDays/Thursday").InnerXml),
                friday = bool.Parse(node.SelectSingleNode("WeekDays/Friday").InnerXml),
                saturday = bool.Parse(node.SelectSingleNode("WeekDays/Saturday").InnerXml),
                sunday = bool.Parse(node.SelectSingleNode("WeekDays/Sunday").InnerXml)
            };
        }

        private static List<IChannel> LoadChannels(XmlNode node)
        {
            List<IChannel> channels = new List<IChannel>();
            IChannel channel = null;
            foreach (XmlNode chNode in node.ChildNodes)
            {
                // The element text is the channel number, and the name starts empty; a name
                // attribute, when present, replaces it.
                channel = ObjFactory.CreateChannel(int.Parse(chNode.InnerXml), "");

                if (chNode.Attributes["name"] != null)
                {
                    channel.Name = chNode.Attributes["name"].Value;
                }
                channels.Add(channel);
            }
            return channels;
        }

        private static List<IMediaExtension> LoadMediaExtensions(XmlNode node)
        {
            List<IMediaExtension> extensions = new List<IMediaExtension>();

            foreach (XmlNode eNode in node.ChildNodes)
            {
                // Each child's inner XML becomes one extension, in document order.
                extensions.Add(ObjFactory.CreateMediaExtension(eNode.InnerXml));
            }

            return extensions;
        }

        private static List<String> LoadMediaTypes(XmlNode node)
        {
            List<String> types = new List<String>();
            foreach (XmlNode tNode in node.ChildNodes)
            {
                types.Add(tNode.InnerXml);
            }

            return types;
        }

        private static List<IMediaFile> LoadMediaFiles(XmlNode node, int defaultDuration)
        {
            List<IMediaFile> files = new List<IMediaFile>();

            foreach (XmlNode fNode in node.ChildNodes)
            {
                files.Add(ObjFactory.CreateMediaFile(fNode));
            }

            // Uses the default comparer of the media file type, so the final order comes from that
            // comparison and not from the XML.
            files.Sort();
            return files;
        }
    }
}
