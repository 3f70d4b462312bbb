/*
 * Reports facts about the running operating system through one shared instance whose members read
 * Environment on each access, so nothing is cached.
 */
using System;

namespace SolriTro.Tools {
    /// <summary>
    /// Describes the operating system the program runs on
    /// </summary>
    public class OperatingSystemVersion {
        private static OperatingSystemVersion current = new OperatingSystemVersion();

        public static OperatingSystemVersion Current {
            get { return current; }
        }

        public OSArchitecture Architecture {
            // A 64-bit operating system reports x64 even when this process runs as 32-bit.
            get { return Environment.Is64BitOperatingSystem ? OSArchitecture.x64 : OSArchitecture.x86; }
        }

        public string GetVerboseVersion() {
            return Environment.OSVersion.VersionString + " " + Architecture;
        }
    }
}
