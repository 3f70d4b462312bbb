/*
 * Records one event as its ID, message, creation time and the name of the server it came from, for
 * the data-contract serializer.
 */
using System;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class EventDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public string Message { get; set; }

        /// <summary>
        /// CreatedDate is a non-nullable DateTime, so when unset it holds DateTime.MinValue rather
        /// than null.
        /// </summary>
        [DataMember(Order = 3, IsRequired = false)]
        public DateTime CreatedDate { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public string ServerName { get; set; }

        public EventDTO() { }
        public EventDTO(int id) { ID = id; }
        public EventDTO(int id, string message, DateTime createdDate, string serverName) { ID = id; Message = message; CreatedDate = createdDate; ServerName = serverName; }
    }

}
