/*
 * Declares the contract for one playlist item, together with three event delegate types in the
 * usual sender-and-arguments shape. An entry holds its timing values, media files, feeds and
 * booking segments. Serialize turns the entry into a byte array.
 */
using System;
using System.Collections.Generic;

namespace LORSADEX.Definitions
{
    /// <summary>
    /// Two of these delegates use Windows Forms argument types, so their handlers receive the
    /// framework's own key and mouse data.
    /// </summary>
    public delegate void KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs args);
    public delegate void OnlineStatusChange(object sender, OnlineStatusEventArgs args);
    public delegate void OnMouseActivity(object sender, System.Windows.Forms.MouseEventArgs args);

    public interface IPlayListEntry
    {
        byte[] Serialize();

        string MediaType { get; set; }
        string MediaExtension { get; set; }

        string Id { get; set; }
        bool Ready { get; set; }
        string Identifier { get; set; }
        int ShowId { get; set; }
        int Order { get; set; }
        int DefaultDisplayTime { get; set; }
        int DefaultBreakTime { get; set; }

        DateTime WaitTime { get; set; }
        TimeSpan Duration { get; set; }
        int FailCount { get; set; }

        bool FullScreen { get; set; }
        long PlayUntil { get; set; }
        List<IMediaExtension> MediaExtensions { get; set; }

        List<string> MediaTypes { get; set; }
        List<IMediaFile> MediaFiles { get; set; }
        List<IFeed> Feeds { get; set; }
        /// <summary>
        /// IsLoopable has only a getter, so callers cannot set it and implementations work it out
        /// themselves.
        /// </summary>
        bool IsLoopable { get; }
        bool Mute { get; set; }
        string MediaName { get; set; }
        string MediaIdentifier { get; set; }
        int MediaType2 { get; set; }

        void AddMediaFile(IMediaFile mFile);

        void AddFeed(IFeed feed);

        int CompareTo(object obj);

        TimeSpan GetPlayTime();
        List<BookingSegment> Segments { get; set; }
        void AddSegment(BookingSegment segment);

        /// <summary>
        /// BuildIdentifier takes the owning region's identifier as input, so an entry's identifier
        /// can depend on the region that holds it.
        /// </summary>
        void BuildIdentifier(string regionIdentifier);
    }
}
