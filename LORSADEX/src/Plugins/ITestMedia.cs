/*
 * Declares a set of test media files for one media and file type, with a settable source and the
 * same support tests as ISupportedMedia.
 */
using LORSADEX.Definitions;

namespace LORSADEX.Plugins
{
    public enum TEST_MEDIA_IDENTIFIER
    {
        MediaType, FileType, ViewerType
    }

    public interface ITestMedia
    {
        string MediaType { get; }
        string FileType { get; }
        string Source { get; set; }
        bool SupportsMedia(string media);
        bool SupportsFileType(string fileType);
        IMediaFile[] TestFiles { get; }
    }
}
