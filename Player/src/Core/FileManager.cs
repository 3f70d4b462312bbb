/*
 * Keeps the media files a player needs on local disk in step with the registered playlist,
 * downloads the missing ones in the background and deletes obsolete ones. Register builds
 * FileEntry objects from playlist segments or single items, and each entry checks the disk to set
 * its starting Status. After Init has supplied configuration and connection, Start runs a loop
 * that about once a second advances downloads, queues missing entries and cleans old files. The
 * entry list, queue and slot map are shared with pool threads running DownloadFile and with
 * callers of Register, and are guarded by the static LOCK string.
 */
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using Player.src.Configuration;
using System.ServiceModel;
using LorvoDex;
using LorvoDex.Messages;
using System.IO;
using SolriTro.Connection;
using LorvoDex.Entities;
using SolriTro.Tools;
using log4net;
using LORSADEX.Core;
using LORSADEX.Configuration;

namespace Player.src.Core
{
    /// <summary>
    /// Manages downloads and ensures that all required files are downloaded
    /// </summary>
    public class FileManager : IFileManager
    {
        private ILog log = LogManager.GetLogger(typeof(FileManager));

        /// <summary>
        /// Static string used as the monitor for entries, downloadQueue and currentDownloads in
        /// Register, ManageDownloadQueue, ManageDownloads and CleanFiles.
        /// </summary>
        private static string LOCK = "LOCK";

        /// <summary>
        /// Backing field for Instance; created lazily on first access.
        /// </summary>
        private static FileManager fileManager = null;

        private IPlayerConfiguration conf;

        /// <summary>
        /// Starts at MinValue so the first CleanFiles pass runs as soon as a playlist has been
        /// registered.
        /// </summary>
        private DateTime cleanFilesNextRun = DateTime.MinValue;

        private Connection connection;

        private TimeSpan cleanFilesInterval = new TimeSpan(0, 5, 0);

        /// <summary>
        /// Lower bound of 30 s between two CleanFiles passes.
        /// </summary>
        private TimeSpan minCleanFilesInterval = new TimeSpan(0, 0, 30);

        /// <summary>
        /// Set by the playlist overload of Register; until then CleanFiles does nothing, so the
        /// media folder is not purged before the entries reflect a real playlist.
        /// </summary>
        private bool hasLatestPlayList = false;

        private Thread runThread;

        /// <summary>
        /// Cleared by Stop; read by the Run loop, by WaitUntil and by the read loop in
        /// DownloadFile, which aborts when it turns false.
        /// </summary>
        private bool run = true;

        /// <summary>
        /// Maximum number of concurrent downloads; with 1, a new download starts only when
        /// currentDownloads is empty.
        /// </summary>
        private int downloadThreadPoolCount = 1;

        private List<LorvoDex.Entities.MediaBookingDTO> playListEntries;

        /// <summary>
        /// Every file entry currently required; DownloadFile looks up its identifier here to decide
        /// whether to keep streaming, and CleanFiles keeps any media file listed here.
        /// </summary>
        private List<FileEntry> entries;

        /// <summary>
        /// Entries marked PENDING_DOWNLOAD and waiting for a free slot; among those whose NextTry
        /// has passed, the earliest in the list starts first.
        /// </summary>
        private List<FileEntry> downloadQueue;

        /// <summary>
        /// Slots of running downloads keyed by Identifier; an entry stays here until
        /// ManageDownloads sees its status leave DOWNLOADING.
        /// </summary>
        private Dictionary<string, FileEntry> currentDownloads;

        #region Constructor and Init

        /// <summary>
        /// Private so the only instance comes from Instance.
        /// </summary>
        private FileManager()
        {
            this.entries = new List<FileEntry>();
            this.playListEntries = new List<MediaBookingDTO>();
            this.downloadQueue = new List<FileEntry>();
            this.currentDownloads = new Dictionary<String, FileEntry>();
        }

