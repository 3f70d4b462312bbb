using System;
using LorvoDex.Interfaces;

namespace LorvoDex.Entities
{
    /// <summary>
    /// Enum for all possible group types. Not all types are user creatable.
    /// </summary>
    public enum GroupTypes
    {
        Normal = 0,
        Root = 5,
        UserProfile = 15,
        Site = 16,
        PrivateUserGroup = 18
    }
}
