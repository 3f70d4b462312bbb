/*
 * Pairs a media type and a file type with the name of the viewer that handles them. Media type
 * matches are exact and case-sensitive, while file type matches ignore case and reject null. The
 * viewer name can be reassigned after construction.
 */
namespace LORSADEX.Plugins
{
  using System;

  public class SupportedMedia : ISupportedMedia
  {
    private string sMedia;
    private string sType;
    private string sViewer;

    public SupportedMedia(string media, string fileType, string name)
    {
      sMedia = media;
      sType = fileType;
      sViewer = name;
    }

    public string MediaType
    {
      get
      {
        return sMedia;
      }
    }

    public string FileType
    {
      get
      {
        return sType;
      }
    }

    public string Viewer
    {
      get
      {
        return sViewer;
      }
      set 
      {
        sViewer = value;
      }
    }

    public bool SupportsMedia(string media)
    {
      if (media == sMedia)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Uses culture-aware case-insensitive comparison, so "JPG" matches "jpg"; a null file type
    /// always gives false.
    /// </summary>
    public bool SupportsFileType(string fileType)
    {
      if(fileType != null && sType.Equals(fileType, StringComparison.CurrentCultureIgnoreCase))
        return true;
      return false;
    }
  }
}
