/*
 * Turns playlist bookings into media entries for one rectangular layer and decides, for the play
 * side, which entry is due now. AddPlayList hands a layer playlist to a background thread started
 * by Start. That thread runs Maintain, which merges bookings into RegionEntry items, prepares them
 * by converting their media to the region size, and drops entries that are removed or expired.
 * Entries, GetNextItem, GetCurrentItem and StillActive read the same list: entries must be ready,
 * past their wait time, and have a segment covering the moment asked about. lockEntries guards
 * that list and the handover fields, and Background regions fall back to a generated solid-colour
 * image when nothing is booked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using log4net;
using LORSADEX.Configuration;
using LORSADEX.Core;
using LORSADEX.Definitions;
using LORSADEX.Definitions.Debug;
using LORSADEX.Plugins;
using LorvoDex.Entities;

namespace LORSADEX.Definitions
{
    /// <summary>
    /// Region ordering is defined twice: CompareTo orders by name alone, while the static
    /// CompareRegionsByZIndex orders by depth first and uses the name only to break ties.
    /// </summary>
    public class PlayerRegion : IRegion, IComparable
    {
        protected int x;
        protected int y;
        /// <summary>
        /// Stored depth only; the Z getter returns the configured full-screen index instead while
        /// the current item is full screen.
        /// </summary>
        protected int z;
        protected int width;
        protected int height;
        protected string name;
        protected string identifier;
        protected IRegionDisplaySettings rSettings;
        /// <summary>
        /// Written through LayoutHasChanged under lockEntries; Maintain clears it inside the same
        /// lock before re-preparing every entry.
        /// </summary>
        private bool layoutChanged = false;
        protected ILog log = LogManager.GetLogger(typeof(PlayerRegion));
        private ICalendar calendar;
        private int prio;
        private int triggerId;
        private TriggerActions triggerAction;
        /// <summary>
        /// Guards entries, lp, recievedPlayList and layoutChanged, so the maintain thread and the
        /// play-side readers never see a half-merged list.
        /// </summary>
        private object lockEntries = new object();

        /// <summary>
        /// Keyed by channel Id; AddChannel skips null channels and Ids already present, so the
        /// first channel added for an Id wins.
        /// </summary>
        private SortedList<int, IChannel> channels;

        private REGION_TYPES _regionType;
        /// <summary>
        /// Built only by SetupBackgroundRegion for Background regions; its first segment's stop
        /// time is rewritten each time it is handed out as a fallback.
        /// </summary>
        private IPlayListEntry backgroundEntry;

        /// <summary>
        /// Pending layer playlist set by AddPlayList; Maintain consumes it and resets it to null,
        /// and a null value at that point means every current entry is dropped.
        /// </summary>
        private LayerPlaylist lp;
        private SortedDictionary<String, String> parameters;
        /// <summary>
        /// Round-robin cursor for GetNextItem; it points one past the entry last handed out, which
        /// GetCurrentItem relies on to find that entry again.
        /// </summary>
        private int entryIndex = 0;
        private DateTime lastCalculation = DateTime.MinValue;
 
        private Thread maintainThread;
        /// <summary>
        /// Polled by the Maintain loop and, through the Shutdown property, by RegionEntry
        /// preparation so that media conversion stops early.
        /// </summary>
        private bool shutdown;
        private bool recievedPlayList = false;

        /// <summary>
        /// Last trigger state seen by StillActive(); a change resets hideTimeout so that a new
        /// delay starts.
        /// </summary>
        private bool isTriggered = false;
        /// <summary>
        /// Moment a trigger-driven hide takes effect; MinValue means no delay has been scheduled
        /// yet.
        /// </summary>
        private DateTime hideTimeout = DateTime.Now;

        /// <summary>
        /// This list contains all media entries in the region. 
        /// Note that this list may not always contain active files that can be shown
        /// </summary>
        [PrintToDebug]
        public List<RegionEntry> entries { get; set; }

        /// <summary>
        /// The lockEntries field initializer runs before this body, so the locked LayoutHasChanged
        /// setter is safe to call here.
        /// </summary>
        public PlayerRegion()
        {
            channels = new SortedList<int, IChannel>();
            entries = new List<RegionEntry>();
            parameters = new SortedDictionary<String, String>();
            LayoutHasChanged = false;
        }

        /// <summary>
        /// Only one maintain thread per region: a second Start while a thread exists does nothing,
        /// and Stop clears the reference so that Start can run again.
        /// </summary>
        public void Start()
        {
            if (maintainThread == null)
            {
                log.Debug(Name + " Starting region thread");
                shutdown = false;
                maintainThread = new Thread(Maintain);
                maintainThread.Start();
            }
        }

        /// <summary>
        /// Sets the shutdown flag, waits up to two seconds in 10 ms steps for Maintain to leave its
        /// loop, and aborts the thread only if it is still alive after that.
        /// </summary>
        public void Stop()
        {
            // The debug line is written only on the first Stop, because later calls find shutdown
            // already true.
            if (log.IsDebugEnabled && !shutdown)
            {
                log.Debug(Name + " Stopping region thread");
            }
            shutdown = true;
            var until = DateTime.Now.AddSeconds(2);
            while (maintainThread != null && maintainThread.IsAlive && DateTime.Now < until)
            {
                Thread.Sleep(10);
            }
            // Failures of the abort call are logged as warnings and not rethrown, so the reference
            // is still cleared below.
            if (maintainThread != null && maintainThread.IsAlive)
            {
                try
                {
                    maintainThread.Abort();
                }
                catch (Exception e)
                {
                    log.Warn(Name + " Failed to shutdown maintain thread" + e.Message);
                    log.Warn(Name, e);
                }
            }
            maintainThread = null;
        }

        /// <summary>
        /// Leaves channels and entries null; Maintain and the readers use them without null checks,
        /// so the maintain thread has to be stopped before this is called.
        /// </summary>
        public void Dispose()
        {
            channels.Clear();
            entries.Clear();
            channels = null;
            entries = null;
        }

        /// <summary>
        /// Chains to the parameterless constructor so the collections exist before AddChannel runs;
        /// DisplaySettings is assigned before SetupBackgroundRegion, which reads its BackColor.
        /// </summary>
        public PlayerRegion(int id, int rX, int rY, int rZ, int rWidth, int rHeight, string region, string layerName,
                            string identifier, REGION_TYPES rType, IRegionDisplaySettings settings, Channel channel, int triggerId, TriggerActions triggerAction)
            : this()
        {
            Id = id;
            x = rX;
            y = rY;
            z = rZ;
            width = rWidth;
            height = rHeight;
            name = region;
            RegionType = rType;
            this.identifier = identifier;
            DisplaySettings = settings;
            AddChannel(channel);
            this.TriggerId = triggerId;
            this.TriggerAction = triggerAction;
            if (rType == REGION_TYPES.Background)
            {
                SetupBackgroundRegion();
            }
        }

        /// <summary>
        /// Loops every 5 ms until shutdown. Because nextPLCheck is set only once, every pass after
        /// the first two seconds runs the processing block, whether or not a playlist or layout
        /// change arrived.
        /// </summary>
        private void Maintain()
        {
            var nextPLCheck = DateTime.Now.AddSeconds(2);
            while (!shutdown)
            {
                if (recievedPlayList || LayoutHasChanged || DateTime.Now >= nextPLCheck)
                {
                    var changed = false;
                    lastCalculation = DateTime.MinValue;
                    // Merge step: a dropped booking only gets its entry marked, and a
                    // still-present booking is re-added as a fresh entry. For example, entries A
                    // and B with new bookings B and C leave A marked, old B marked, and new B and
                    // C added unprepared.
                    if (recievedPlayList)
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.Debug(Name + " Recieved New Playlist");
                        }

                        lock (lockEntries)
                        {
                            if (lp != null)
                            {
                                // get all entries that we no longer should play, they are marked for delete
                                entries.FindAll(a => !lp.Bookings.Exists(b => b.Id == a.Id)).ForEach(c => c.MarkedForDelete = true);
                                
                                // traverse through all bookings, one by one
                                foreach (var entry in lp.Bookings)
                                {
                                    // Every booking already present takes the replace path, so an
                                    // unchanged booking is still rebuilt and re-prepared on each
                                    // new playlist.
                                    var thisEntry = entries.Find(a => a.Id == entry.Id);
                                    if (thisEntry == null)
                                    {
                                        log.Debug(Name + " Add new Entry to list " + entry);
                                        entries.Add(new RegionEntry(entry, this));
                                    }
                                    else
                                    {
                                        // this is a changed entry, mark old for delete and create new entry
                                        // we dont want changes to disturb the playlist that is playing. A change must be handled as a removal and a new entry
                                        log.Debug(Name + " Replacing booking.");
                                        thisEntry.MarkedForDelete = true;
                                        entries.Add(new RegionEntry(entry, this));
                                    }
                                    changed = true;
                                }
                            }
                            else
                            {
                                log.Info(Name + " No entries recieved. clear all ");
                                // AddPlayList found no layer for this region's Id, so all entries
                                // are marked and removed later in this pass.
                                entries.ForEach(a => a.MarkedForDelete = true);
                            }
                            // Clearing both inside the lock pairs with AddPlayList, so a playlist
                            // that arrives during the merge is kept for the next pass and not
                            // lost.
                            lp = null;
                            recievedPlayList = false;
                        }
                    }

                    // A resize invalidates all converted media: every entry is set not ready and
                    // prepared again at the new size, and entries that fail stay not ready for the
                    // retry step below.
                    if (LayoutHasChanged)
                    {
                        log.Info(Name + " Regions size has changed. Resize media objects");
                        // size has changed, need to go over all the entries and redo media media files
                        lock (lockEntries)
                        {
                            layoutChanged = false;
                            // first set all entries to not be ready, so the next handling has to re-have all
                            entries.ForEach(a => a.IsReady = false);
                            // retart the process by running prepare again, now with the new size. No entry will be added this time
                            entries.ForEach(a => a.Prepare());
                        }
                        changed = true;
                    }

                    // Start treating entries that we have gotten. 
                    // At start up all entries are gotten and none is ready
                    var entriesForProcessing = entries.FindAll(a => !a.IsReady);
                    // Prepare runs on a snapshot of unready entries. Once a replacement becomes
                    // ready, the marked entry with the same booking Id is removed at once, so the
                    // old version plays until the new one can take over.
                    foreach (var entry in entriesForProcessing)
                    {
                        entry.Prepare();
                        // check if this entry has an older entry marked for delete
                        if (entry.IsReady)
                        {
                            log.Debug(Name + "check if this entry has an older entry marked for delete");
                            var deleteOfOld = entries.Find(a => a.MarkedForDelete && a.OrgEntry.Id == entry.OrgEntry.Id);
                            if (deleteOfOld != null)
                            {
                                log.Debug(Name + "Remove entry " + entry + " from list");
                                lock (lockEntries)
                                {
                                    entries.Remove(deleteOfOld);
                                }
                            }
                        }
                        // Set even when Prepare fails, so the list is re-sorted on every pass
                        // while any entry is still unready.
                        changed = true;
                    }

                    // We keep obsolete entries for the infocenter, but they should not be displayed. Maybe they have the wrong time span.
                    entries.ForEach(a => a.CheckObsolete());

                    // remove entries, but keep a changed booking's old entry until its replacement is ready
                    var deadEntries = entries.FindAll(a => a.MarkedForDelete && !entries.Exists(b => b.Id == a.Id && !b.MarkedForDelete && !b.IsReady));
                    lock (lockEntries)
                    {
                        foreach (var dEntry in deadEntries)
                        {
                            log.Debug(Name + "Remove entry " + dEntry);
                            entries.Remove(dEntry);
                            changed = true;
                        }
                        if (changed)
                        {
                            // RegionEntry order is ShowId, then booking Order.
                            entries.Sort();
                        }
                    }
                }
                // Returning here skips the sleep, so Stop's wait loop sees the thread end as soon
                // as possible.
                if (shutdown) return;
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Get/Set Current Unique Id
        /// </summary>
        [PrintToDebug]
        public virtual int Id { get; set; }

        /// <summary>
        /// Get/Set Current X
        /// </summary>
        [PrintToDebug]
        public virtual int X
        {
            get { return x; }
            set { x = value; }
        }

        /// <summary>
        /// Get/Set Current Y
        /// </summary>
        [PrintToDebug]
        public virtual int Y
        {
            get { return y; }
            set { y = value; }
        }

        /// <summary>
        /// Get/Set Current Z
        /// </summary>
        [PrintToDebug]
        public int Z
        {
            get
            {
                // A full-screen current item lifts the whole region to the configured full-screen
                // depth, which CompareRegionsByZIndex then uses for stacking.
                IPlayListEntry cur = this.GetCurrentItem();
                if (cur != null && cur.FullScreen)
                {
                    return Managers.Configuration.PlayerSettings.FullScreenZIndexWithOffset;
                }
                else
                {
                    return z;
                }
            }
            set { z = value; }
        }

        /// <summary>
        /// Get/Set Current Width
        /// </summary>
        [PrintToDebug]
        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        /// <summary>
        /// Get/Set Current Height
        /// </summary>
        [PrintToDebug]
        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        /// <summary>
        /// Get Current Name of region
        /// </summary>
        [PrintToDebug]
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Get Current Identifier of region
        /// </summary>
        [PrintToDebug]
        public string Identifier
        {
            get { return identifier; }
        }

        public bool Shutdown
        {
            get { return shutdown; }
        }

        /// <summary>
        /// Get/Set Current calendar
        /// </summary>
        [PrintToDebug]
        public ICalendar Calendar
        {
            get { return calendar; }
            set { calendar = value; }
        }

        /// <summary>
        /// Get/Set Current priority
        /// </summary>
        [PrintToDebug]
        public int Prio
        {
            get { return prio; }
            set { prio = value; }
        }

        /// <summary>
        /// Get/Set the current trigger-id associated with this region
        /// </summary>
        [PrintToDebug]
        public int TriggerId
        {
            get { return triggerId; }
            set { triggerId = value; }
        }

        /// <summary>
        /// Get/Set the current trigger action associated with this region
        /// </summary>
        [PrintToDebug]
        public TriggerActions TriggerAction
        {
            get { return triggerAction; }
            set { triggerAction = value; }
        }

        /// <summary>
        /// Get/Set whether the layout of the region has changed
        /// </summary>
        public bool LayoutHasChanged
        {
            get { return layoutChanged; }
            // Taken under lockEntries so that a resize request cannot interleave with the Maintain
            // block that clears the flag and re-prepares.
            set
            {
                lock (lockEntries)
                {
                    layoutChanged = value;
                }
            }
        }

        #region Internal Windows Specific

        /// <summary>
        /// Get/Set Current Settings for this region
        /// </summary>
        [PrintToDebug]
        public virtual IRegionDisplaySettings DisplaySettings
        {
            get { return rSettings; }
            set
            {
                rSettings = value;
            }
        }

        /// <summary>
        /// Get/Set the type of this region
        /// </summary>
        [PrintToDebug]
        public REGION_TYPES RegionType
        {
            get { return _regionType; }
            set { _regionType = value; }
        }
           
        #endregion


        /// <summary>
        /// Check to see if thie element should still be active. Called from play thread
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        public bool StillActive(IPlayListEntry entry)
        {
            // Checks run in order, and each runs only while the entry is still valid: region
            // visibility and trigger state, presence of the same prepared entry, condition
            // modules, and the play-until match. An active screensaver overrides all of them.
            if (entry == null) return false;
            var still = StillActive();
            if (still)
            {
                // Looks in Entries, so the entry must still be currently due. Matching also needs
                // the same Identifier, which a rebuilt booking replaces, since the prepared
                // Identifier is built from the booking text.
                var curentry = FindEntryById(entry);
                still = curentry != null && curentry.Identifier == entry.Identifier;
            }
            if (log.IsDebugEnabled && !still)
            {
                log.Debug(Name + " Entry " + entry.Id + " Is no longer valid due to not present");
            }
            if (still)
            {
                still = Managers.ModuleManager.RunConditionModules(entry);
                if (log.IsDebugEnabled && !still)
                {
                    log.Debug(Name + " Entry " + entry.Id + " Is no longer valid due to condition");
                }
            }
            // Only for entries built with a fixed end (looping videos or a lone image).
            // GetNextItem is asked again, and the entry stays valid only if that answer has the
            // same media, identifier and end tick. A moved segment end therefore ends playback. In
            // the round-robin case, this call also advances entryIndex.
            if (still && entry.PlayUntil > 0)
            {
                var now = GetNextItem(DateTime.Now, false);
                still = now != null && now.MediaIdentifier == entry.MediaIdentifier && now.Identifier == entry.Identifier && now.PlayUntil > 0 && now.PlayUntil == entry.PlayUntil;
                if (log.IsDebugEnabled && !still)
                {
                    log.Debug(Name + " Entry " + entry.Id + " is no longer valid due to special condition has changed");
                }
            }
            if (Managers.ScreenSaverActive)
            {
                still = false;
                if (log.IsDebugEnabled)
                {
                    log.Debug(Name + " Entry " + entry.Id + " is no longer valid due to screensaver");
                }
            }
            return still;
        }

        /// <summary>
        /// Matches by Id only, against the currently due prepared entries, including a background
        /// fallback.
        /// </summary>
        private IPlayListEntry FindEntryById(IPlayListEntry entry)
        {
            if (entry == null) return null;
            return Entries.Find(a => a.Id == entry.Id);
        }

        /// <summary>
        /// Check to see if thie element should still be active. Called from play thread
        /// </summary>
        /// <returns></returns>
        public bool StillActive()
        {
            // Hide regions disappear a configured delay after their trigger fires, and Show
            // regions disappear that delay after their trigger is off. Otherwise the region stays
            // visible only while at least one entry, which may be the background fallback, is due.
            var newTriggerState = Managers.TriggerManager.IsTriggered(this.TriggerId);
            if (newTriggerState != isTriggered)
            {
                // Resetting to MinValue makes the next matching branch schedule a fresh delay from
                // now.
                hideTimeout = DateTime.MinValue;
                isTriggered = newTriggerState;
            }
            if (isTriggered && TriggerAction == TriggerActions.Hide)
            {
                if (hideTimeout == DateTime.MinValue)
                {
                    hideTimeout = DateTime.Now.Add(Managers.Configuration.TriggerSettings.TriggerLayerHideDelay);
                }
                if (hideTimeout <= DateTime.Now)
                {
                    return false;
                }
            }
            else if (!isTriggered && TriggerAction == TriggerActions.Show)
            {
                if (hideTimeout == DateTime.MinValue)
                {
                    hideTimeout = DateTime.Now.Add(Managers.Configuration.TriggerSettings.TriggerLayerHideDelay);
                }
                if (hideTimeout <= DateTime.Now)
                {
                    return false;
                }
            }

            return Entries.Count > 0;
        }

        /// <summary>
        /// Sort on Region Name
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            if (obj is PlayerRegion)
            {
                var p = (PlayerRegion)obj;
                return p.Name.CompareTo(this.Name);
            }
            throw new Exception("Wrong type");
        }

        /// <summary>
        /// Non-null regions sort before nulls, and higher Z comes first, for example Z 5 before Z
        /// 3. Equal Z falls back to y.CompareTo(x), which for two PlayerRegions gives ascending
        /// names.
        /// </summary>
        public static int CompareRegionsByZIndex(IRegion x, IRegion y)
        {
            if (y == null)
            {
                if (x == null)
                {
                    // Both are null; reference equals, so equal in the sort order.
                    return 0;
                }

                // If x is not null...
                //
                return -1;   // ...Y is greater.
            }

            // If x is null and y is not null, y 
            // is greater. 
            if (x == null)
            {
                // ...X is greater.
                return 1;
            }

            // If we reach here, neither y nor x is null,
            // so we can do the comparison.
            var ret = y.Z.CompareTo(x.Z);
            if (ret != 0)
            {
                return ret;
            }
            return y.CompareTo(x);
        }
        /// <summary>
        /// Duplicates and nulls in the list are filtered by AddChannel; a null list throws.
        /// </summary>
        public void AddChannels(List<IChannel> channels)
        {
            foreach (var channel in channels)
            {
                AddChannel(channel);
            }
        }

        public void AddChannel(IChannel channel)
        {
            if (channel != null)
                if (!channels.ContainsKey(channel.Id))
                    channels.Add(channel.Id, channel);
        }

        public SortedList<int, IChannel> Channels
        {
            get { return channels; }
        }

        /// <summary>
        /// Picks the playlist layer whose LayerId equals this region's Id. If none matches, lp is
        /// left as it is, which after a consumed playlist is null, so Maintain drops all entries.
        /// </summary>
        public virtual void AddPlayList(IPlayList pl)
        {
            var lp = pl.PlayListEntries.Find(a => a.Layer.LayerId == Id);

            // the playlist and its flag are set together, so that the maintain thread takes both or neither
            lock (lockEntries)
            {
                if (lp != null)
                {
                    log.Debug(Name + " recieved playList. Entries.Count=" + lp.Bookings.Count);
                    this.lp = lp;
                }
                recievedPlayList = true;
            }
        }
        /// <summary>
        /// Returns the prepared copies (Entry), filtered by the booking's own segments (OrgEntry);
        /// GetNextItem filters by the prepared copy's segments instead.
        /// </summary>
        public virtual List<IPlayListEntry> Entries
        {
            get
            {
                lock (lockEntries)
                {
                    var now = DateTime.Now;
                    var effectiveEntries = entries.FindAll(a => a.IsReady &&
                                                                a.Entry.WaitTime <= now &&
                                                                a.OrgEntry.Segments.Exists(b => b.StartTime <= now &&
                                                                                                b.StopTime > now))
                                                        .Select(a => a.Entry)
                                                        .ToList();
                    if (effectiveEntries == null || effectiveEntries.Count == 0)
                    {
                        // With nothing due, a Background region offers its generated image until
                        // the next booking starts. For example, at 13:30 with a booking starting
                        // at 14:00, the fallback stops at 14:00. With no upcoming booking, First
                        // throws, the catch leaves MaxValue, and the fallback never ends.
                        if (this.RegionType == REGION_TYPES.Background && backgroundEntry != null)
                        {
                            effectiveEntries = new List<IPlayListEntry>();
                            DateTime workingStop = DateTime.MaxValue;
                            if (entries.Count > 0)
                            {
                                try
                                {
                                    workingStop = entries
                                        .FindAll(a => a.OrgEntry.Segments.Exists(b => b.StartTime >= DateTime.Now))
                                        .SelectMany(a => a.OrgEntry.Segments)
                                        .OrderBy(a => a.StartTime)
                                        .First().StartTime;
                                }
                                catch
                                {
                                }
                            }
                            // Mutates the single shared background entry, so every caller sees the
                            // stop time from the latest calculation.
                            this.backgroundEntry.Segments[0].StopTime = workingStop;
                            effectiveEntries.Add(backgroundEntry);
                        }
                        else
                        {
                            effectiveEntries = new List<IPlayListEntry>();
                        }
                    }

                    return effectiveEntries;
                }
            }
        }

        /// <summary>
        /// Gets the next item to play from the current list
        /// </summary>
        /// <param name="when"></param>
        /// <param name="print"></param>
        /// <returns></returns>
        public IPlayListEntry GetNextItem(DateTime when, bool print = true)
        {
            lock (lockEntries)
            {
                // empty entries calculated in first line
                var effectiveEntries = entries.FindAll(a =>
                // ready for use
                                                       a.IsReady &&
                // Fixed

                                                       a.Entry.WaitTime <= when &&
                                                       a.IsReady &&
                // time based
                                                       a.Entry.Segments.Exists(b => b.StartTime <= when &&
                                                                                    b.StopTime > when))
                                      .Select(a => a.Entry)
                                      .ToList();
                // Sorting keeps the round-robin order stable between calls while the due set stays
                // the same.
                if (effectiveEntries != null && effectiveEntries.Count > 0)
                {
                    effectiveEntries.Sort();
                    if (Managers.Configuration.PlayerSettings.UseVideoOnlyOptimization &&
                        effectiveEntries.All(a => a.IsLoopable))
                    {
                        if (print && log.IsDebugEnabled)
                        {
                            log.Debug("Load only videos. Make a looping playlist");
                        }
                        // all entries are videos, they should loop properly. Make one entry that ends when all video files
                        // are due to end

                        var end = effectiveEntries.SelectMany(a => a.Segments).Where(b => b.StartTime <= when && b.StopTime > when).OrderBy(c => c.StopTime).First();

                        var loopEntry = LORSADEX.Core.ObjFactory.CopyPlayListEntry(effectiveEntries[0]);
                        loopEntry.PlayUntil = end.StopTime.Ticks;

                        if (print && log.IsDebugEnabled)
                        {
                            log.Debug("The looping playlist contains " + effectiveEntries.Count + " videos and will play until " + loopEntry.PlayUntil);
                        }

                        // Only the first media file of each due entry is appended to the looping
                        // copy.
                        for (int i = 0; i < effectiveEntries.Count; i++)
                        {
                            loopEntry.AddMediaFile(effectiveEntries[i].MediaFiles[0]);
                        }
                        return loopEntry;
                    }
                    else if (effectiveEntries.Count == 1 && effectiveEntries[0].MediaType.Equals("Image", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // check if this is a static image that has no timeout and no other entries should be login. 
                        if (print && log.IsDebugEnabled)
                        {
                            log.Debug("Only one image item present. set duration to segment length");
                        }

                        // clone is the right thing to do here, we do not wish that next time someone askes for the same entry
                        // that it has a playuntil on the last time stamp the region was polled at
                        var oneEntry = LORSADEX.Core.ObjFactory.CopyPlayListEntry(effectiveEntries[0]);
                        // Only the entry's first media file is appended to the copy.
                        oneEntry.AddMediaFile(effectiveEntries[0].MediaFiles[0]);
                        if (effectiveEntries[0].PlayUntil > 0)
                        {
                            // the entry is playing until a certain event so we should keep it that way
                            oneEntry.PlayUntil = effectiveEntries[0].PlayUntil;
                        }
                        else
                        {
                            // this entry is the only one, then play to the end of its segment
                            var end = effectiveEntries.SelectMany(a => a.Segments).Where(b => b.StartTime <= when && b.StopTime > when).OrderBy(c => c.StopTime).First();

                            oneEntry.PlayUntil = end.StopTime.Ticks;
                        }

                        return oneEntry;
                    }
                    else
                    {
                        // Wraps when the cursor is past the end, which also happens when the due
                        // set shrinks. For example, with three entries and the cursor at 2, this
                        // returns item 2 and moves to 3, and the next call restarts at 0.
                        if (entryIndex >= effectiveEntries.Count)
                            entryIndex = 0;
                        return effectiveEntries[entryIndex++];
                    }
                }
                else
                {
                    // Same upcoming-booking stop calculation as in Entries, applied to the shared
                    // background entry.
                    if (this.RegionType == REGION_TYPES.Background && backgroundEntry != null)
                    {
                        DateTime workingStop = DateTime.MaxValue;
                        if (entries.Count > 0)
                        {
                            try
                            {
                                workingStop = entries
                                    .FindAll(a => a.OrgEntry.Segments.Exists(b => b.StartTime >= DateTime.Now))
                                    .SelectMany(a => a.OrgEntry.Segments)
                                    .OrderBy(a => a.StartTime)
                                    .First().StartTime;
                            }
                            catch
                            {
                            }
                        }
                        this.backgroundEntry.Segments[0].StopTime = workingStop;
                        return backgroundEntry;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Get the item that shoul be playing right now
        /// </summary>
        /// <returns></returns>
        public IPlayListEntry GetCurrentItem()
        {
            lock (lockEntries)
            {
                var when = DateTime.Now;
                var effectiveEntries = entries.FindAll(a =>
                // ready for use
                                                       a.IsReady &&
                // Fixed

                                                       a.Entry.WaitTime <= when &&
                                                       a.IsReady &&
                // time based
                                                       a.Entry.Segments.Exists(b => b.StartTime <= when &&
                                                                                    b.StopTime > when))
                                      .Select(a => a.Entry)
                                      .ToList();
                if (effectiveEntries != null && effectiveEntries.Count > 0)
                {
                    if (effectiveEntries.Count == 1)
                    {
                        return effectiveEntries[0];
                    }
                    // Sorting the same way as GetNextItem is needed so that entryIndex - 1 points
                    // at the entry it handed out.
                    effectiveEntries.Sort();
                    {
                        // GetNextItem has moved entryIndex past the entry it handed out
                        if (entryIndex > 0 && entryIndex <= effectiveEntries.Count)
                            return effectiveEntries[entryIndex - 1];
                    }
                }
                return null;
            }
        }


        /// <summary>
        /// Linear search matching by Id only; Identifier is ignored.
        /// </summary>
        private bool Contains(IPlayListEntry entry, List<IPlayListEntry> list)
        {
            foreach (var e in list)
            {
                if (e.Id == entry.Id) return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a synthetic image entry with one segment from now until DateTime.MaxValue, backed
        /// by a PNG in the region's back colour. Any failure, such as missing DisplaySettings or a
        /// file error, is logged and leaves backgroundEntry null, so no fallback is offered.
        /// </summary>
        public void SetupBackgroundRegion()
        {
            try
            {
                IPlayListEntry entry = new PlayListEntry();
                entry.Id = "42";
                entry.Order = 1;
                entry.DefaultDisplayTime = 10;
                entry.DefaultBreakTime = 300;
                entry.Segments.Add(new BookingSegment(DateTime.Now, DateTime.MaxValue));
                entry.Duration = new TimeSpan(1, 0, 0);
                MediaFile mf = new MediaFile();
                mf.Id = 1;
                // Hex RGB of the back colour, for example R 255, G 128, B 0 gives "FF8000", the
                // same text CreateBackgroundFile uses for the file name.
                mf.Identifier = DisplaySettings.BackColor.R.ToString("X2") + DisplaySettings.BackColor.G.ToString("X2") + DisplaySettings.BackColor.B.ToString("X2");
                mf.Duration = entry.Duration;
                mf.CustomBookingData = "";
                mf.CustomFileData = "";
                mf.Extension = ".png";
                mf.FileTypes = FILE_TYPES.MEDIA;
                mf.FileURL = CreateBackgroundFile(DisplaySettings.BackColor).FullName;
                mf.LastWriteTime = DateTime.Now;
                mf.Length = 10000;
                mf.MediaEncoding = "";
                mf.MediaType = "IMAGE";
                mf.IsOriginal = true;
                mf.Name = "Background.png";
                mf.Order = 1;
                entry.MediaFiles.Add(mf);

                entry.MediaExtensions.Add(new MediaExtension(".png"));
                entry.MediaExtension = ".png";
                entry.MediaType = "IMAGE";
                entry.MediaTypes.Add("IMAGE");
                this.backgroundEntry = entry;
            }
            catch (Exception e)
            {
                log.Warn("could not load background items " + e.Message);
                log.Warn("", e);
            }
        }

        /// <summary>
        /// Create a background image, 8x8 with the color as backgroun image and save as png in the conversioncache
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        private FileInfo CreateBackgroundFile(Color color)
        {
            var colorString = color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
            var bkgCacheFile = new FileInfo(Path.Combine(LORSADEX.Core.Managers.Configuration.DirectorySettings.GetFolder(FOLDERS.ConvCache).FullName, colorString + ".png"));
            // The outer check skips drawing when the file exists. The inner check, after Refresh,
            // runs under a lock shared by all regions, so two regions with the same colour do not
            // both write the file.
            if (!bkgCacheFile.Exists)
            {
                log.Info("Creating new background image for color: #" + colorString + " to path: " + bkgCacheFile);
                using (var bitmap = new Bitmap(8, 8, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                {
                    using (var g = Graphics.FromImage(bitmap))
                    {
                        using (var br = new SolidBrush(ColorTranslator.FromHtml("#" + colorString)))
                        {
                            var rectf = new RectangleF(0, 0, 8, 8);
                            g.FillRectangle(br, rectf);
                            lock (SaveBackgroundImageLock)
                            {
                                bkgCacheFile.Refresh();
                                if (!bkgCacheFile.Exists)
                                {
                                    bitmap.Save(bkgCacheFile.FullName, System.Drawing.Imaging.ImageFormat.Png);
                                    log.Info("Saved background imagefile for color " + colorString + " to disk: " + bkgCacheFile.FullName);
                                    bkgCacheFile.Refresh();
                                }
                            }
                        }
                    }
                }
            }
            return bkgCacheFile;
        }

        public override string ToString()
        {
            // Reads the Z getter, so the text shows the full-screen depth while such an item is
            // current; it needs DisplaySettings to be set.
            return X + ":" + Y + ":" + Width + ":" + Height + ":" + Z + ":" + DisplaySettings.ToString();
        }

        public string ToStringVerbose()
        {
            // The count comes from Entries, so it reflects only currently due items or the
            // background fallback, not the full list.
            return Name + " Entries=" + Entries.Count + " type=" + RegionType.ToString() + " Trigger=" + TriggerId + " " + ToString();
        }

        /// <summary>
        /// Static, so one lock serialises background image writes across every region instance.
        /// </summary>
        private static readonly object SaveBackgroundImageLock = new object();

        /// <summary>
        /// Pairs a booking (OrgEntry) with its prepared copy (Entry), whose media files are
        /// converted for the region. IsReady means Entry is usable, and MarkedForDelete means
        /// Maintain may remove it once no unready replacement with the same Id remains.
        /// </summary>
        public class RegionEntry : IComparable
        {
            private IRegion region;
            private ILog log = LogManager.GetLogger(typeof(RegionEntry));

            public RegionEntry(IPlayListEntry entry, IRegion region)
            {
                this.OrgEntry = entry;
                this.Id = entry.Id;
                // Booking text plus region Identifier, so the same booking gets distinct
                // identifiers in different regions.
                this.Identifier = entry.ToString() + region.Identifier;
                this.region = region;
                IsReady = false;
                MarkedForDelete = false;
            }


            public string Id { get; set; }
            public string Identifier { get; set; }
            public IPlayListEntry Entry { get; set; }
            public IPlayListEntry OrgEntry { get; set; }
            public bool IsReady { get; set; }
            public bool MarkedForDelete { get; set; }

            /// <summary>
            /// Marks the entry once no segment ends in the future; the mark is never cleared here.
            /// </summary>
            public void CheckObsolete()
            {
                if (!OrgEntry.Segments.Exists(a => a.StopTime > DateTime.Now))
                {
                    this.MarkedForDelete = true;
                }
            }
            /// <summary>
            /// Swaps in a new booking and, if already prepared, copies its fields onto the prepared
            /// entry, re-running media conversion through GetMediaFiles.
            /// </summary>
            public void UpdateEntry(IPlayListEntry newEntry)
            {
                this.OrgEntry = newEntry;
                if (IsReady && Entry != null)
                {
                    Entry.Identifier = newEntry.Identifier;
                    Entry.MediaIdentifier = newEntry.MediaIdentifier;
                    Entry.MediaFiles = GetMediaFiles(newEntry);
                    Entry.Order = newEntry.Order;
                    Entry.Mute = newEntry.Mute;
                    Entry.Duration = newEntry.Duration;
                    Entry.PlayUntil = newEntry.PlayUntil;
                    Entry.FullScreen = newEntry.FullScreen;
                    Entry.Segments.Clear();
                    Entry.Segments.AddRange(newEntry.Segments.ToArray());
                }
            }

            /// <summary>
            /// Only ever sets IsReady to true. A failed preparation leaves the entry unready, and
            /// Maintain tries again on its next pass.
            /// </summary>
            public void Prepare()
            {
                if (PreparePlayListEntry())
                {
                    IsReady = true;
                }
            }


            /// <summary>
            /// Orders by ShowId, then by booking Order; any other type, null included, throws.
            /// </summary>
            public int CompareTo(object obj)
            {
                if (obj is RegionEntry)
                {
                    var p = (RegionEntry)obj;
                    var ret = this.OrgEntry.ShowId.CompareTo(p.OrgEntry.ShowId);
                    if (ret == 0)
                    {
                        return this.OrgEntry.Order.CompareTo(p.OrgEntry.Order);
                    }
                    else
                    {
                        return ret;
                    }
                }
                else
                {
                    throw new Exception("Wrong type to compare");
                }
            }

            /// <summary>
            /// Prepares only bookings that still have a future segment, while the region is running
            /// and the booking reports Ready. It finds a viewer handler, converts the media, copies
            /// the booking with the converted files, and registers it as a feed. Any exception is
            /// swallowed and reported as not prepared.
            /// </summary>
            private bool PreparePlayListEntry()
            {
                bool success = false;

                // If this is a definition (rss) we dont want to prepare this
                if (OrgEntry.MediaTypes.Contains("DEFINITION"))
                {
                    this.MarkedForDelete = true;
                    return false;
                }
                try
                {
                    if (OrgEntry.Segments.Exists(a => a.StopTime > DateTime.Now) && !region.Shutdown && OrgEntry.Ready)
                    {
                        log.Debug(region.Name + string.Format(" Add entry {0}:{1}:{2}", OrgEntry.Id, OrgEntry.ShowId, OrgEntry.Segments.Count));
                        log.Debug(region.Name + " Find handler for entry");
                        IViewerPluginHandler plugin = Managers.ViewerManager.GetHandlerByPlayListEntry(OrgEntry);
                        if (plugin != null)
                        {
                            List<IMediaFile> newFiles = GetMediaFiles(OrgEntry);
                            // Null means no handler or a failed conversion, so the entry stays
                            // unready and is retried.
                            if (newFiles == null)
                            {
                                return false;
                            }
                            else
                            {

                                // if this is a feed we should register this file 
                                log.Debug("Create entry with converted files");
                                Entry = ObjFactory.CopyPlayListEntry(OrgEntry);
                                Entry.Identifier = OrgEntry.ToString() + Identifier;
                                Entry.MediaFiles = newFiles;

                                Managers.FeedManager.RegisterFeed(Entry, plugin);
                                success = true;
                            }
                        }
                        else
                        {
                            log.Debug(region.Name + string.Format(" No suitable handler found for entry {0}:{1}:{2}", OrgEntry.Id, OrgEntry.ShowId, OrgEntry.Segments.Count));
                        }
                    }
                }
                catch { }
                return success;
            }


            /// <summary>
            /// Returns the files to play: converted results where the handler reports a conversion
            /// and image conversion is enabled, otherwise deserialised copies of the originals. It
            /// returns null when no handler exists or any conversion fails. If the region shuts
            /// down mid-loop, the files gathered so far are returned.
            /// </summary>
            private List<IMediaFile> GetMediaFiles(IPlayListEntry entry)
            {
                log.Debug(region.Name + " Find handler for entry");
                IViewerPluginHandler plugin = Managers.ViewerManager.GetHandlerByPlayListEntry(entry);
                if (plugin == null)
                {
                    return null;
                }
                log.Debug(region.Name + "Found handler " + plugin.Name);
                var orgFiles = new List<IMediaFile>();
                foreach (var file in entry.MediaFiles)
                {
                    // Rewrites each booking media file's URL to a full path on the booking's own
                    // objects before sorting.
                    file.FileURL = new FileInfo(file.FileURL).FullName;
                    orgFiles.Add(file);
                }

                // make sure we are sorted
                log.Debug(region.Name + " Sort mediafiles");
                orgFiles.Sort();
                log.Debug(region.Name + " Convert mediafiles to fit region");
                List<IMediaFile> newFiles = new List<IMediaFile>();
                for (int i = 0; i < orgFiles.Count && !region.Shutdown; i++)
                {
                    log.Debug(region.Name + " Check conversion for media file " + orgFiles[i].FileURL);
                    IConvertInfo info = plugin.ConvertMedia(orgFiles[i]);
                    if (info != null && Constants.ConvertImages && !region.Shutdown)
                    {
                        IRegionDisplaySettings ds = region.DisplaySettings;
                        // Full-screen bookings are converted to the screen rectangle from the
                        // region settings, keeping the region's colour, alpha, opacity and fit
                        // options.
                        if (entry.FullScreen)
                        {
                            // get the full screen size for display
                            ds = new RegionDisplaySettings();
                            ds.Alpha = region.DisplaySettings.Alpha;
                            ds.BackColor = region.DisplaySettings.BackColor;
                            ds.Configuration = region.DisplaySettings.Configuration;
                            ds.FitMode = region.DisplaySettings.FitMode;
                            ds.Opacity = region.DisplaySettings.Opacity;
                            ds.TransparencyColor = region.DisplaySettings.TransparencyColor;
                            ds.X = region.DisplaySettings.ScreenX;
                            ds.Y = region.DisplaySettings.ScreenY;
                            ds.Width = region.DisplaySettings.ScreenWidth;
                            ds.Height = region.DisplaySettings.ScreenHeight;
                        }
                        log.Debug(region.Name + " Media file needs conversion. Convert....");
                        // One source file can yield several converted files, and all of them are
                        // added in order.
                        List<IMediaFile> convResult = Managers.ConvertManager.Convert(orgFiles[i], info, ds);
                        if (convResult == null)
                        {
                            log.Warn("Convert failed for file " + orgFiles[i].FileURL + ". Retry later");
                            // set not ready so we try again at a latere date
                            return null;
                        }

                        log.Debug(region.Name + " Add converted media files");
                        foreach (var p in convResult)
                        {
                            log.Debug(region.Name + " Adding meda file " + p.FileURL);
                            newFiles.Add(p);
                        }
                    }
                    else
                    {
                        log.Debug(region.Name + " No conversion needed. Add medafile to playlist");
                        // Serialising and recreating gives the prepared entry its own media file
                        // object, separate from the booking's.
                        newFiles.Add(ObjFactory.CreateMediaFile(orgFiles[i].Serialize()));
                    }
                }
                return newFiles;
            }

        }
    }
}
