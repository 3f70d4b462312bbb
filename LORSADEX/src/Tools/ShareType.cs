using System;
namespace LORSADEX.Tools
{
    [FlagsAttribute]
    public enum ShareType : int
    {
        /// <summary>
        /// Disk drive
        /// </summary>
        Disk = 0,
        /// <summary>
        /// Printer queue
        /// </summary>
        Printer,
        /// <summary>
        /// Device
        /// </summary>
        Device,
        /// <summary>
        /// IPC
        /// </summary>
        IPC,
        /// <summary>
        /// Special share by NT/Win2k
        /// </summary>
        Special = -2147483648 // 0x80000000
    }
}
