/*
 * Names the layer profile kinds, numbered from zero in declared order.
 */
namespace LorvoDex.Entities
{
    public enum LayerProfileTypes
    {
        /// <summary>
        /// Being zero, Unknown is the default for unset fields.
        /// </summary>
        Unknown,
        Primary,
        Rss,
        None,
        Background,
        Dependent,
        FullScreen
    }
}
