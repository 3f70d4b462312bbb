/*
 * Converts media for display in a region, according to the media's conversion info, and returns
 * the result as a list of media files. Convert chooses a handler by source media type. For images,
 * ConvertImage picks a PNG path in the conversion cache folder named after the media, the region
 * size and the fit mode. It renders the image there through the private Convert overload only when
 * that file is missing, then wraps the cached file with CreateMediaFiles. The private Convert
 * loads the source with GDI+, sizes it by fit mode (meet, crop or fill) and saves it with a
 * timestamp taken from the source.
 */
using System;
using System.Collections.Generic;
using LORSADEX.Configuration;
using LORSADEX.Core;
using LORSADEX.Definitions;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Security.Cryptography;
using System.Xml.XPath;
using System.Web;
using LORSADEX.Plugins;
using Valvavel.Contracts.Server;
using System.Drawing.Drawing2D;
using LorvoDex.Entities;
using System.Drawing.Imaging;

namespace Player.src.Core
{
    public class ConvertManager : IConvertManager
    {
        /// <summary>
        /// Used here only to look up the conversion cache folder when building the cached image
        /// path.
        /// </summary>
        private IPlayerConfiguration _conf;
        protected log4net.ILog log = log4net.LogManager.GetLogger(typeof(ConvertManager));

        public ConvertManager(IPlayerConfiguration conf)
        {
            log.Debug("Create ConvertManager");
            _conf = conf;
            log.Debug("ConvertManager done!");
        }

        public void Initialize()
        {
            log.Debug("Init ConvertManager");
        }

        public void Start()
        {
            log.Debug("Start ConvertManager");
        }

        public void Stop()
        {
            log.Debug("Stop SynchManager");
        }

        public bool Available
        {
            // Reports the converter as usable unconditionally.
            get { return true; }
        }

        /// <summary>
        /// A null cInfo skips conversion and returns the source itself as the single item. An image
        /// whose conversion fails yields null rather than a list, so callers must handle null, an
        /// empty list and a one-item list.
        /// </summary>
        public List<IMediaFile> Convert(IMediaFile source, IConvertInfo cInfo, IRegionDisplaySettings displaySettings)
        {
            List<IMediaFile> result = new List<IMediaFile>();
            if (cInfo == null)
            {
                result.Add(source);
                return result;
            }
            // Matching is exact and case-sensitive. Any type not listed leaves result as the empty
            // list created above, and VIDEO_STREAMING goes through the same handler as URL.
            switch (cInfo.SourceMediaType)
            {
                case "IMAGE": result = ConvertImage(source, cInfo, displaySettings); break;
                case "PDF": result = ConvertPDF(source, cInfo, displaySettings); break;
                case "URL": result = ConvertURL(source, cInfo, displaySettings); break;
                case "VIDEO_STREAMING": result = ConvertURL(source, cInfo, displaySettings); break;
            }
            return result;
        }

        private List<IMediaFile> ConvertImage(IMediaFile source, IConvertInfo cInfo, IRegionDisplaySettings displaySettings)
        {
            log.Debug("Conv for source" + source.FileURL);
            // The cache name keys on identifier, region size and fit-mode enum name; for
            // identifier "abc" at 800x600 with Meet it is "abc-800x600mMeet.png". An existing file
            // with that name is reused as is, without comparing it to the source.
            FileInfo fInfo = new FileInfo(Path.Combine(_conf.DirectorySettings.GetFolder(FOLDERS.ConvCache).FullName, source.Identifier + "-" + displaySettings.Width + "x" + displaySettings.Height + "m" + displaySettings.FitMode.ToString() + ".png"));
            if (!fInfo.Exists)
            {
                // Always asks for no rotation; the quality argument is not read by the overload.
                Convert(new FileInfo(source.FileURL), fInfo, ImageFormat.Png, displaySettings.Width, displaySettings.Height, 100, 0, displaySettings.FitMode);
            }
            // FileInfo caches its Exists state from when it was created, so without Refresh a
            // freshly written file would still look missing here.
            fInfo.Refresh();
            if (!fInfo.Exists)
            {
                // The private Convert logs and swallows its own errors, so a missing output file
                // is the only sign that conversion failed.
                return null;
            }

            return CreateMediaFiles(fInfo, source);
        }

        private List<IMediaFile> ConvertPDF(IMediaFile source, IConvertInfo cInfo, IRegionDisplaySettings displaySettings)
        {
            string result = "";
            return GetMediaFiles(result, source);
        }

