/*
 * Declares how a plugin describes the media it handles: read-only media and file types, a settable
 * viewer name, and support tests for a given string. IConvertInfo pairs the source and destination
 * media and file types.
 */
namespace LORSADEX.Plugins
{
    public enum SUPPORTED_MEDIA_IDENTIFIER
    {
        MediaType, FileType, ViewerType
    }

    public interface ISupportedMedia
    {
        string MediaType { get; }
        string FileType { get; }
        string Viewer { get; set; }
        bool SupportsMedia(string media);
        bool SupportsFileType(string fileType);
    }

    public interface IConvertInfo
    {
        string SourceMediaType { get; set; }
        string DestinationMediaType { get; set; }
        string SourceFileType { get; set; }
        string DestinationFileType { get; set; }
    }
}
