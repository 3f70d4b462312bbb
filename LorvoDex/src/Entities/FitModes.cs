/*
 * Lists the fit modes Meet, Fill and Crop that ContentProperties carries.
 */
namespace LorvoDex.Entities
{
    public enum FitModes
    {
        Meet,
        Fill,
        Crop
    }
}