        private List<IMediaFile> ConvertURL(IMediaFile source, IConvertInfo cInfo, IRegionDisplaySettings displaySettings)
        {
            string result = "";
            return GetMediaFiles(result, source);
        }

        private List<IMediaFile> GetMediaFiles(string result, IMediaFile source)
        {
            return new List<IMediaFile>();
        }

        /// <summary>
        /// Builds one media file for the cached PNG and copies the source's identity, timing, type,
        /// order and custom data onto it, so the result stands in for the source but points at the
        /// converted file.
        /// </summary>
        private List<IMediaFile> CreateMediaFiles(FileInfo fInfo, IMediaFile source)
        {
            List<IMediaFile> result = new List<IMediaFile>();
            IMediaFile newFile = ObjFactory.CreateMediaFile(fInfo);
            newFile.Identifier = source.Identifier;
            newFile.Duration = source.Duration;
            newFile.FileTypes = source.FileTypes;
            newFile.Id = source.Id;
            newFile.MediaEncoding = source.MediaEncoding;
            newFile.MediaType = source.MediaType;
            newFile.Order = source.Order;
            newFile.CustomBookingData = source.CustomBookingData;
            newFile.CustomFileData = source.CustomFileData;
            result.Add(newFile);

            return result;
        }

        /// <summary>
        /// Writes orgFile to outFile scaled to fit maxWidth x maxHeight under fit_option. Rotation
        /// is applied before sizing, so measurements use the rotated dimensions. Errors are caught
        /// and logged and never reach the caller.
        /// </summary>
        private void Convert(FileInfo orgFile, FileInfo outFile, ImageFormat newFormat, int maxWidth, int maxHeight, int quality, int rotation, FitModes fit_option)
        {
            log.Debug("Convert file " + orgFile.Name + " width=" + maxWidth + " height=" + maxHeight + " rotation=" + rotation);
            var shortName = System.IO.Path.GetFileNameWithoutExtension(orgFile.Name);
            try
            {
                using (Stream fStream = new FileStream(orgFile.FullName, FileMode.Open, FileAccess.Read))
                {
                    // GDI+ needs the source stream to stay open for the image's lifetime, which is
                    // why the image is created and disposed inside the stream's using block.
                    using (
                        Image img = Image.FromStream(fStream,
                                                     true,  // use embedded color management
                                                     false) // don't validate image data
                        )
                    {
                        // A rotation of 90 applies a 270-degree clockwise turn and 270 applies a
                        // 90-degree one. Values other than 0, 90, 180 and 270 leave the image
                        // unturned.
                        if (rotation == 90)
                        {
                            img.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        }
                        else if (rotation == 180)
                        {
                            img.RotateFlip(RotateFlipType.Rotate180FlipNone);
                        }
                        else if (rotation == 270)
                        {
                            img.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        }

                        int originalWidth = img.Width;
                        int originalHeight = img.Height;
                        double proportion;

                        // These defaults are kept by Fill and by Crop, so both always produce
                        // exactly the region size. Fill stretches the image to it, ignoring aspect
                        // ratio.
                        int Final_Width = maxWidth;
                        int Final_Height = maxHeight;

                        Rectangle cropRect = Rectangle.Empty;

                        var shared_x = 0;
                        var shared_y = 0;
                        switch (fit_option)
                        {
                            // Keeps the aspect ratio and fits inside the box. For example,
                            // 1920x1080 into 800x600 gives ratio 1.778 and a height of 450, which
                            // is within 600, so the result is 800x450. 1000x2000 into 800x600
                            // gives a height of 1600, which is too tall, so the height becomes 600
                            // and the width 300.
                            case FitModes.Meet:
                                log.Debug("Use fit options MEET for image transformation");
                                var proportion_width = (double)originalWidth;
                                var proportion_height = (double)originalHeight;
                                proportion = proportion_width / proportion_height;
                                proportion_width = maxWidth;
                                proportion_height = (proportion_width / proportion);
                                if (proportion_height > maxHeight)
                                {
                                    proportion_height = maxHeight;
                                    proportion_width = proportion_height * proportion;
                                }
                                // Math.Round with 0 digits sends midpoints to the even neighbour,
                                // so 450.5 becomes 450 and 451.5 becomes 452.
                                Final_Width = int.Parse(Math.Round(proportion_width, 0).ToString());
                                Final_Height = int.Parse(Math.Round(proportion_height, 0).ToString());
                                break;

                            // Cuts the centre of the image to the region's aspect ratio, then
                            // scales that part to the full region. For example, with 1920x1080
                            // into 800x600 (ratio 1.333), the kept width is 1080*1.333 = 1440, the
                            // offset is (1920-1440)/2 = 240, and the crop is (240, 0, 1440, 1080).
                            case FitModes.Crop:
                                log.Debug("Use fit options CROP for image transformation");
                                var mediaAspectRatio = (double)maxWidth / maxHeight;
                                proportion_width = originalWidth;
                                proportion_height = originalHeight;
                                proportion = proportion_width / proportion_height;
                                
                                // When the ratios are equal, neither branch runs and cropRect
                                // stays empty, so the whole image is scaled without cropping.
                                if (proportion > mediaAspectRatio)
                                {
                                    proportion_width = proportion_height * mediaAspectRatio;
                                    shared_x = (int) Math.Round( (originalWidth - proportion_width ) / 2, 0);
                                    cropRect = new Rectangle(shared_x, 0, (int)Math.Round(proportion_width, 0), originalHeight);
                                }
                                else if (proportion < mediaAspectRatio) {
                                    proportion_height = proportion_width / mediaAspectRatio;
                                    shared_y = (int)Math.Round((originalHeight - proportion_height) / 2, 0);
                                    cropRect = new Rectangle(0, shared_y, originalWidth, (int)Math.Round(proportion_height, 0));
                                }

                                break;

                            case FitModes.Fill:
                            default:
                                log.Debug("Use fit options FILL for image transformation");
                                break;
                        }

                        // If no format change, resize or rotation is needed, the image is saved
                        // directly in its own format instead of being redrawn.
                        if ((img.RawFormat.Equals(newFormat)) && (Final_Width == originalWidth) && (Final_Height == originalHeight) && rotation == 0)
                        {
                            img.Save(outFile.FullName);
                            outFile.Refresh();
                            // The output's creation time becomes the later of the source's
                            // creation and last-write times.
                            outFile.CreationTime = orgFile.CreationTime;
                            if (orgFile.LastWriteTime > orgFile.CreationTime)
                            {
                                outFile.CreationTime = orgFile.LastWriteTime;
                            }
                        }
                        else
                        {
                            // The target bitmap always has the final size; the crop branch and the
                            // plain branch differ only in which pixels are drawn into it.
                            using (Bitmap bmp = new Bitmap(Final_Width, Final_Height))
                            {
                                if (cropRect != System.Drawing.Rectangle.Empty)
                                {
                                    // Cloning copies just the crop rectangle into its own bitmap,
                                    // which is then scaled onto the target.
                                    using (Bitmap croppedImage = ((Bitmap)img).Clone(cropRect,
                                    img.PixelFormat))
                                    {
                                        using (Graphics gr = Graphics.FromImage(bmp))
                                        {
                                            using (var imageAttributes = new ImageAttributes())
                                            {
                                                // Mirroring pixels past the edges keeps bicubic
                                                // sampling at the border from blending in a faded
                                                // edge.
                                                imageAttributes.SetWrapMode(WrapMode.TileFlipXY);
                                                gr.InterpolationMode = InterpolationMode.HighQualityBicubic;
                                                gr.DrawImage(croppedImage, new Rectangle(0, 0, Final_Width, Final_Height), 0, 0, croppedImage.Width, croppedImage.Height, GraphicsUnit.Pixel, imageAttributes);
                                            }
                                        }
                                    }
                                } else {
                                   using (Graphics gr = Graphics.FromImage(bmp))
                                    {
                                        using (var imageAttributes = new ImageAttributes())
                                        {
                                            imageAttributes.SetWrapMode(WrapMode.TileFlipXY);
                                            gr.InterpolationMode = InterpolationMode.HighQualityBicubic;
                                            gr.DrawImage(img, new Rectangle(0, 0, Final_Width, Final_Height), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, imageAttributes);
                                        }
                                    }
                                }
                                // Saved in the requested format, whatever the source's own format
                                // was.
                                bmp.Save(outFile.FullName, newFormat);
                            }
                            outFile.Refresh();
                            outFile.CreationTime = orgFile.CreationTime;
                            if (orgFile.LastWriteTime > orgFile.CreationTime)
                            {
                                outFile.CreationTime = orgFile.LastWriteTime;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Nulling outFile keeps the success log below from running after a failure, even
                // if a partial file exists.
                outFile = null;
                log.Warn("Failed to convert file \"" + orgFile + "\" to \"" + shortName + "\"", ex);
            }
            // Only logs; the caller rechecks the file's existence itself.
            if ((outFile != null) && (outFile.Exists))
            {
                log.Debug("Return " + outFile.Name);
            }
        }

    }
}
