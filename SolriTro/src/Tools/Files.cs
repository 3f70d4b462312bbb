using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace SolriTro.Tools {
    /// <summary>
    /// File utilities shared by the player
    /// </summary>
    public static class Files {
        /// <summary>
        /// Gives the built-in Users group full control of the file. Where the file system has no
        /// such access lists the file keeps its permissions.
        /// </summary>
        public static void AllowAllUsersAccess(FileSystemInfo fsi) {
            try {
                FileSecurity fileSecurity = File.GetAccessControl(fsi.FullName);
                fileSecurity.SetAccessRule(new FileSystemAccessRule(new SecurityIdentifier("BU"), FileSystemRights.FullControl, AccessControlType.Allow));
                File.SetAccessControl(fsi.FullName, fileSecurity);
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Deletes a file or a directory (with its content when recursive); throws when it fails
        /// </summary>
        public static void DeleteFileSystemInfo(FileSystemInfo fsi, bool recursive) {
            DirectoryInfo di = fsi as DirectoryInfo;
            if (di != null) {
                di.Delete(recursive);
            } else {
                fsi.Attributes = FileAttributes.Normal;
                fsi.Delete();
            }
        }
    }
}
