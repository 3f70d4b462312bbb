/*
 * Extends the base media item with the audio and video codecs, bitrate, frame rate, size and
 * format of a video. All six members are required in the data contract and come after the base
 * type's members, at Order 7 to 12. Width and height go to the base, while VideoSize is kept as a
 * separate string.
 */
using System;
using System.Runtime.Serialization;

using System.Drawing;

using System.Xml.Serialization;
using System.IO;



namespace LorvoDex.Entities
{
    /// <summary>
    /// Movies/Videos
    /// </summary>
    [DataContract]
    public class VideoMediaItemDTO : MediaItemDTO
    {
        
        [DataMember(IsRequired = true, Order = 7)]
        public string AudioCodec
        {
            get;
            set;
        }
        [DataMember(IsRequired = true, Order = 8)]
        public string VideoCodec
        {
            get;
            set;
        }
        [DataMember(IsRequired = true, Order = 9)]
        public int Bitrate
        {
            get;
            set;
        }
        [DataMember(IsRequired = true, Order = 10)]
        public int Fps
        {
            get;
            set;
        }
        [DataMember(IsRequired = true, Order = 11)]
        public string VideoSize
        {
            get;
            set;
        }
        [DataMember(IsRequired = true, Order = 12)]
        public string VideoFormat
        {
            get;
            set;
        }

        public VideoMediaItemDTO()
        {
        }

        /// <summary>
        /// The parameter order is AudioCodec, Bitrate, Fps, VideoSize, VideoCodec, VideoFormat,
        /// which differs from the contract order. Strings and ints are mixed here, so swapping
        /// VideoSize and VideoCodec would still compile.
        /// </summary>
        public VideoMediaItemDTO(int Id, string Name, long Size, TimeSpan Length, bool IsOriginal, MediaTypeDTO MediaType, string AudioCodec, int Bitrate, int Fps, string VideoSize, string VideoCodec, string VideoFormat, DateTime ModifiedDate, string Path, string Extension, DateTime? CreatedDate, string DisplayName, BaseDetailDTO BaseDetail, int Width, int Height, string UpgradeIdentifier, string Settings, MediaStatuses MediaStatus)
            : base(Id, Name, Size, Length, IsOriginal, MediaType, ModifiedDate, Path, Extension, CreatedDate, DisplayName, BaseDetail, Width, Height, UpgradeIdentifier, Settings, MediaStatus)
        {
            this.AudioCodec = AudioCodec;
            this.Bitrate = Bitrate;
            this.Fps = Fps;
            this.VideoSize = VideoSize;
            this.VideoCodec = VideoCodec;
            this.VideoFormat = VideoFormat;
        }
    }
}
