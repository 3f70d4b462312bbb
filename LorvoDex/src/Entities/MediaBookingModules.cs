namespace LorvoDex.Entities
{
    /// <summary>
    /// The different modules for booking elements. This helps the application sort out what kind of a booking element it is working on
    /// </summary>
    public enum MediaBookingModules
    {
        LOCAL_FILE = 1,
        URL = 2,
        MEDIA_LIBRARY = 3,
        RSS = 4,
        PLAYER_UPGRADE = 5,
        VIDEO_STREAM = 6,
        SERVICE_UPGRADE = 7,
        SCREENSHOT = 8
    }

}