        public static FileManager Instance
        {
            get
            {
                if (fileManager == null)
                {
                    fileManager = new FileManager();
                }
                return fileManager;
            }
        }

        #endregion

        #region IFileManager members

        /// <summary>
        /// Replaces the whole entry set with the media items of all segments. The validity window
        /// runs from the first segment's StartTime to the last segment's EndTime; for an empty list
        /// it runs from midnight today to midnight tomorrow, and entries and queue simply end up
        /// empty.
        /// </summary>
        public void Register(List<PlaylistSegmentDTO> playlist)
        {
            lock (LOCK)
            {
                List<MediaBookingDTO> playListMediaBookings = new List<MediaBookingDTO>();
                DateTime validFrom = DateTime.Today;
                DateTime validTo = DateTime.Today.AddDays(1);
                if (playlist.Count > 0)
                {
                    validFrom = playlist.First().StartTime;
                    validTo = playlist.Last().EndTime;
                }
                //build list of all media bookings of all playlists
                foreach (PlaylistSegmentDTO pl in playlist)
                {
                    foreach (PlaylistLayerDTO layer in pl.playlistLayers)
                    {
                        foreach (MediaBookingDTO mb in layer.MediaBookings)
                        {
                            // Deduplicates bookings by ID, so a booking that appears in several
                            // layers or segments is processed once.
                            if (!playListMediaBookings.Exists(a => a.ID == mb.ID))
                            {
                                playListMediaBookings.Add(mb);
                            }
                        }
                    }
                }
                // Clearing first drops every item absent from the new playlist: a running download
                // of such an item aborts at its next chunk, and stale queue entries are never
                // started.
                entries.Clear();
                downloadQueue.Clear();
                foreach (MediaBookingDTO mb in playListMediaBookings)
                {
                    foreach (MediaBookingElementDTO mbe in mb.MediaBookingElements)
                    {
                        MediaItemDTO mif = mbe.MediaItem;
                        // Because entries was just cleared, a match here only means the same media
                        // item appeared earlier in this playlist; the first entry and its window
                        // are kept and only its file is touched.
                        FileEntry fileEntry = entries.Find(a => a.Identifier == mif.BaseDetail.Identifier);
                        if (fileEntry == null)
                        {
                            // Each new FileEntry re-checks the disk in its constructor, so a file
                            // already present with the right size starts as OK and is not
                            // downloaded again.
                            FileEntry entry = new FileEntry(mif.BaseDetail.Identifier, mif, validFrom, validTo);
                            entries.Add(entry);
                        }
                        else
                        {
                            RefreshLastWriteTime(fileEntry);
                        }
                    }
                }
                this.playListEntries = playListMediaBookings;
                hasLatestPlayList = true;
            }
        }

        /// <summary>
        /// Adds one item without clearing others; called from the feed manager's thread, hence the
        /// lock.
        /// </summary>
        public void Register(MediaItemDTO item, DateTime start, DateTime stop)
        {
            // called from the feed manager's thread while this one's thread walks the entries
            lock (LOCK)
            {
                FileEntry fileEntry = entries.Find(a => a.Identifier == item.BaseDetail.Identifier);
                if (fileEntry == null)
                {
                    FileEntry entry = new FileEntry(item.BaseDetail.Identifier, item, start, stop);
                    entries.Add(entry);
                }
                else
                {
                    // An existing entry keeps its Status; only its window is moved and its file
                    // touched.
                    fileEntry.ValidFrom = start;
                    fileEntry.ValidTo = stop;
                    RefreshLastWriteTime(fileEntry);
                }
            }
        }   

        /// <summary>
        /// Init must have been called first, because Run reads conf and connection.
        /// </summary>
        public void Start()
        {
            this.runThread = new Thread(Run);
            this.runThread.Start();
        }

