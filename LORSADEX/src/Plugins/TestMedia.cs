/*
 * Describes one test object: its media type, file type and source, plus the media files added one
 * at a time. Type matching works as in SupportedMedia: media types exactly, file types
 * case-insensitively and never for null.
 */
using System;
using System.Collections.Generic;

namespace LORSADEX.Plugins
{
  using LORSADEX.Definitions;

  public class TestMedia : ITestMedia
  {
    private string sMedia;
    private string sType;
    private string sSource;
    private List<IMediaFile> testFiles;

    public TestMedia(string media, string fileType, string source)
    {
      sMedia = media;
      sType = fileType;
      sSource = source;
      testFiles = new List<IMediaFile>();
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

    public string Source
    {
      get
      {
        return sSource;
      }
      set 
      {
        sSource = value;
      }
    }

    public void AddTestFile(IMediaFile tFile)
    {
      testFiles.Add(tFile);
    }

    public bool SupportsMedia(string media)
    {
      if (media == sMedia)
      {
        return true;
      }
      return false;
    }

    public bool SupportsFileType(string fileType)
    {
      if(fileType != null && sType.Equals(fileType, StringComparison.CurrentCultureIgnoreCase))
        return true;
      return false;
    }

    public IMediaFile[] TestFiles
    {
      get
      {
        // ToArray returns a new array on each call, so changing the returned array does not alter
        // the stored list.
        return testFiles.ToArray();
      }
    }
  }
}
