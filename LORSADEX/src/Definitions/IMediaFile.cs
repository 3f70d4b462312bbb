/*
 * Holds everything the player keeps about one media file: where it lives, its size, durations,
 * order, names, type and encoding. It also carries free-form custom file and booking data that can
 * be read back as dictionaries, plus Ready and Mute flags. Serialize turns the instance into
 * bytes.
 */
using System;
using System.Collections.Generic;

namespace LORSADEX.Definitions
{

    /// <summary>
    /// This interface describes all attributes of a MediaFile.
    /// </summary>
    public interface IMediaFile
    {
        byte[] Serialize();

        /// <summary>
        /// URL to the files on either local or remote side
        /// </summary>
        string FileURL { get; set; }
       
        /// <summary>
        /// Custom file data to store per instance
        /// </summary>
        string CustomFileData { get; set; }

        /// <summary>
        /// Custom booking data to store per instance
        /// </summary>
        string CustomBookingData { get; set; }

        Dictionary<string, string> GetCustomProperties();

        Dictionary<string, string> GetCustomFileProperties();

        int Id { get; set; }
        TimeSpan Duration { get; set; }
        TimeSpan OriginalDuration { get; set; }
        /// <summary>
        /// Length is a long, the same type as the size that IFileTransferSettings.DownloadFile
        /// takes.
        /// </summary>
        long Length { get; set; }
        int Order { get; set; }
        string Extension { get; set; }
        string Name { get; set; }
        string OrgName { get; set; }
        DateTime LastWriteTime { get; set; }
        FILE_TYPES FileTypes { get; set; }
        string MediaType { get; set; }
        string MediaEncoding { get; set; }

        bool IsOriginal { get; set; }

        bool Mute { get; set; }
        bool Ready { get; set; }
        string Identifier { get; set; }
    }
}
