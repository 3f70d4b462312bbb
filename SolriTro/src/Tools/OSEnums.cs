/*
 * Declares enums for an operating system's architecture, platform, product type and suite flags,
 * and for Office components. Each member has an explicit number, so stored or compared values keep
 * their meaning if members are reordered.
 */
using System;

namespace SolriTro.Tools { 
    public enum OSArchitecture {
        x86 = 0,
        x64 = 1
    }

    public enum OSPlatformId {
        Win32s = 0,
        Win32Windows = 1,
        Win32NT = 2,
        WinCE = 3
    }

    public enum OSProductType {
        Invalid = 0,
        Workstation = 1,
        DomainController = 2,
        Server = 3
    }

    /// <summary>
    /// Each member after None is a separate bit, so several suites combine with bitwise OR, and
    /// None (zero) means no bit is set.
    /// </summary>
    [Flags]
    public enum OSSuites {
        None = 0x00000000,
        SmallBusiness = 0x00000001,
        Enterprise = 0x00000002,
        BackOffice = 0x00000004,
        Communications = 0x00000008,
        Terminal = 0x00000010,
        SmallBusinessRestricted = 0x00000020,
        EmbeddedNT = 0x00000040,
        Datacenter = 0x00000080,
        SingleUserTS = 0x00000100,
        Personal = 0x00000200,
        Blade = 0x00000400,
        EmbeddedRestricted = 0x00000800
    }

    public enum OfficeComponent {
        Word = 0,
        Excel = 1,
        PowerPoint = 2,
        Outlook = 3
    }
}
