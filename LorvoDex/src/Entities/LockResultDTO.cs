/*
 * Reports whether a lock could be taken. On failure it also holds a user name and a
 * LockFailedErrorCodes value kept as an int, which GetLockFailedErrorCode turns back into the
 * enum.
 */
using System;
using System.Runtime.Serialization;


namespace LorvoDex.Entities
{
    [DataContract]
    public class LockResultDTO 
    {
        [DataMember(Order = 1, IsRequired = true)]
        public bool Success { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public int LockFailedErrorCode { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public string UserName { get; set; }
        
        /// <summary>
        /// Success form. LockFailedErrorCode stays 0 and UserName stays null.
        /// </summary>
        public LockResultDTO()
        {
            Success = true;
        }

        public LockResultDTO(LockFailedErrorCodes LockFailedErrorCode, string userName)
        {
            Success = false;
            UserName = userName;
            this.LockFailedErrorCode = (int)LockFailedErrorCode;
        }

        public LockFailedErrorCodes GetLockFailedErrorCode()
        {
            // Codes with no declared member come back as LockFailedErrorCodes.Unknown instead of
            // an undeclared enum value.
            if (Enum.IsDefined(typeof(LockFailedErrorCodes), this.LockFailedErrorCode))
            {
                return (LockFailedErrorCodes)LockFailedErrorCode;
            }
            return LockFailedErrorCodes.Unknown;
        }
    }
}
