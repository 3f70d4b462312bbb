namespace LorvoDex.Entities
{
    /// <summary>
    /// The different effects for a booking
    /// </summary>
    public enum BookingEffects
    {
        None,
        Clip,
        Fade,
        Pan,
        PanZoomIn,
        PanZoomOut
    }
}
