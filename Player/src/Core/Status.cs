using System.Linq;

namespace Player.src.Core
{
    public enum Status
    {
        /// <summary>
        /// Status not determined yet
        /// </summary>
        UNKNOWN,
        
        /// <summary>
        /// File is available and OK
        /// </summary>
        OK, 
        
        /// <summary>
        /// File is missing and should be downloaded
        /// </summary>
        MISSING, 
        
        /// <summary>
        /// File is marked to be downloaded
        /// </summary>
        PENDING_DOWNLOAD, 
        
        /// <summary>
        /// File if currently downloading
        /// </summary>
        DOWNLOADING, 
        
        /// <summary>
        /// Download was aborted, should be rechecked
        /// </summary>
        ABORT, 
        
        /// <summary>
        /// Error on diskaccess, download or similar that stops file from working
        /// </summary>
        ERROR, 

        /// <summary>
        /// Format of device/mediaitem is not supported
        /// </summary>
        FORMAT_NOT_SUPPORTED,

        VALIDATING_SIGNATURE,
                
        SIGNATURE_FAILED
    }

}
