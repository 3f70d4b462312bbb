/*
 * Adds a list of players to the profile details held in BaseProfileDetailDTO. The data contract
 * serializer writes base class members before this one.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace LorvoDex.Entities
{
    [DataContract]
    public class PlayerProfileDetailDTO : BaseProfileDetailDTO
    {

        [DataMember(Order = 5, IsRequired = false)]
        public List<PlayerItemDTO> Players { get; set; }

        public PlayerProfileDetailDTO()
            : base()
        {
            // Starts with an empty list so callers can add players directly. The other constructor
            // stores the caller's list as given, null included.
            Players = new List<PlayerItemDTO>();
        }

        public PlayerProfileDetailDTO(int id, string name, string Description, TreeViewItemTypes ItemType, List<PlayerItemDTO> Players, bool Default, BaseDetailDTO baseDetail, BaseSettings settings)
            : base(id, name, Description, ItemType, Default, baseDetail, settings)
        {
            this.Players = Players;
        }

    }

}
