/*
 * Marks whether a media file is content to show or a module; IMediaFile.FileTypes holds this
 * value.
 */
namespace LORSADEX.Definitions
{
    public enum FILE_TYPES
    {
        MEDIA,
        MODULE
    }
}
