using LorvoDex.Interfaces;

namespace LorvoDex.Entities
{
    /// <summary>
    /// The different animation modes
    /// </summary>
    public enum AnimationModes
    {
        /// <summary>
        /// Default mode. Puts the animated element streching from left to right. As you would see in the newsticker
        /// </summary>
        Scrolling,
        /// <summary>
        /// A Sequence. A number of flashes that do animation, then holds and thes fades out              
        /// </summary>
        Sequence
    }
}
