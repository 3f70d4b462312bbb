/*
 * Carries the outcome of a collision check across a data contract: whether the call succeeded, an
 * error code, and, when a collision was found, the media item it collided with.
 */
using System.Runtime.Serialization;


namespace LorvoDex.Entities
{
    [DataContract]
    public class CollisionResultDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public bool IsColliding { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public bool Success { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public int ErrorCode { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        public MediaItemDTO CollidingMediaItem { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Short form for failures or empty results. IsColliding stays false and CollidingMediaItem
        /// stays null. ErrorMessage is left unset by both constructors.
        /// </summary>
        public CollisionResultDTO(bool success, int ErrorCode)
        {
            Success = success;     
            this.ErrorCode = ErrorCode;
        }

        public CollisionResultDTO(bool success, int ErrorCode, bool IsColliding, MediaItemDTO CollidingMediaItem)
        {
            Success = success;
            this.ErrorCode = ErrorCode;
            this.IsColliding = IsColliding;
            this.CollidingMediaItem = CollidingMediaItem;
        }
    }
}
