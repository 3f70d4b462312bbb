/*
 * Reports the state of one screen on a player: the player and screen items, the player and screen
 * sizes, the screen's position, layer and layout name, a screenshot and the rotation. Only
 * PlayerWidth and PlayerHeight are required in the data contract, so every other member may be
 * absent. There is no parameterless constructor, so code builds it through the single full
 * constructor.
 */
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract]
    public class ScreenStatusDTO
    {
        [DataMember(IsRequired = false, Order = 1)]
        public PlayerItemDTO Player { get; set; }
        [DataMember(IsRequired = false, Order = 2)]
        public ScreenItemDTO Screen { get; set; }
        
        /// <summary>
        /// Order jumps from 2 to 7 and from 8 to 12; the serialiser only uses Order to sort
        /// members, so the gaps change nothing.
        /// </summary>
        [DataMember(IsRequired = true, Order = 7)]
        public int PlayerWidth { get; set; }
        [DataMember(IsRequired = true, Order = 8)]
        public int PlayerHeight { get; set; }

        [DataMember(IsRequired = false, Order = 12)]
        public int ScreenWidth { get; set; }
        [DataMember(IsRequired = false, Order = 13)]
        public int ScreenHeight { get; set; }
        [DataMember(IsRequired = false, Order = 14)]
        public int ScreenPosX { get; set; }
        [DataMember(IsRequired = false, Order = 15)]
        public int ScreenPosY { get; set; }
        [DataMember(IsRequired = false, Order = 16)]
        public int LayerId { get; set; }
        [DataMember(IsRequired = false, Order = 17)]
        public string ScreenLayoutName { get; set; }
        [DataMember(IsRequired = false, Order = 18)]
        public ScreenshotDTO Screenshot { get; set; }
        [DataMember(IsRequired = false, Order = 19)]
        public int Rotation { get; set; }

        /// <summary>
        /// Screen comes before Player in this parameter list, while Player comes first in the
        /// contract; callers must pass them in this order.
        /// </summary>
        public ScreenStatusDTO(ScreenItemDTO Screen, PlayerItemDTO Player, int PlayerWidth, int PlayerHeight, int ScreenWidth, int ScreenHeight, int ScreenPosX, int ScreenPosY, int LayerId, string ScreenLayoutName, ScreenshotDTO Screenshot, int Rotation)
        {
            this.Screen = Screen;
            this.Player = Player;
            this.PlayerWidth = PlayerWidth;
            this.PlayerHeight = PlayerHeight;
            this.ScreenWidth = ScreenWidth;
            this.ScreenHeight = ScreenHeight;
            this.ScreenPosX = ScreenPosX;
            this.ScreenPosY = ScreenPosY;
            this.LayerId = LayerId;
            this.ScreenLayoutName = ScreenLayoutName;
            this.Screenshot = Screenshot;
            this.Rotation = Rotation;
        }
    }
}
