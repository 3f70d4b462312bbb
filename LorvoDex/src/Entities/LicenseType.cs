using System;

namespace LorvoDex.Entities
{
    /// <summary>
    /// Enum with the different license types.
    /// </summary>
    public enum LicenseType
    {
        VALVAVEL52,
        VALVAVEL53,
        VALVAVEL6 = 3,
        VALVAVEL8SCREEN,
        SCREEN,
        UNUSED1,
        UNUSED2,
        UNUSED3,
        SMSUP,
        UNUSED4,
        UNUSED5,
    }
}
