/*
 * A media item that also carries ticker text, which is required on read.
 */
using System;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class TickerTextMediaItemDTO : MediaItemDTO
    {
        /// <summary>
        /// Base-class members are written before derived ones, so Order 7 ranks Text only among
        /// this class's own members.
        /// </summary>
        [DataMember(Order = 7, IsRequired = true)]
        public string Text { get; set; }


        public TickerTextMediaItemDTO()
            : base()
        {
        }

        /// <summary>
        /// Passes literal 0 for the two base parameters between BaseDetail and UpgradeIdentifier,
        /// so those values cannot be set through this constructor.
        /// </summary>
        public TickerTextMediaItemDTO(int Id, string Name, long Size, TimeSpan Length, bool IsOriginal,
            MediaTypeDTO MediaType, string text, DateTime ModifiedDate, string Path, string Extension,
             DateTime? CreatedDate, string DisplayName, BaseDetailDTO BaseDetail,
            string UpgradeIdentifier, string Settings, MediaStatuses MediaStatus)
            : base(Id, Name, Size, Length, IsOriginal, MediaType, ModifiedDate, Path, Extension, 
                   CreatedDate, DisplayName, BaseDetail, 0, 0, UpgradeIdentifier, Settings, 
                   MediaStatus)
        {
            Text = text;
        }
    }
}
