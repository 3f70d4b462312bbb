namespace LorvoDex.Entities
{
    /// <summary>
    /// The possible statuses for a media 
    /// </summary>
    public enum MediaStatuses
    {
        /// <summary>
        /// The status: Done and ready!
        /// </summary>
        Done = 0,
        /// <summary>
        /// Conversion, temporarily
        /// </summary>
        Converting = 1,
        /// <summary>
        /// Failed - permanent
        /// </summary>
        Failed = 2
    }
}
