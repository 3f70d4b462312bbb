/*
 * Reports the outcome of a save, adding the saved object's numeric ID and string identifier to the
 * success flag and error fields; every constructor funnels into the five-argument one.
 */
using System.Runtime.Serialization;
using System.Net;

namespace LorvoDex.Entities
{
    [DataContract]
    public class SaveResultDTO
    {
        [DataMember(Order = 1, IsRequired = false)]
        public string Name { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public int ErrorCode { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public bool Success { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        public int ObjectId { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public string ObjectIdentifier { get; set; }


        /// <summary>
        /// Failure path: ObjectId becomes -1 and ObjectIdentifier null, so HttpStatusCode.Conflict
        /// yields Success false, ErrorCode 409 and ObjectId -1.
        /// </summary>
        public SaveResultDTO(string Name, HttpStatusCode ErrorCode)
            : this(false, -1, Name, (int)ErrorCode, null)
        {
        }

        public SaveResultDTO(string Name, int ErrorCode)
            : this(false, -1, Name, ErrorCode, null)
        {
        }

        /// <summary>
        /// The success path leaves Name empty and ErrorCode 0.
        /// </summary>
        public SaveResultDTO(bool success, int objectId, string ObjectIdentifier)
            : this(success, objectId, "", 0, ObjectIdentifier)
        {

        }

        public SaveResultDTO(bool success, int objectId, string Name, int ErrorCode, string ObjectIdentifier)
        {
            Success = success;
            ObjectId = objectId;
            this.Name = Name;
            this.ErrorCode = ErrorCode;
            this.ObjectIdentifier = ObjectIdentifier;
        }
    }
}
