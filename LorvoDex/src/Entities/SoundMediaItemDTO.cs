/*
 * Extends the base media item with an audio codec and a bitrate for sound files. These members
 * take Order 7 and 9 and are serialised after the base type's members. The constructor forwards
 * the shared fields to the base.
 */
using System;
using System.Runtime.Serialization;

using System.Drawing;

using System.Xml.Serialization;
using System.IO;

namespace LorvoDex.Entities
{
    /// <summary>
    /// Sound files.
    /// </summary>
    [DataContract]
    public class SoundMediaItemDTO : MediaItemDTO
    {
        
        

        [DataMember(IsRequired = true, Order = 7)]
        public string AudioCodec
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



        public SoundMediaItemDTO()
        {
        }

        /// <summary>
        /// Width and height are passed to the base as 0; every other shared argument goes straight
        /// through unchanged.
        /// </summary>
        public SoundMediaItemDTO(int Id, string Name, long Size, TimeSpan Length, bool IsOriginal, MediaTypeDTO MediaType, string AudioCodec, int Bitrate, DateTime ModifiedDate, string Path, string Extension, DateTime? CreatedDate, string DisplayName, BaseDetailDTO BaseDetail, string UpgradeIdentifier, string Settings, MediaStatuses MediaStatus)
            : base(Id, Name, Size, Length, IsOriginal, MediaType, ModifiedDate, Path, Extension, CreatedDate, DisplayName, BaseDetail, 0, 0, UpgradeIdentifier, Settings, MediaStatus)
        {
            this.AudioCodec = AudioCodec;
            this.Bitrate = Bitrate;
        }
    }
}
