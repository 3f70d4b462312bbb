/*
 * Describes a feed by ID, with an optional name, description and URL, for data-contract transfer.
 * The ID-only constructor makes a bare reference and the four-argument one a full item.
 */
using System;
using System.Runtime.Serialization;
using LorvoDex.Interfaces;

namespace LorvoDex.Entities
{
    [DataContract]
    public class FeedItemDTO : IItemDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }
        [DataMember(Order = 2, IsRequired = false)]
        public String Name { get; set; }
        [DataMember(Order = 3, IsRequired = false)]
        public String Description { get; set; }
        /// <summary>
        /// Kept as a plain string; nothing here checks its format.
        /// </summary>
        [DataMember(Order = 4, IsRequired = false)]
        public String Url { get; set; }

        public FeedItemDTO()
        {
        }

        public FeedItemDTO(int id)

        {
            ID = id;
        }

        public FeedItemDTO(int id, string name, string description, string url)

        {
            ID = id;
            Name = name;
            Description = description;
            Url = url;
        }
    }
}
