using LorvoDex.Interfaces;

namespace LorvoDex.Entities
{
    /// <summary>
    /// Reasons for why a locking operation may have failed.
    /// </summary>
    public enum LockFailedErrorCodes
    {
        /// <summary>
        /// Unknown reason.
        /// </summary>
        Unknown,

        /// <summary>
        /// The required permission is missing.
        /// </summary>
        PermissionMissing,

        /// <summary>
        /// The item is locked by another user.
        /// </summary>
        LockedByUser
    }
}
