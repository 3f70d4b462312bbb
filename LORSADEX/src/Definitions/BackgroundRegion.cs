/*
 * Builds the single playlist entry for a region that shows only its background colour: a one-hour
 * image booking whose media file is an 8×8 PNG filled with the region's BackColor. The PNG is
 * created once per colour in the conversion cache folder and named after the colour's hex code, so
 * regions with the same colour share one file. Playlists handed to the region through AddPlayList
 * are ignored, so the entry added by SetupBackgroundRegion is its only content.
 */
using System;
using SolriTro.Zwf;

using LORSADEX.Configuration;
using LORSADEX.Definitions;
using LORSADEX.IPComm;
using LorvoDex.Entities;

namespace LORSADEX.Definitions
{
    public  class BackgroundRegion : PlayerRegion
    {
        #region CTor
        public BackgroundRegion(int id, int rX, int rY, int rZ, int rWidth, int rHeight,  string region, string layerName, string identifier, REGION_TYPES rType, IRegionDisplaySettings settings) :
            base(id, rX, rY, rZ, rWidth, rHeight, region, layerName, identifier, rType, settings, null, 0, 0)
        {
        }
        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Each call appends one more entry, so call it once after construction.
        /// </summary>
        public void SetupBackgroundRegion(TimeSpan lookAhead)
        {
            try
            {
                IPlayListEntry item = new PlayListEntry();
                item.Id = "42";

                item.Order = 1;
                item.DefaultDisplayTime = 10;
                item.DefaultBreakTime = 5 * 60;
                // The booking runs from now until today's midnight plus lookAhead; for example, a
                // lookAhead of 1.06:00:00 ends it at 06:00 tomorrow.
                item.Segments.Add(new BookingSegment(DateTime.Now, DateTime.Today.Add(lookAhead)));
                item.Duration = new TimeSpan(1, 0, 0);

                MediaFile file = new MediaFile();
                // Hex code of the colour, for example R=255, G=128, B=0 gives FF8000; it becomes
                // the file's Identifier and matches the PNG name that CreateBackgroundFile picks.
                string color = string.Format("{0:X2}{1:X2}{2:X2}", DisplaySettings.BackColor.R, DisplaySettings.BackColor.G, DisplaySettings.BackColor.B);
                file.Id = 1;
                file.Identifier = color;
                file.Duration = item.Duration;
                file.CustomBookingData = "";
                file.CustomFileData = "";
                file.Extension = ".png";
                file.FileTypes = FILE_TYPES.MEDIA;
                // Creates the PNG the first time this colour is seen, otherwise returns the cached
                // one.
                file.FileURL = CreateBackgroundFile(DisplaySettings.BackColor).FullName;
                file.LastWriteTime = DateTime.Now;
                file.Length = 10000;
                file.MediaEncoding = "";
                file.MediaType = "IMAGE";
                file.IsOriginal = true;
                file.Name = "Background.png";
                file.Order = 1;
                item.MediaFiles.Add(file);
                item.MediaExtensions.Add(new MediaExtension(".png"));
                item.MediaExtension = ".png";
                item.MediaType = "IMAGE";
                item.MediaTypes.Add("IMAGE");
                // PlayUntil holds the time, in ticks, until which the background plays: its segment's end.
                item.PlayUntil = item.Segments[0].StopTime.Ticks;

                // Added last, so if any step above throws, the catch only logs and the region is
                // left with no entry.
                entries.Add(new RegionEntry(item,this));
            }
            catch (Exception ex)
            {
                log.Warn("could not load background items " + ex.Message);
                log.Warn("",ex);
            }
        }

        /// <summary>
        /// Returns the PNG for a colour, creating it if absent; the name depends only on R, G and
        /// B, so a half-transparent red maps to the same FF0000.png as opaque red.
        /// </summary>
        private System.IO.FileInfo CreateBackgroundFile(System.Drawing.Color color)
        {
            var name = color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");


            var file = new System.IO.FileInfo(System.IO.Path.Combine(Core.Managers.Configuration.DirectorySettings.GetFolder(FOLDERS.ConvCache).FullName, name + ".png"));

            // Cheap unlocked check first, so the bitmap is only drawn when the file appears to be
            // missing.
            if (false == file.Exists)
            {
                log.Info("Creating new background image for color: #" + name + " to path: " + file);
                using (var bitmap = new System.Drawing.Bitmap(8, 8, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                {
                    using (System.Drawing.Graphics finalcanvas = System.Drawing.Graphics.FromImage(bitmap))
                    using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.ColorTranslator.FromHtml("#" + name)))
                    {
                        var canvasRect = new System.Drawing.RectangleF(0, 0, 8, 8);
                        finalcanvas.FillRectangle(brush, canvasRect);

                        // The static lock serialises saving across all instances; Refresh is
                        // needed because FileInfo caches Exists, and the second check inside the
                        // lock stops two threads that both saw the file missing from both writing
                        // it.
                        lock (SaveBackgroundImageLock)
                        {
                            file.Refresh();
                            if (false == file.Exists)
                            {
                                bitmap.Save(file.FullName, System.Drawing.Imaging.ImageFormat.Png);
                                log.Info("Saved background imagefile for color " + name + " to disk: " + file.FullName);
                                // Refresh so that the returned FileInfo reports the file as
                                // existing.
                                file.Refresh();
                            }
                        }
                    }
                }
            }

            return file;
        }


        /// <summary>
        /// Playlists pushed to this region are discarded; its content comes only from
        /// SetupBackgroundRegion.
        /// </summary>
        public override void AddPlayList(IPlayList pl)
        {
            // do nothing
        }

        #endregion

        private static object SaveBackgroundImageLock = new object();
    }
}
