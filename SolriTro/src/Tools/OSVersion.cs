/*
 * Declares build numbers with explicit values and a list of Windows versions.
 */
using log4net;

namespace SolriTro.Tools {
    public enum OSBuildNumber {
        None = 0,
        Win2000SP4 = 2195,
        WinXPSP2 = 2600,
        Win2003SP1 = 3790
    }

    /// <summary>
    /// Members get implicit values from zero in declaration order, so inserting one renumbers every
    /// member after it.
    /// </summary>
    public enum OSVersion {
        Win32s,
        Win95,
        Win98,
        WinME,
        WinNT351,
        WinNT4,
        Win2000,
        WinXP,
        Win2003,
        WinXPx64,
        WinCE,
        Vista,
        Win2008,
        Win2008R2,
        Win7,
        Win8,
        Win2012
    }
}
