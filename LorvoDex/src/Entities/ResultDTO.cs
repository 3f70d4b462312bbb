/*
 * Reports success or a named error code from an operation; a default-built result counts as
 * success, while the two named-error constructors always mark it failed.
 */
using System.Runtime.Serialization;
using System.Net;

namespace LorvoDex.Entities
{
    [DataContract]
    public class ResultDTO
    {
        [DataMember(Order = 1, IsRequired = false)]
        public string Name { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public int ErrorCode { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public bool Success { get; set; }

        public ResultDTO()
        {
            Success = true;
        }

        /// <summary>
        /// The status enum is stored as its numeric value, so HttpStatusCode.NotFound becomes
        /// ErrorCode 404.
        /// </summary>
        public ResultDTO(string Name, HttpStatusCode ErrorCode)
            : this(false, Name, (int)ErrorCode)
        {
        }

        public ResultDTO(string Name, int ErrorCode)
            : this(false, Name, ErrorCode)
        {
        }

        public ResultDTO(bool success, string Name, int ErrorCode)
        {
            Success = success;
            this.Name = Name;
            this.ErrorCode = ErrorCode;
        }
    }
}
