/*
 * Describes how content is drawn as a data contract: position, size, background, opacity,
 * transparency, stacking index, rotation and fit mode. Position and size are strings, so a value
 * like "100%" can sit alongside plain numbers. The shorter constructors fill in rotation 0 and fit
 * Meet and delegate to the full one. Fit is serialized through a private int field and read back
 * through a property that maps unknown numbers to Meet.
 */
using System;
using System.Runtime.Serialization;

namespace LorvoDex.Entities
{
    [DataContract()]
    public class RenderPropertiesDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public string PositionX { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string PositionY { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public string Width { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        public string Height { get; set; }

        [DataMember(Order = 5, IsRequired = true)]
        public string Background { get; set; }

        [DataMember(Order = 6, IsRequired = true)]
        public int Opacity { get; set; }

        [DataMember(Order = 7, IsRequired = true)]
        public string Transparency { get; set; }

        [DataMember(Order = 8, IsRequired = true)]
        public int ZIndex { get; set; }

        [DataMember(Order = 9, IsRequired = true)]
        public int Rotation { get; set; }

        /// <summary>
        /// The field, not the Fit property, is the serialized member, so the payload carries a
        /// plain int. When the member is absent, the field keeps its default of 0.
        /// </summary>
        [DataMember(Order = 10, IsRequired = false)]
        private int _fit;
        public FitModes Fit
        {
            get
            {
                // A stored int that matches no FitModes member reads as Meet. The field itself is
                // left unchanged.
                if (Enum.IsDefined(typeof(FitModes), _fit))
                    return (FitModes)_fit;
                else
                    return FitModes.Meet;
            }
            set
            {
                // Stores the enum's underlying number without checking it; validation happens only
                // on read.
                _fit = (int)value;
            }
        }

        /// <summary>
        /// Fit is not set here, so it reads from _fit's default of 0 through the getter.
        /// </summary>
        public RenderPropertiesDTO()
        {
            PositionX = "0";
            PositionY = "0";
            Width = "100%";
            Height = "100%";
            Background = "FFFFFF";
            Opacity = 100;
            Transparency = "None";
            ZIndex = 0;
            Rotation = 0;
        }

        /// <summary>
        /// Delegates with rotation 0, and that overload then passes FitModes.Meet.
        /// </summary>
        public RenderPropertiesDTO(string positionX, string positionY, string width, string height, string background, int opacity, string transparency, int zindex) :
            this(positionX, positionY, width, height, background, opacity, transparency, zindex, 0)
        {
        }

        public RenderPropertiesDTO(string positionX, string positionY, string width, string height, string background, int opacity, string transparency, int zindex, int rotation) :
            this(positionX, positionY, width, height, background, opacity, transparency, zindex, rotation, FitModes.Meet)
        {
        }

        public RenderPropertiesDTO(string positionX, string positionY, string width, string height, string background, int opacity, string transparency, int zindex, int rotation, FitModes fit)
        {
            this.PositionX = positionX;
            this.PositionY = positionY;
            this.Width = width;
            this.Height = height;
            this.Background = background;
            this.Opacity = opacity;
            this.Transparency = transparency;
            this.ZIndex = zindex;
            this.Rotation = rotation;
            this.Fit = fit;
        }

        /// <summary>
        /// A null source throws on the first read. Fit is copied through its getter, so an unknown
        /// stored number arrives in the copy as Meet.
        /// </summary>
        public RenderPropertiesDTO(RenderPropertiesDTO renderPropertiesDTO)
        {
            this.PositionX = renderPropertiesDTO.PositionX;
            this.PositionY = renderPropertiesDTO.PositionY;
            this.Width = renderPropertiesDTO.Width;
            this.Height = renderPropertiesDTO.Height;
            this.Background = renderPropertiesDTO.Background;
            this.Opacity = renderPropertiesDTO.Opacity;
            this.Transparency = renderPropertiesDTO.Transparency;
            this.ZIndex = renderPropertiesDTO.ZIndex;
            this.Rotation = renderPropertiesDTO.Rotation;
            this.Fit = renderPropertiesDTO.Fit;
        }

        /// <summary>
        /// Fit prints its resolved enum name, so an unknown stored number shows as Meet.
        /// </summary>
        public override string ToString()
        {
            string returnValue = "RenderProperties " + Environment.NewLine;
            returnValue += "- PositionX: " + this.PositionX + Environment.NewLine;
            returnValue += "- PositionY: " + this.PositionY + Environment.NewLine;
            returnValue += "- Width: " + this.Width + Environment.NewLine;
            returnValue += "- Height: " + this.Height + Environment.NewLine;
            returnValue += "- Background: " + this.Background + Environment.NewLine;
            returnValue += "- Opacity: " + this.Opacity + Environment.NewLine;
            returnValue += "- Transparency: " + this.Transparency + Environment.NewLine;
            returnValue += "- ZIndex: " + this.ZIndex + Environment.NewLine;
            returnValue += "- Rotation: " + this.Rotation + Environment.NewLine;
            returnValue += "- Fit: " + this.Fit + Environment.NewLine;

            return returnValue;
        }
    }
}
