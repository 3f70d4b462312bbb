/*
 * Exposes a single read-only file extension string.
 */
namespace LORSADEX.Definitions
{
    public interface IMediaExtension
    {
        string Extension { get; }
    }
}
