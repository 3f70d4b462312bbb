/*
 * Numbers the media types with fixed values that must stay unchanged, so stored numbers keep their
 * meaning; values run from 1 to 22 without gaps, and Internal sits apart at 100.
 */
namespace LorvoDex.Entities
{
/// <summary>
    /// The different media types.
    /// </summary>
    /// 
    /// Vital do not change the indexes!!
    /// 
    public enum MediaTypes
    {
        Image = 1,
        Video = 2,
        Url = 3,
        Rss = 4,
        PowerPoint = 5,
        Pdf = 6,
        Excel = 7,
        Flash = 8,
        Definition = 9,
        Sound = 10,
        Word = 11,
        ContentPackage = 12,
        Unknown = 13,
        VideoStream = 14,
        Msi = 15,
        Pkg = 16,
        Folder = 17,
        Channel = 18,
        HtmlWidget = 19,
        PowerPointTemplate = 20,
        Apk = 21,
        Msd = 22,
        Internal = 100
    }
}
