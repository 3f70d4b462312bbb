/*
 * Groups the screen-layout setups of one site; the layout list must be present on read, while
 * SiteID is optional and stays 0 if absent.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LorvoDex.Entities.Combined
{
    [DataContract]
    public class SiteSetupDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public List<SetupScreenLayoutDTO> ScreenLayouts { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public int SiteID { get; set; }

        public SiteSetupDTO()
        {
        }
    }
}
