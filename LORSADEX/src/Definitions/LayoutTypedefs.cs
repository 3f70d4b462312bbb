/*
 * Holds the data types a display player uses for layouts, regions, playlist entries, region
 * display settings, player states and triggers. Both layout types keep their regions in a sorted
 * list keyed by each region's Identifier, and pass Start and Stop on to every region in key order.
 * A playlist entry collects media files and, as each file is added, records its media type and
 * extension once each. It merges booking segments into non-overlapping spans and caches its
 * readiness, loopability and play time. Triggers holds one shared list of trigger records that a
 * lock guards, and answers whether a given trigger id has fired.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.Runtime.Serialization;
using System.IO;
using System.Drawing;
using SolriTro;
using LORSADEX.Core;
using Newtonsoft.Json;
using LorvoDex.Entities;
using log4net;
using LorvoDex;
using LORSADEX.Definitions.Debug;

namespace LORSADEX.Definitions
{
    /// <summary>
    /// Layout whose regions are ordered by identifier with the default string comparer, so the
    /// integer indexer and Regions follow that sort order rather than the order of insertion;
    /// layouts compare by Name.
    /// </summary>
    public class PlayerLayout : IComparable
    {
        /// <summary>
        /// Keyed by IRegion.Identifier; at most one region per identifier.
        /// </summary>
        private SortedList<string, IRegion> regions;
        protected SortedDictionary<string, string> parameters;
        protected IRegionDisplaySettings displaySettings;
        protected ICalendar calendar;
        protected int prio;
        [PrintToDebugAttribute]
        protected string name {get;set;}

        public PlayerLayout()
        {
            regions = new SortedList<string, IRegion>();
            parameters = new SortedDictionary<string, string>();
            // Settings come from ObjFactory here, so DisplaySettings is not null until a caller
            // replaces it.
            displaySettings = ObjFactory.CreateRegionSettings();
        }

        public SortedDictionary<string, string> Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }

        /// <summary>
        /// Throws KeyNotFoundException when no region has this identifier.
        /// </summary>
        public IRegion this[string name]
        {
            get
            {
                return regions[name];
            }
        }

        /// <summary>
        /// The index follows the key sort order, and an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public IRegion this[int index]
        {
            get { return regions.Values[index]; }
        }

        [PrintToDebugAttribute]
        public ICalendar Calendar
        {
            get
            {
                return calendar;
            }
            set
            {
                calendar = value;
            }
        }

        [PrintToDebugAttribute]
        public int Prio
        {
            get
            {
                return prio;
            }
            set
            {
                prio = value;
            }
        }

        [PrintToDebugAttribute]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Regions start in key order, and a throwing region stops the ones after it from starting.
        /// </summary>
        public void Start()
        {
            foreach (IRegion region in regions.Values)
            {
                region.Start();
            }
        }

        public void Stop()
        {
            foreach (IRegion region in regions.Values)
            {
                region.Stop();
            }
        }

        /// <summary>
        /// A second region with an identifier already present makes SortedList.Add throw, and the
        /// empty catch drops it, so the first region added under that identifier stays.
        /// </summary>
        public void AddRegion(IRegion region)
        {
            try
            {
                regions.Add(region.Identifier, region);
            }
            catch
            {

            }
        }

        /// <summary>
        /// An identifier that is not present is a no-op; the region itself must not be null.
        /// </summary>
        public void RemoveRegion(IRegion region)
        {
            regions.Remove(region.Identifier);
        }

        /// <summary>
        /// Every region receives the same playlist instance.
        /// </summary>
        public void AddPlayList(IPlayList pList)
        {
            foreach (IRegion region in regions.Values)
            {
                region.AddPlayList(pList);
            }
        }

        [PrintToDebugAttribute]
        public IRegionDisplaySettings DisplaySettings
        {
            get { return displaySettings; }
            set { displaySettings = value; }
        }

        [PrintToDebugAttribute]
        public IList<IRegion> Regions
        {
            // Returns the sorted list's live read-only view of values, so it reflects later
            // AddRegion and RemoveRegion calls, and adding to it throws NotSupportedException.
            get { return regions.Values; }
        }

        public IRegion GetRegion(string name)
        {
            return regions[name];
        }

        public bool ContainsRegion(IRegion region)
        {
            if (region == null) return false;
            return regions.ContainsKey(region.Identifier);
        }

        /// <summary>
        /// Only Primary regions count here: a layout whose entries all sit in non-primary regions
        /// reports false.
        /// </summary>
        public bool HasEntries 
        { 
            get
            {
                foreach (IRegion region in Regions)
                {
                    if (region.RegionType == REGION_TYPES.Primary)
                    {
                        if (region.Entries.Count > 0)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Orders by Name using culture-sensitive string comparison; any argument that is not a
        /// PlayerLayout, null included, throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is PlayerLayout)
                return Name.CompareTo(((PlayerLayout)obj).Name);
            throw new Exception("wrong type");
        }
    }

    /// <summary>
    /// Name and flag pair that cannot change after construction; ToString gives for example
    /// "main:True".
    /// </summary>
    public class PlayerState : IPlayerState
    {
        private string m_name;
        private bool m_active;

        public PlayerState(string name, bool active)
        {
            m_name = name;
            m_active = active;
        }

        public string Name
        {
            get
            {
                return m_name;
            }
        }

        public bool Active
        {
            get
            {
                return m_active;
            }
        }

        public override string ToString()
        {
            return m_name + ":" + m_active;
        }
    }

    /// <summary>
    /// Wraps a list of layer playlists that callers fill directly through PlayListEntries; Ready
    /// starts false and is only changed by callers.
    /// </summary>
    public class PlayList : IPlayList
    {
        private List<LayerPlaylist> playlistEntries;

        public PlayList()
        {
            playlistEntries = new List<LayerPlaylist>();
            Ready = false;
        }

        public bool Ready
        {
            get;
            set;
        }

        public List<LayerPlaylist> PlayListEntries
        {
            get
            {
                return playlistEntries;
            }
        }

    }

    /// <summary>
    /// One schedulable item: its media files, channels, feeds and booking segments, plus cached
    /// readiness, loopability and play time.
    /// </summary>
    [Serializable]
    public class PlayListEntry : IPlayListEntry, IComparable
    {
        private DateTime waitTime = DateTime.MinValue;
        /// <summary>
        /// Zero marks play time as not yet computed by GetPlayTime, so a computed total of zero is
        /// recomputed on every call.
        /// </summary>
        private TimeSpan playTime = TimeSpan.Zero;
        private string id;
        private int show_id;
        private int prio;
        private int order;
        private int defaultdisplaytime;
        private int defaultbreaktime;
        private ICalendar calendar;
        List<IChannel> channels = new List<IChannel>();
        List<IMediaExtension> mediaExtensions = new List<IMediaExtension>();
        List<string> mediaTypes = new List<string>();
        List<IMediaFile> mediaFiles = new List<IMediaFile>();
        List<IFeed> feeds = new List<IFeed>();
        IRegionDisplaySettings displaySettings;
        /// <summary>
        /// Cached readiness; once it becomes true the media files are no longer checked.
        /// </summary>
        bool ok = false;
        /// <summary>
        /// Null means loopability has not been computed yet; IsLoopable fills it in and the
        /// Duration setter clears it.
        /// </summary>
        bool? _isLoopable = null;
        List<BookingSegment> segments = new List<BookingSegment>();
        private long playUntil;
        private int failcount = 0;
        /// <summary>
        /// Ten seconds until a caller sets Duration.
        /// </summary>
        private TimeSpan _duration = new TimeSpan(0, 0, 10);


        public PlayListEntry()
        {
            Mute = false;
            _isLoopable = null;
            _mediaName = "unknown";
        }

        [PrintToDebugAttribute]
        public string MediaType { get; set; }

        [PrintToDebugAttribute]
        public string MediaExtension { get; set; }

        [PrintToDebugAttribute]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        [PrintToDebugAttribute]
        public string Identifier { get; set; }

        [PrintToDebugAttribute]
        public bool Ready
        {
            get {
                // Every item in MediaFiles must be a MediaFile, because the foreach casts to that
                // class; a file that is not ready returns false without caching, so the next read
                // checks all files again.
                if (!ok)
                {
                    foreach (MediaFile mediaFile in MediaFiles)
                    {
                        if (!mediaFile.Ready)
                        {
                            return false;
                        }
                    }
                    // Files added after this point are not checked again unless the setter resets
                    // the flag to false.
                    ok = true;
                }
                return ok; 
            }
            set { ok = value; }
        }

        [PrintToDebugAttribute]
        public int ShowId
        {
            get { return show_id; }
            set { show_id = value; }
        }

        [PrintToDebugAttribute]
        public int Order
        {
            get { return order; }
            set { order = value; }
        }

        [PrintToDebugAttribute]
        public int DefaultDisplayTime
        {
            get { return defaultdisplaytime; }
            set { defaultdisplaytime = value; }
        }

        [PrintToDebugAttribute]
        public int DefaultBreakTime
        {
            get { return defaultbreaktime; }
            set { defaultbreaktime = value; }
        }

        [PrintToDebugAttribute]
        public int FailCount
        {
            get { return failcount; }
            set { failcount = value; }
        }

        [PrintToDebugAttribute]
        public DateTime WaitTime
        {
            get { return waitTime; }
            set { waitTime = value; }
        }

        String _mediaName;

        public string MediaName
        {
            get { return _mediaName; }
            set { _mediaName = value; }
        }

        public string MediaIdentifier { get; set; }

        int _mediaType;

        public int MediaType2
        { 
            get { return _mediaType; }
            set { _mediaType = value; }
        }

        /// <summary>
        /// The setters replace the lists that AddMediaFile updates, so a replaced list no longer
        /// sees files added earlier.
        /// </summary>
        public List<IMediaExtension> MediaExtensions
        {
            get { return mediaExtensions; }
            set { mediaExtensions = value; }
        }
        public List<string> MediaTypes
        {
            get { return mediaTypes; }
            set { mediaTypes = value; }
        }

        [PrintToDebugAttribute]
        public List<IMediaFile> MediaFiles
        {
            get { return mediaFiles; }
            set { mediaFiles = value; }
        }

        /// <summary>
        /// XmlIgnore keeps segments out of XML serialization, while the binary Serialize still
        /// includes them.
        /// </summary>
        [PrintToDebugAttribute]
        [XmlIgnore]
        public List<BookingSegment> Segments
        {
            get { return segments; }
            set { segments = value; }
        }

        [PrintToDebugAttribute]
        public TimeSpan Duration
        {
            get { return _duration; }
            set 
            {
                // Clears the loopability cache only when the value actually changes, so the next
                // IsLoopable read recomputes it.
                if (_duration != value)
                {
                    this._isLoopable = null;
                }
                _duration = value;
            }
        }

        [PrintToDebugAttribute]
        public long PlayUntil
        {
            get { return playUntil; }
            set { playUntil = value; }
        }

        public bool FullScreen
        {
            get;
            set;
        }

        public List<IFeed> Feeds
        {
            get { return feeds; }
            set { feeds = value; }
        }

        [PrintToDebugAttribute]
        public bool Mute
        {
            get;
            set;
        }

        [PrintToDebugAttribute]
        public bool IsLoopable
        {
            get
            {
                if (!this._isLoopable.HasValue)
                {

                    // The MediaType match is exact and case-sensitive: a non-fullscreen "VIDEO"
                    // entry is loopable, but "video", or any type shown full screen, is not.
                    if (!this.FullScreen && (this.MediaType == "VIDEO" || this.MediaType == "SOUND"))
                    {
                        this._isLoopable = true;
                    }

                    if (!this._isLoopable.HasValue)
                    {
                        this._isLoopable = false;
                    }
                }

                return this._isLoopable.Value;

            }
        }

        [PrintToDebugAttribute]
        public IRegionDisplaySettings DisplaySettings
        {
            get { return displaySettings; }
            set { displaySettings = value; }
        }

        /// <summary>
        /// Appending and then merging keeps Segments sorted by start, with no overlapping spans.
        /// </summary>
        public void AddSegment(BookingSegment segment)
        {
            Segments.Add(segment);
            MergeSegments();

        }

        /// <summary>
        /// Example: [10-20], [15-30] and [40-50] sort as they are; 20 &gt;= 15 so the first span
        /// becomes 10-30 and the second is removed, then 30 &lt; 40 leaves the last span alone.
        /// Spans that only touch, with a stop equal to the next start, are merged as well.
        /// </summary>
        private void MergeSegments()
        {
            // merging needs the segments in start order; the merged one ends with the later of the two
            Segments.Sort((a, b) => a.StartTime.CompareTo(b.StartTime));
            for (int i = 0; i < Segments.Count; i++)
            {
                // The Count check keeps i + 1 in range while the list shrinks.
                if (Segments.Count > (i + 1) && Segments[i].StopTime >= Segments[i + 1].StartTime)
                {
                    if (Segments[i + 1].StopTime > Segments[i].StopTime)
                        Segments[i].StopTime = Segments[i + 1].StopTime;
                    Segments.RemoveAt(i + 1);
                    // Stepping back re-examines the widened span against its new neighbour, which
                    // may also overlap.
                    i--;
                }
            }
        }

        /// <summary>
        /// Registers the file's media type and extension, each at most once and by exact string
        /// match; the file itself is always appended, even when the same file was added before.
        /// </summary>
        public void AddMediaFile(IMediaFile mFile)
        {
            bool mTypeMissing = true;
            foreach (string mType in mediaTypes)
            {
                if (mType == mFile.MediaType)
                {
                    mTypeMissing = false;
                    break;
                }
            }
            if (mTypeMissing)
            {
                mediaTypes.Add(mFile.MediaType);
            }

            bool extMissing = true;
            foreach (IMediaExtension mExt in mediaExtensions)
            {
                if (mExt.Extension == mFile.Extension)
                {
                    extMissing = false;
                    break;
                }
            }
            if (extMissing)
            {
                mediaExtensions.Add(new MediaExtension(mFile.Extension));
            }

            mediaFiles.Add(mFile);
        }

        /// <summary>
        /// Deduplicates by Identifier compared with ==; the loop scans the whole list, and only a
        /// feed with no match is added.
        /// </summary>
        public void AddFeed(IFeed feed)
        {
            bool exists = false;
            foreach (IFeed f in Feeds)
            {
                if (f.Identifier == feed.Identifier)
                {
                    exists = true;
                }
            }
            if (!exists)
            {
                Feeds.Add(feed);
            }
        }

        /// <summary>
        /// Builds a debug string in which each part sits in its own try, so a null id yields just
        /// "ID:" and the rest still follows; defaults give e.g. "ID:5
        /// PRIO:0MUTE:FalseDURATION:00:00:10FullScreen:False FIL:". BuildIdentifier depends on this
        /// exact text.
        /// </summary>
        public override string ToString()
        {
            string s = "ID:";
            try { s += id.ToString(); }
            catch { }
            
            s += " PRIO:";
            try { s += prio.ToString(); }
            catch { }

            s += "MUTE:";
            try { s += Mute.ToString(); }
            catch { }

            s += "DURATION:";
            try { s += Duration.ToString(); }
            catch { }

            try { s += "FullScreen:" + FullScreen; }
            catch { }

            s += " FIL:";
            try { foreach (IMediaFile f in mediaFiles) { s += f.ToString(); } }
            catch { }
            
            return s;
        }

        /// <summary>
        /// Orders by ShowId, then by Order within the same show; any argument that is not an
        /// IPlayListEntry, null included, throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is IPlayListEntry)
            {
                int i = this.ShowId.CompareTo(((IPlayListEntry)obj).ShowId);
                if (i == 0)
                {
                    return this.Order.CompareTo(((IPlayListEntry)obj).Order);
                }
                else
                {
                    return this.ShowId.CompareTo(((IPlayListEntry)obj).ShowId); 
                }
            }
            throw new Exception("Wrong type to compare");
        }

        /// <summary>
        /// BinaryFormatter writes the whole object graph, so every object referenced from the lists
        /// must be of a serializable type or SerializationException is thrown.
        /// </summary>
        public byte[] Serialize()
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf =
               new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            byte[] data = null;
            using (MemoryStream ms = new MemoryStream())
            {
                bf.Serialize(ms, this);
                data = ms.ToArray();
                bf = null;
            }
            return data;
        }

        /// <summary>
        /// Sums durations of original files, but as soon as a non-original file is found it sums
        /// only the non-original files instead: originals of 5s and 7s plus one non-original of 12s
        /// give 12s. Any exception falls back to DefaultBreakTime seconds. The result is cached in
        /// playTime.
        /// </summary>
        public TimeSpan GetPlayTime()
        {
            if (playTime == TimeSpan.Zero)
            {
                try
                {
                    TimeSpan calculatedTime = new TimeSpan();
                    bool hasNonOriginals = false;
                    foreach (IMediaFile mediaFile in MediaFiles)
                    {
                        if (mediaFile.IsOriginal)
                        {
                            calculatedTime = calculatedTime.Add(mediaFile.Duration);
                        }
                        else
                        {
                            hasNonOriginals = true;
                            // The partial sum of originals is discarded; the second loop starts
                            // again from zero.
                            break;
                        }
                    }
                    if (hasNonOriginals)
                    {
                        calculatedTime = new TimeSpan();
                        foreach (IMediaFile mediaFile in MediaFiles)
                        {
                            if (!mediaFile.IsOriginal)
                            {
                                calculatedTime = calculatedTime.Add(mediaFile.Duration);
                            }
                        }
                    }
                    playTime = calculatedTime;
                }
                catch
                {
                    playTime = new TimeSpan(0, 0, this.DefaultBreakTime);
                }
            }
            return playTime;
        }

        /// <summary>
        /// The identifier is this entry's ToString text followed by the region identifier, so
        /// entries with equal fields and files in the same region get the same identifier.
        /// </summary>
        public void BuildIdentifier(string regionIdentifier)
        {
            Identifier = ToString() + regionIdentifier;
        }
    }

    /// <summary>
    /// Defaults are a black background, an empty transparency color and full opacity.
    /// </summary>
    [Serializable]
    public class RegionDisplaySettings : IRegionDisplaySettings
    {
        private Color backColor = Color.Black;
        private Color transparencyColor = Color.Empty;
        private double opacity = 1;
        private int alpha;
        private int x;
        private int y;
        private int width;
        private int height;
        /// <summary>
        /// Public int behind FitMode; because FitMode is XmlIgnore, this field is what XML
        /// serialization stores.
        /// </summary>
        public int _fitMode;

        public RegionDisplaySettings()
        {
        }

        public RegionDisplaySettings(Color backColor, double opacity)
            : this()
        {
            this.backColor = backColor;
            this.opacity = opacity;
        }

        [PrintToDebugAttribute]
        public Color BackColor
        {
            get { return backColor; }
            set { backColor = value; }
        }

        [PrintToDebugAttribute]
        public Color TransparencyColor
        {
            get { return transparencyColor; }
            set { transparencyColor = value; }
        }
        [PrintToDebugAttribute]
        public double Opacity
        {
            get { return opacity; }
            set { opacity = value; }
        }

        [PrintToDebugAttribute]
        public int Alpha
        {
            get { return alpha; }
            set { alpha = value; }
        }

        [PrintToDebugAttribute]
        public int X
        {
            get { return x; }
            set { x = value; }
        }

        [PrintToDebugAttribute]
        public int Y
        {
            get { return y; }
            set { y = value; }
        }

        [PrintToDebugAttribute]
        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        [PrintToDebugAttribute]
        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        [PrintToDebugAttribute]
        [XmlIgnore]
        public FitModes FitMode
        {
            // Enum.ToObject does not validate, so an integer with no matching FitModes member
            // comes back as an undefined enum value instead of throwing.
            get { return (FitModes)Enum.ToObject(typeof(FitModes), _fitMode); }
            set { _fitMode = (int)value; }
        }

        public Conf Configuration 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// The Screen values are separate stored values and are not derived from X, Y, Width or
        /// Height.
        /// </summary>
        public int ScreenX 
        {
            get;
            set;
        }
        public int ScreenY
        {
            get;
            set;
        }
        public int ScreenWidth
        {
            get;
            set;
        }
        public int ScreenHeight
        { 
            get;
            set;
        }

        public byte[] Serialize()
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf =
               new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            byte[] data = null;
            using (MemoryStream ms = new MemoryStream())
            {
                bf.Serialize(ms, this);
                data = ms.ToArray();
                bf = null;
            }
            return data;
        }

        public override string ToString()
        {
            // With defaults this gives "1:Color [Black]:Color [Empty]:" followed by the fit mode
            // name.
            return Opacity + ":" + BackColor + ":" + TransparencyColor + ":" + FitMode.ToString();
        }
    }

    /// <summary>
    /// Same region keeping as PlayerLayout, but layouts order by Z, AddPlayList ignores playlists,
    /// and HasEntries counts regions of any type.
    /// </summary>
    public class ScreenLayout : IComparable
    {
        private SortedList<string, IRegion> regions;
        protected SortedDictionary<string, string> parameters;
        protected IRegionDisplaySettings displaySettings;
        protected ICalendar calendar;
        protected int prio;
        protected string name;

        public ScreenLayout()
        {
            regions = new SortedList<string, IRegion>(); 
            parameters = new SortedDictionary<string, string>();
            displaySettings = ObjFactory.CreateRegionSettings();
        }
        public SortedDictionary<string, string> Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }
        public IRegion this[string name]
        {
            get
            {
                return regions[name];
            }
        }
        public IRegion this[int index]
        {
            get { return regions.Values[index]; }
        }
        public ICalendar Calendar
        {
            get
            {
                return calendar;
            }
            set
            {
                calendar = value;
            }
        }
        public int Prio
        {
            get
            {
                return prio;
            }
            set
            {
                prio = value;
            }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public int Z { get; set; }

        public void Start () 
        {
            foreach (IRegion region in regions.Values)
            {
                region.Start();
            }
        }

        public void Stop()
        {
            foreach (IRegion region in regions.Values)
            {
                region.Stop();
            }
        }

        public void AddRegion(IRegion region)
        {
            try
            {
                regions.Add(region.Identifier, region);
            }
            catch
            {

            }
        }

        public void RemoveRegion(IRegion region)
        {
            regions.Remove(region.Identifier);
        }

        /// <summary>
        /// Deliberately empty: screen layouts take no playlists.
        /// </summary>
        public void AddPlayList(IPlayList pList)
        {
        }

        public IRegionDisplaySettings DisplaySettings
        {
            get { return displaySettings; }
            set { displaySettings = value; }
        }
        public IList<IRegion> Regions
        {
            get { return regions.Values; }
        }

        public IRegion GetRegion(string name)
        {
            return regions[name];
        }

        public bool ContainsRegion(IRegion region)
        {
            if (region == null) return false;
            return regions.ContainsKey(region.Identifier);
        }

        /// <summary>
        /// Unlike PlayerLayout, any region with entries counts, whatever its type.
        /// </summary>
        public bool HasEntries 
        {
            get
            {
                foreach (IRegion region in Regions)
                {
                    if (region.Entries.Count > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public int CompareTo(object obj)
        {
            // Orders by Z, so a lower Z sorts first; any argument that is not a ScreenLayout
            // throws.
            if (obj is ScreenLayout)
                return this.Z.CompareTo(((ScreenLayout)obj).Z);
            throw new Exception("wrong type");
        }
    }

    /// <summary>
    /// Region that reports a fresh random position inside the configured display on every read of X
    /// or Y.
    /// </summary>
    public class ScreenSaverRegion : PlayerRegion
    {
        Random rnd;

        public ScreenSaverRegion()
        {
            rnd = new Random();
        }

        public ScreenSaverRegion(string name)
            : this()
        {
            this.name = name;
            this.identifier = name;
        }

        public override int X
        {
            // Random.Next excludes its upper bound: a 1920-wide display at X 0 with a 400-wide
            // region gives X from 0 to 1519. A region wider than the display makes the upper bound
            // negative, and Next throws ArgumentOutOfRangeException.
            get { return rnd.Next(0, LORSADEX.Core.Managers.Configuration.DisplaySettings.Width - Width) + LORSADEX.Core.Managers.Configuration.DisplaySettings.X; }
            set { x = value; }
        }

        public override int Y
        {
            get { return rnd.Next(0, LORSADEX.Core.Managers.Configuration.DisplaySettings.Height - height) + LORSADEX.Core.Managers.Configuration.DisplaySettings.Y; }
            set { y = value; }
        }

        public override IRegionDisplaySettings DisplaySettings
        {
            // Each read writes a new random X and Y into the base settings object before returning
            // it, so two reads return the same object with a different position.
            get { base.DisplaySettings.X = X; base.DisplaySettings.Y = Y; return base.DisplaySettings; }
            set { base.DisplaySettings = value; }
        }


    }

    /// <summary>
    /// Only DataMember properties are carried by data contract serialization; Timeout and
    /// TimeoutInterval are not.
    /// </summary>
    [DataContract]
    public class Trigger
    {
        public Trigger(TriggerItemDTO trigger)
        {
            this.Id = trigger.ID;
            // A trigger counts as timed only when its timeout is strictly positive.
            this.IsTimedTrigger = trigger.Timeout > TimeSpan.Zero;
            this.IsTriggered = trigger.IsTriggered;
            this.IsActive = trigger.IsActive;
            this.TimeoutInterval = trigger.Timeout;
            this.Name = trigger.Name;
            this.KeyMapping = trigger.KeyMapping;

            // An absolute Timeout is set only for a timed trigger that has already fired, as the
            // local clock plus the interval, e.g. now plus 30s; otherwise it stays
            // DateTime.MinValue.
            if(this.IsTimedTrigger && this.IsTriggered)
            {
                this.Timeout = DateTime.Now.Add(trigger.Timeout);
            }
        }

        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public bool IsLocalTriggered { get; set; }
        [DataMember]
        public bool IsTriggered { get; set; }
        [DataMember]
        public bool IsActive { get; set; }
        public DateTime Timeout { get; set; }
        public TimeSpan TimeoutInterval { get; set; }
        [DataMember]
        public bool IsTimedTrigger { get; set; }
        [DataMember]
        public string KeyMapping { get; set; }
    }

    /// <summary>
    /// One shared store of trigger records; every read and replacement of the list goes through
    /// LOCK.
    /// </summary>
    public class Triggers
    {
        private static Triggers _triggers = null;
        private static object LOCK = new object();
        private List<TriggerItemDTO> triggers;

        private Triggers()
        {
            triggers = new List<TriggerItemDTO>();
        }

        /// <summary>
        /// The instance is created on first access and reused after that.
        /// </summary>
        public static Triggers Instance
        {
            get
            {
                if (_triggers == null)
                {
                    _triggers = new Triggers();
                }

                return _triggers;
            }
        }

        /// <summary>
        /// Replaces the contents in place under the lock, so readers see either the old set or the
        /// new one; the caller's list is copied, but the DTO objects are shared.
        /// </summary>
        public void UpdateTriggers(List<TriggerItemDTO> triggers)
        {
            lock (LOCK)
            {
                this.triggers.Clear();
                this.triggers.AddRange(triggers);
            }
        }

        /// <summary>
        /// An unknown id returns false, and when ids repeat the first matching record decides.
        /// </summary>
        public bool IsTriggered(int triggerId)
        {
            bool result = false;
            lock (LOCK)
            {
                TriggerItemDTO trigger = this.triggers.Find(a => a.ID == triggerId);

                if (trigger != null)
                {
                    result = trigger.IsTriggered;
                }
            }

            return result;
        }
    }

    

}
