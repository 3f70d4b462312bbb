/*
 * One entry of a smart feed. It holds a title, text, attached media items and the time of its last
 * update, all marked required on the wire.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace LorvoDex.Entities
{
    [DataContract]
    public class SmartDataDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string Title { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public string Text { get; set; }

        //Zusammenfassung:
        //    Media elements like pictures, videos etc.
        [DataMember(Order = 4, IsRequired = true)]
        public List<MediaItemDTO> AttachedMedia { get; set; }

        //Zusammenfassung:
        //    The last update of the SmartData,
        [DataMember(Order = 5, IsRequired = true)]
        public DateTime Date { get; set; }

        /// <summary>
        /// Leaves AttachedMedia null, unlike the four-argument constructor, which starts it as an
        /// empty list. Date stays DateTime.MinValue until set.
        /// </summary>
        public SmartDataDTO() { }

        public SmartDataDTO(int id, string title, string text, DateTime date)
        {
            ID = id;
            Title = title;
            Text = text;
            Date = date;
            // Media is added after construction, so the list starts empty rather than being taken
            // from a parameter.
            AttachedMedia = new List<MediaItemDTO>();
        }

    }
}
