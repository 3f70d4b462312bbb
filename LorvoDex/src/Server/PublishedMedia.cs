/*
 * Groups what belongs to one published media item: its local file, URL, media item and conversion
 * entry. The constructor leaves WebEntry null and ResultingMediaType at 0, a value that names no
 * MediaTypes member, so callers set them afterwards.
 */
using System.IO;
using LorvoDex.Entities;

namespace LorvoDex.Server
{
    public class PublishedMedia
    {
        public FileSystemInfo LocalFile { get; set; }
        public string Url { get; set; }
        public MediaItemDTO MediaItem { get; set; }
        public IWebEntry WebEntry { get; set; }
        public MediaTypes ResultingMediaType { get; set; }

        public IConversionEntry ConversionEntry { get; set; }

        public PublishedMedia(FileSystemInfo filePath, string url, MediaItemDTO mediaItem, IConversionEntry conversionEntry)
        {
            LocalFile = filePath;
            MediaItem = mediaItem;
            Url = url;
            ConversionEntry = conversionEntry;
        }
    }

}