        /// <summary>
        /// Clears run, then polls every 10 ms for up to 2 s for the thread to exit; since WaitUntil
        /// checks run every 250 ms, a loop not stuck in a call normally ends in time. Calling this
        /// before Start skips both checks because runThread is null.
        /// </summary>
        public void Stop()
        {
            this.run = false;
            DateTime waitTime = DateTime.Now.AddSeconds(2);
            while (this.runThread != null && this.runThread.IsAlive && DateTime.Now < waitTime)
            {
                Thread.Sleep(10);
            }
            if (this.runThread != null && this.runThread.IsAlive)
            {
                this.runThread.Abort();
            }
        }

        public void Init(IPlayerConfiguration conf, Connection connection)
        {
            this.conf = conf;
            this.connection = connection;
        }

        public bool IsDownloading()
        {
            // Also counts finished downloads whose slot the next ManageDownloads pass has not yet
            // freed.
            return currentDownloads.Count > 0;
        }

        #endregion

        /// <summary>
        /// Empties the temp folder once unless KeepTempData is set. The order in each pass matters:
        /// ManageDownloads frees finished slots and starts queued entries, ManageDownloadQueue then
        /// queues newly missing ones for the next pass, and CleanFiles runs last. An exception is
        /// logged and the loop carries on.
        /// </summary>
        private void Run()
        {
            TimeSpan sleep = new TimeSpan(0, 0, 0, 1);

            if (!conf.PlayerSettings.KeepTempData)
            {
                log.Info("Clear temp folder");
                this.CleanTemp();
            }
            while (run)
            {
                try
                {
                    this.ManageDownloads();                 
                    this.ManageDownloadQueue();
                    this.CleanFiles();
                }
                catch (Exception e)
                {
                    log.Warn("Failed to execute command ");
                    log.Warn("", e);
                }
                // Sleeps about one second in 250 ms steps so that Stop is noticed quickly.
                WaitUntil(DateTime.Now.Add(sleep));
            }
        }

        /// <summary>
        /// Check for new downloads and validate already available local files
        /// </summary>
        private void ManageDownloadQueue()
        {
            // Only UNKNOWN and MISSING entries are queued; switching them to PENDING_DOWNLOAD
            // keeps later passes from adding them twice. OK entries get their file timestamp
            // refreshed (throttled), so that once an item is dropped, CleanFiles counts
            // FileKeepTime from its last use.
            lock (LOCK)
            {
                foreach (FileEntry fEntry in entries)
                {
                    if (fEntry.Status == Status.UNKNOWN || fEntry.Status == Status.MISSING)
                    {
                        fEntry.Status = Status.PENDING_DOWNLOAD;
                        downloadQueue.Add(fEntry);
                    }
                    else if (fEntry.Status == Status.OK)
                    {
                        RefreshLastWriteTime(fEntry);
                    }
                }
            }
        }

