using LorvoDex.Interfaces;

namespace LorvoDex.Entities
{
    /// <summary>
    /// Reasons for why a login could fail.
    /// </summary>
    /// <remarks>
    /// Note that a failed login attempt can be counted as valid (received well-formed response), and contain
    /// wrong login information.
    /// Note the following:
    /// 1) Do not use the name Success
    /// </remarks>
    public enum LoginErrorCodes
    {
        /// <summary>
        /// The login was successful.
        /// </summary>
        SUCCESS,

        /// <summary>
        /// The supplied password is not correct.
        /// </summary>
        WRONG_PASSWORD,

        /// <summary>
        /// The supplied username is not present in the user data store.
        /// </summary>
        USER_NOT_FOUND,

        /// <summary>
        /// The Server is not operational. It may have been shutting down, not yet loaded the user data etc.
        /// </summary>
        SERVER_NOT_OPERATIONAL,

        /// <summary>
        /// Unknown login error.
        /// </summary>
        UNKNOWN,

        USER_NOT_FOUND_IN_AD,

        NO_AD_GROUP_FOR_USER,

        NO_AD_LOGIN_GROUP_FOR_USER,

        MISSING_PERMISSIONS_TO_ASSUME_USER,

        NOT_ALLOWED,

        USER_ACCOUNT_LOCKED,
    }
}
