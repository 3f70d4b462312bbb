/*
 * Declares the contract for a screen region: its position, size, Z value, priority, calendar and
 * display settings, plus channels keyed by integer. Start and Stop control the region. GetNextItem
 * picks the playlist entry for a given time. StillActive checks either one entry or the region as
 * a whole.
 */
using System.Collections.Generic;
using LorvoDex.Entities;

namespace LORSADEX.Definitions
{
    public interface IRegion
    {
        int Id { get; set; }
        int X { get; set; }
        int Y { get; set; }
        int Z { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        string Name { get; }
        string Identifier { get; }
        bool Shutdown { get; }
        ICalendar Calendar { get; set; }
        int Prio { get; set; }
        /// <summary>
        /// SortedList keeps channels in ascending key order, and the property has no setter, so the
        /// list itself cannot be replaced.
        /// </summary>
        SortedList<int, IChannel> Channels { get; }
        IRegionDisplaySettings DisplaySettings { get; set; }
        REGION_TYPES RegionType { get; set; }

        bool StillActive(IPlayListEntry entry);
        bool StillActive();
        void Start();

        void Stop();

        void Dispose();

        int CompareTo(object obj);

        void AddChannels(List<IChannel> channels);

        void AddChannel(IChannel channel);

        void AddPlayList(IPlayList pl);

        List<IPlayListEntry> Entries { get; }

        IPlayListEntry GetNextItem(System.DateTime when, bool print = true);

        bool LayoutHasChanged { get; set; }

        int TriggerId { get; set; }

        TriggerActions TriggerAction { get; set; }

        string ToStringVerbose();
    }

}