        /// <summary>
        /// Check ongoing downloads
        /// </summary>
        private void ManageDownloads()
        {
            // Works in two phases under the lock: first it frees the slots of downloads that have
            // ended, then it fills free slots from the queue.
            lock (LOCK)
            {
                List<FileEntry> remove = new List<FileEntry>();
                foreach (FileEntry fEntry in currentDownloads.Values)
                {
                    // DownloadFile finishes with OK, ABORT or MISSING, so any of these releases
                    // the slot; DOWNLOADING keeps it.
                    if (fEntry.Status == Status.OK || fEntry.Status == Status.ABORT || fEntry.Status == Status.UNKNOWN || fEntry.Status == Status.MISSING || fEntry.Status == Status.PENDING_DOWNLOAD)
                    {
                        if (log.IsDebugEnabled && fEntry.FileInfo != null)
                        {
                            log.Debug("Remove " + fEntry.FileInfo.Name + " from download list");
                        }
                        remove.Add(fEntry);
                        if (fEntry.Status == Status.UNKNOWN || fEntry.Status == Status.MISSING)
                        {
                            if (fEntry.FileInfo != null)
                            {
                                log.Warn("did not find file " + fEntry.FileInfo.Name + ". Try again in " + (conf.PlayerSettings.DownloadRetryTimeout.TotalSeconds) + " seconds");
                            }
                            // The failed entry gets requeued by ManageDownloadQueue, but the start
                            // loop skips it until NextTry. Example: with a 60 s timeout, a failure
                            // at time t makes it eligible at t+60 s.
                            fEntry.NextTry = DateTime.Now.Add(conf.PlayerSettings.DownloadRetryTimeout);
                        }
                    }

                }
                // Removal happens after enumeration because changing a Dictionary while
                // enumerating its Values throws.
                foreach (FileEntry fEntry in remove)
                {
                    currentDownloads.Remove(fEntry.Identifier);
                }

                // Starts downloads only while a slot is free, work is queued and the connection
                // reports OK; otherwise entries wait for a later pass.
                while ((currentDownloads.Count < downloadThreadPoolCount) && downloadQueue.Count > 0 && connection.Status.OK)
                {
                    // Takes the first queued entry whose retry time has passed; if none is due,
                    // the loop stops instead of spinning.
                    FileEntry fEntry = downloadQueue.Find(a => a.NextTry <= DateTime.Now);
                    if(fEntry == null){
                        break;
                    }
                    // The transfer settings decide from the file size whether it may be fetched
                    // now; a refused entry stays queued with a later NextTry, so the next Find
                    // moves on to another candidate.
                    if (conf.FileTransferSettings.DownloadFile(fEntry.MediaFile.Size))
                    {
                        downloadQueue.Remove(fEntry);
                        // Status and slot are set under the lock before the worker is queued, so
                        // the next pass sees DOWNLOADING and does not free the slot early.
                        fEntry.Status = Status.DOWNLOADING;
                        currentDownloads.Add(fEntry.Identifier, fEntry);                        
                        ThreadPool.QueueUserWorkItem(new WaitCallback(DownloadFile), fEntry);
                    }
                    else
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.Debug("File " + fEntry.MediaFile.Name + " is to big (" + fEntry.MediaFile.Size + ") to be downloaded now. retry later ");
                        }
                        fEntry.NextTry = DateTime.Now.Add(conf.PlayerSettings.DownloadRetryTimeout);
                    }

                }
            }
        }

        /// <summary>
        /// Download the specified file
        /// </summary>
        /// <param name="state">FileEntry</param>
        private void DownloadFile(object state)
        {
            // Runs on a pool thread outside LOCK. It streams the file into a uniquely named .tmp
            // file in the media folder and moves it to the final path only if the byte count
            // matches the expected size. Its last step is to publish the outcome in fe.Status,
            // which ManageDownloads reads.
            FileEntry fe = (FileEntry)state;
            DateTime start = DateTime.Now;
            long ticks = start.Ticks;
            long bytesRead = 0;
            Status status = Status.DOWNLOADING;
            DownloadResponseMessage downloadResponse = null;
            // A GUID name keeps concurrent downloads apart and never matches an entry's path, so a
            // leftover temp file is later removed by CleanFiles after FileKeepTime.
            FileInfo tmpFile = new FileInfo(Path.Combine(conf.DirectorySettings.GetFolder(FOLDERS.Media).FullName,Guid.NewGuid().ToString() +".tmp"));

            try
            {
                if (fe.FileInfo != null)
                {
                    downloadResponse = connection.FileServices.DownloadMediaItem(new DownloadStreamMessage(this.connection.UserToken, fe.MediaFile.BaseDetail.Identifier));
                    using (FileStream fileStream = new FileStream(tmpFile.FullName, FileMode.Create, FileAccess.Write))
                    {
                        Stream downloadStream = downloadResponse.stream;
                        try
                        {
                            if (downloadStream != null)
                            {
                                log.Debug("Download file " + fe.FileInfo.FullName + " size=" + (fe.MediaFile.Size / 1024).ToString("0"));
                                int bufferSize = 4096;
                                Byte[] byteBuffer = new Byte[bufferSize];
                                int read = 0;
                                // Reads in 4 KB chunks until the stream ends or the download has
                                // been aborted.
                                while ((read = downloadResponse.stream.Read(byteBuffer, 0, bufferSize)) > 0 && status != Status.ABORT)
                                {
                                    bytesRead = bytesRead + read;
                                    fileStream.Write(byteBuffer, 0, read);
                                    // The lookup uses the identifier rather than the object
                                    // because Register replaces entries with new objects; if the
                                    // item is no longer required or Stop has been called, the
                                    // download aborts.
                                    if (run && entries.Exists(a => a.Identifier == fe.Identifier))
                                    {
                                        continue;
                                    }
                                    log.Info("File " + fe.FileInfo.Name + " no longer required on player. Abort download");
                                    status = Status.ABORT;
                                }
                            }
                            else
                            {
                                log.Warn("File " + fe.FileInfo.Name + " is missing on server. Aborting");
                                // A null stream counts as ABORT, so the error handler below does
                                // not turn it into MISSING.
                                status = Status.ABORT;
                            }
                        }
                        finally
                        {
                            if (downloadStream != null)
                            {
                                downloadStream.Dispose();
                            }
                        }
                        try
                        {
                            downloadResponse.stream.Close();
                            downloadResponse.stream.Dispose();
                        }
                        catch { 
                        
                        }
                        log.Debug("Streaming completed, size: " + fileStream.Length);
                        fileStream.Close();
                        fileStream.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                try
                {
                    log.Warn("Failed to download file. Will retry later orgName=" + fe.MediaFile.Name + " FileName=" + fe.Identifier + " id=" + fe.MediaFile.ID);
                }
                catch { 
                
                }
                log.Warn("", e);
                // Any exception while fetching or writing marks the entry MISSING; ManageDownloads
                // then schedules a retry after DownloadRetryTimeout.
                status = Status.MISSING;

                //retry later...
            }
            if (downloadResponse != null)
            {
                try
                {
                    downloadResponse.stream.Close();
                }
                catch { 
                
                }
            }

            //if download is complete, move the downloaded temp file to the real file
            if (bytesRead == fe.MediaFile.Size && status != Status.ABORT && fe.FileInfo!=null)
            {              
                fe.FileInfo.Refresh();
                if (fe.FileInfo.Exists) {
                    fe.FileInfo.Delete();
                }
                tmpFile.MoveTo(fe.FileInfo.FullName);
                
                this.RefreshLastWriteTime(fe);
                status = Status.OK;
                log.Info("File " + fe.FileInfo.FullName + " downloaded in " + (new TimeSpan(DateTime.Now.Ticks - ticks).TotalSeconds.ToString("0.00")) + "s");
            }
            else
            {
                // Non-aborted failures become MISSING and are retried; aborted ones stay ABORT,
                // and ManageDownloadQueue does not requeue ABORT entries.
                tmpFile.Delete();
                if (status != Status.ABORT)
                {
                    status = Status.MISSING;
                }
            }
            // Set only after the file has been moved, so OK is seen only once the file is at its
            // final path.
            fe.Status = status;   
        }

        /// <summary>
        /// check if the specifie file is available
        /// </summary>
        /// <param name="item">Mediaitem</param>
        /// <returns>true if file is available</returns>
        public Boolean Ready(MediaItemDTO item)
        {
            // Requires an entry with a file on disk; entries without a FileInfo, such as URL items
            // or items of size 0, report false here even though their Status is OK.
            FileEntry fEntry = entries.Find(a => a.Identifier == item.BaseDetail.Identifier);
            return fEntry != null && fEntry.FileInfo != null && fEntry.FileInfo.Exists;
        }

        /// <summary>
        /// Check if all files of a media booking are ready
        /// </summary>
        /// <param name="mediaBooking">Mediabooking to check</param>
        /// <returns>true if all files of the mediabooking are available</returns>
        public Boolean Ready(MediaBookingDTO mediaBooking)
        {
            // Stops at the first element that is not ready; a booking with no elements counts as
            // ready.
            Boolean ready = true;
            foreach (MediaBookingElementDTO mbe in mediaBooking.MediaBookingElements)
            {
                if (!Ready(mbe.MediaItem))
                {
                    ready = false;
                    break;
                }
            }
            return ready;
        }

        /// <summary>
        /// update last write of file. will do it only once every 10 mins
        /// </summary>
        /// <param name="fEntry">File to refresh</param>
        private void RefreshLastWriteTime(FileEntry fEntry)
        {
            // Touches the disk file at most once per 10 minutes per entry, judged by the entry's
            // LastWriteTime. That value starts at construction time, so a new entry's file is
            // first touched 10 minutes later. Errors are ignored, but the entry's time has already
            // advanced, so the next attempt comes 10 minutes later.
            if (fEntry.FileInfo != null)
            {
                if ((fEntry.LastWriteTime.Add(new TimeSpan(0, 10, 0)) < DateTime.Now))
                {
                    try
                    {
                        fEntry.LastWriteTime = DateTime.Now;
                        fEntry.FileInfo.LastWriteTime = DateTime.Now;
                        fEntry.FileInfo.Refresh();
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Remove all files and subdirectories from the temp directory
        /// </summary>
        private void CleanTemp()
        {
            // A cutoff of MaxValue is later than any file time, so every file and subfolder in
            // temp goes; the temp folder itself is kept because removeDir is false.
            try
            {
                DirectoryInfo tempDir = conf.DirectorySettings.GetFolder(FOLDERS.Temp);
                this.CleanDirectory(tempDir, false, DateTime.MaxValue);
            }
            catch (Exception e)
            {
                log.Warn("Failed to empty temp directory", e);
            }
        }

        /// <summary>
        /// Clean directory and subdirectories if directory is older than specified minAge
        /// </summary>
        /// <param name="tempDir">Directory to clean</param>
        /// <param name="minAge">Delete all directories and files in directory that are older than this</param>
        private void CleanDirectory(DirectoryInfo tempDir, Boolean removeDir, DateTime minAge){
            // minAge is a cutoff timestamp, not a duration. Files written before it are deleted.
            // Subfolders are entered if written before it or holding no direct files, and are
            // removed only if empty afterwards. Example: with the cutoff at now minus 1 h, a 2 h
            // old file is deleted, while a subfolder written 10 minutes ago that holds files is
            // left untouched.
            foreach (FileInfo fi in tempDir.GetFiles())
            {
                if (fi.LastWriteTime < minAge)
                {
                    try
                    {
                        log.Debug("Remove file " + fi.Name + " with lastWriteTime " + fi.LastWriteTime + " fullName=" + fi.FullName);
                        Files.DeleteFileSystemInfo(fi, false);    // Delete
                    }
                    catch (Exception e)
                    {
                        log.Warn("Failed to delete temp file " + fi.Name);
                        log.Warn("",e);
                    }
                }
            }
            foreach (DirectoryInfo subDir in tempDir.GetDirectories())
            {
                // Folders without direct files are entered even when recent, so empty folder trees
                // get removed.
                if (subDir.LastWriteTime < minAge || subDir.GetFiles().Length == 0)
                {
                    log.Debug("Try and remove folder " + subDir.Name + " with LastAccessTime " + subDir.LastAccessTime);
                    CleanDirectory(subDir, true, minAge);
                }
            }
            tempDir.Refresh();

            // Only subfolders are ever passed removeDir true, so the top folder survives.
            if(removeDir && tempDir.GetFiles().Length==0 && tempDir.GetDirectories().Length==0){
                try
                {
                    log.Debug("Remove directory " + tempDir.FullName);
                    Files.DeleteFileSystemInfo(tempDir, false);    // Delete
                }
                catch (Exception e)
                {
                    log.Warn("Failed to delete temp directory " + tempDir.Name);
                    log.Warn("",e);
                }
            }
        }

        /// <summary>
        /// Check if a file directory and subdirectories is older than minAge and empty directories. Delete them if they are
        /// </summary>
        private void CleanFiles()
        {
            // Runs only after a playlist has been registered and once the scheduled time has come.
            // Under the lock, media files not referenced by any entry and unchanged for
            // FileKeepTime are deleted, together with their converted copies in ConvCache. Temp is
            // then cleaned outside the lock with a cutoff of now minus TempFileKeepTime.
            if (hasLatestPlayList && cleanFilesNextRun <= DateTime.Now)
            {
                log.Info("Remove obsolete files from media and convcache");
                Dictionary<string, FileInfo> currentMidFiles = new Dictionary<string, FileInfo>();
                List<FileInfo> lRemove = new List<FileInfo>();
                lock (LOCK)
                {
                    //Step 1
                    //remove all files in media directory that are not part of current playlist and that have old last write time
                    foreach (FileEntry fe in entries)
                    {
                        if (fe.FileInfo != null)
                        {
                            // Paths are built from unique identifiers, so keys do not repeat here;
                            // a repeat would make Add throw, and Run would log the failed pass.
                            currentMidFiles.Add(fe.FileInfo.FullName, fe.FileInfo);
                        }
                    }
                    foreach (FileInfo fi in conf.DirectorySettings.GetFolder(FOLDERS.Media).GetFiles())
                    {
                        if (!currentMidFiles.ContainsKey(fi.FullName))
                        {
                            if ((fi.LastWriteTime.Add(conf.PlayerSettings.FileKeepTime)) <= DateTime.Now)
                            {
                                //delete file
                                log.Info("Mark file " + fi.Name + " for delete");
                                lRemove.Add(fi);
                            }
                        }
                    }
                    foreach (FileInfo removeFile in lRemove)
                    {
                        //Step 2
                        //remove all files in cache directory with same name+_
                        log.Info("Delete " + removeFile.Name + " and check convcache for converted files to delete");
                        // Strips the extension and appends an underscore to find converted copies.
                        // Example: "abc.mp4" gives "abc_", which matches "abc_*.*" in ConvCache.
                        String namePart = removeFile.Name.Substring(0, removeFile.Name.IndexOf(removeFile.Extension)) + "_";

                        foreach (FileInfo cfi in conf.DirectorySettings.GetFolder(FOLDERS.ConvCache).GetFiles(namePart + "*.*"))
                        {

                            log.Debug("Delete " + cfi.Name);
                            Files.DeleteFileSystemInfo(cfi, false);
                        }
                        //remove file
                        Files.DeleteFileSystemInfo(removeFile, false);
                    }
                }

                log.Info("Clear temp folder");
                log.Debug("Clean all files and folders in temp that are older than " + (DateTime.Now.Subtract(conf.PlayerSettings.TempFileKeepTime)));
                DirectoryInfo tempDir = conf.DirectorySettings.GetFolder(FOLDERS.Temp);
                this.CleanDirectory(tempDir, false, DateTime.Now.Subtract(conf.PlayerSettings.TempFileKeepTime));

                //do not clean more often than make sense with TempFiles or 0.5 minutes
                this.cleanFilesNextRun = DateTime.Now.AddSeconds(Math.Max(Math.Min(new TimeSpan(0, 1, 0).TotalSeconds, conf.PlayerSettings.TempFileKeepTime.TotalSeconds), minCleanFilesInterval.TotalSeconds));
            }
        }

        /// <summary>
        /// Wait until the specied time. Check run regulary
        /// </summary>
        private void WaitUntil(DateTime dateTime)
        {
            // Returns early when run is cleared, so shutdown waits at most about 250 ms here.
            while (DateTime.Now < dateTime && run)
            {
                Thread.Sleep(250);
            }
        }
    }

    /// <summary>
    /// One required media item. The constructor decides its starting Status from the disk: items
    /// needing no file are OK at once, a file of the expected length is OK, and anything else is
    /// deleted and marked MISSING for download. The path is the media folder plus Identifier plus
    /// the item's extension, resolved through PlayerConfiguration.Instance rather than through the
    /// manager's conf.
    /// </summary>
    class FileEntry
    {
        private ILog log = LogManager.GetLogger(typeof(FileEntry));

        public FileEntry(String entryId, MediaItemDTO mediaFile, DateTime validFrom, DateTime validTo)
        {
            this.LastWriteTime = DateTime.Now;
            this.EntryId = entryId;
            this.MediaFile = mediaFile;
            this.ValidFrom = validFrom;
            this.ValidTo = validTo;
            this.Status = Status.UNKNOWN;
            // MinValue makes a new entry eligible for download at once.
            this.NextTry = DateTime.MinValue;
            this.Identifier = mediaFile.BaseDetail.Identifier;

            if (log.IsDebugEnabled)
            {
                log.Debug("FileEntry " + this.ToString());
            }
            // Items of size 0 (empty RSS included) or with media code URL get no FileInfo, so they
            // are never queued or downloaded.
            if (this.MediaFile.Size == 0 || this.MediaFile.MediaType.MediaCode == "URL" || (this.MediaFile.MediaType.MediaCode == "RSS" && this.MediaFile.Size == 0))
            {
                //URLs, or RSS files with empty content have no media file...
                if (log.IsDebugEnabled)
                {
                    log.Debug("FileEntry has no Media File. Set to OK " + this.ToString());
                }
                this.Status = Status.OK;
                return;
            }

            this.FileInfo = new FileInfo(Path.Combine(PlayerConfiguration.Instance.DirectorySettings.GetFolder(FOLDERS.Media).FullName, this.Identifier.ToString()+ this.MediaFile.Extension));
            // Length is the only check. Example: expected 5000 bytes but 4096 on disk, so the file
            // is deleted and the entry becomes MISSING.
            if (this.FileInfo.Exists && this.FileInfo.Length == this.MediaFile.Size)
            {
                if (log.IsDebugEnabled)
                {
                    log.Debug("FileEntry has media file and it´s already on disk. Set to OK " + this.ToString());
                }
                this.Status = Status.OK;
                return;
            }

            if (log.IsDebugEnabled)
            {
                log.Debug("FileEntry is missing media file or size is not correct. Schedule for downloading. " + this.ToString());
            }

            if (this.FileInfo.Exists)
            {
                // Removing the wrong-sized file makes the later download start clean; Refresh
                // updates the cached Exists flag.
                this.FileInfo.Delete();
                this.FileInfo.Refresh();
            }
            this.Status = Status.MISSING;
        }

        public override string ToString()
        {
            if (this.FileInfo != null && this.FileInfo.Exists)
            {
                try
                {
                    // If reading the file length throws, for example because the file vanished
                    // after the Exists check, the N/A form below is returned.
                    return this.MediaFile.Name + " FileInfo:" + this.FileInfo.Exists + "," + this.FileInfo.Length + " MFile:" + this.MediaFile.Size + "," + this.MediaFile.MediaType.MediaCode;
                }
                catch
                {
                }
            }
            return this.MediaFile.Name + " FileInfo: N/A MFile:" + this.MediaFile.Size + "," + this.MediaFile.MediaType.MediaCode;
        }

        /// <summary>
        /// Null means the item needs no local file.
        /// </summary>
        public FileInfo FileInfo { get; set; }

        /// <summary>
        /// Time of the last touch by RefreshLastWriteTime; used only to throttle touches.
        /// </summary>
        public DateTime LastWriteTime { get; set; }

        public DateTime ValidFrom { get; set; }

        public DateTime ValidTo { get; set; }

        public Status Status { get; set; }

        public String Identifier { get; set; }

        public MediaItemDTO MediaFile { get; set; }

        public String EntryId { get; set; }

        /// <summary>
        /// Earliest time ManageDownloads may start this entry; pushed forward after a failure or a
        /// refused size.
        /// </summary>
        public DateTime NextTry { get; set; }
    }
}
