/*
 * A feed of SmartDataDTO entries with a title, description and last-update time. Each constructor
 * creates an empty Data list so entries can be appended at once.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace LorvoDex.Entities
{
    [DataContract]
    public class SmartFeedDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string Title { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public string Description { get; set; }


        //Zusammenfassung:
        //    The last update of the SmartFeed.
        [DataMember(Order = 4, IsRequired = true)]
        public DateTime Updated { get; set; }
      
        [DataMember(Order = 5, IsRequired = true)]
        public List<SmartDataDTO> Data { get; set; }

        /// <summary>
        /// Creates the entry list that the ID-only constructor also relies on through its chained
        /// call.
        /// </summary>
        public SmartFeedDTO() {
            this.Data = new List<SmartDataDTO>();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so Data exists before ID is set. Title and
        /// Description stay null.
        /// </summary>
        public SmartFeedDTO(int id): this()
        {
            ID = id;
        }

        /// <summary>
        /// Does not chain to the parameterless constructor, so it creates Data itself. The other
        /// values are taken as given, nulls included.
        /// </summary>
        public SmartFeedDTO(int id, string title, string description, DateTime updated)
        {
            ID = id;
            Title = title;
            Description = description;
            Updated = updated;
            Data = new List<SmartDataDTO>();
           
        }

    }
}
