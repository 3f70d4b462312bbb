/*
 * Describes one server task: its type and secondary type, the last time it was seen, free-form
 * Extra and Data strings, its status and the media server it is assigned to. Only ID is required.
 * The full constructor stores every value unchanged.
 */
using System;
using LorvoDex.Entities;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class ServerTaskDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public Int32 ID { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public ServerTaskTypes ServerTaskType { get; set; }

        /// <summary>
        /// Nullable, so a task with no sighting can carry no date instead of DateTime.MinValue.
        /// </summary>
        [DataMember(Order = 3, IsRequired = false)]
        public DateTime? LastSeenDate { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public String Extra { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public String Data { get; set; }

        /// <summary>
        /// Data and ServerTaskStatus share Order 5, so the serializer orders them alphabetically:
        /// Data, then ServerTaskStatus.
        /// </summary>
        [DataMember(Order = 5, IsRequired = false)]
        public ServerTaskStatuses ServerTaskStatus { get; set; }

        [DataMember(Order = 6, IsRequired = false)]
        public MediaServerItemDTO AssignedTo { get; set; }

        /// <summary>
        /// A plain Int32 rather than an enum, so no range of allowed values is enforced here.
        /// </summary>
        [DataMember(Order = 7, IsRequired = false)]
        public Int32 ServerTaskSecondaryType { get; set; }

        public ServerTaskDTO() { }
        public ServerTaskDTO(Int32 id) { ID = id; }
        public ServerTaskDTO(Int32 id, ServerTaskTypes serverTaskType, DateTime? lastSeenDate, String extra, String data, ServerTaskStatuses serverTaskStatus, MediaServerItemDTO assignedTo, Int32 serverTaskSecondaryType) { ID = id; ServerTaskType = serverTaskType; LastSeenDate = lastSeenDate; Extra = extra; Data = data; ServerTaskStatus = serverTaskStatus; AssignedTo = assignedTo; ServerTaskSecondaryType = serverTaskSecondaryType; }
    }
}
