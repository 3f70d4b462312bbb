/*
 * Names a screen layout by ID and optionally lists the layer/media pairs to set up in it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LorvoDex.Entities.Combined
{
    [DataContract]
    public class SetupScreenLayoutDTO
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }

        /// <summary>
        /// Shares Order 1 with ID; sorting by name puts ID first.
        /// </summary>
        [DataMember(Order = 1, IsRequired = false)]
        public List<LayoutContentDTO> LayoutContent { get; set; }

        public SetupScreenLayoutDTO()
        {
        }
    }
}
