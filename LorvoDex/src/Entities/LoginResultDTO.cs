/*
 * Returns the outcome of a login: a success flag, session token, numeric error code, server name
 * and optional message, with GetLoginErrorCode turning the raw code back into the LoginErrorCodes
 * enum.
 */
using System;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class LoginResultDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public String UserToken { get; set; }
        
        [DataMember(Order = 2, IsRequired = false)]
        public int ErrorCode { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public bool Success { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public string ServerName { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public string Message { get; set; }
        
        /// <summary>
        /// Chains to the five-argument constructor with a null Message.
        /// </summary>
        public LoginResultDTO(bool success, String UserToken, int ErrorCode, string ServerName): this(success, UserToken, ErrorCode, ServerName, null)
        {
            
        }

        public LoginResultDTO(bool success, String UserToken, int ErrorCode, string ServerName, string Message)
        {
            Success = success;
            this.UserToken = UserToken;
            this.ErrorCode = ErrorCode;
            this.ServerName = ServerName;
            this.Message = Message;
        }

        /// <summary>
        /// Enum.IsDefined checks the stored integer against the declared members, so a code the
        /// enum doesn't declare returns UNKNOWN instead of an undefined enum value.
        /// </summary>
        public LoginErrorCodes GetLoginErrorCode()
        {
            if (Enum.IsDefined(typeof(LoginErrorCodes), this.ErrorCode))
                return (LoginErrorCodes)this.ErrorCode;

            return LoginErrorCodes.UNKNOWN;
        }
    }
}
