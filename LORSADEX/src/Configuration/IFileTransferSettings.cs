/*
 * Settings for holding large downloads to a time window between StartTime and EndTime;
 * DownloadFile answers, for a byte size, whether that file may be downloaded.
 */
using System;

namespace LORSADEX.Configuration
{
    public interface IFileTransferSettings
    {
        bool DownloadFile(long size);

        TimeSpan EndTime { get; set; }
        
        string FileSizeThreshold { get; set; }
        
        TimeSpan StartTime { get; set; }
        
        bool UseDelayedFileTransfer { get; set; }
    }
}
