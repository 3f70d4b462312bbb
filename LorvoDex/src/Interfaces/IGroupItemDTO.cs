/*
 * Any implementer exposes a settable ID and Name and a read-only GroupTypes Type.
 */
using LorvoDex.Entities;

namespace LorvoDex.Interfaces
{
    public interface IGroupItemDTO
    {
        int ID { get; set; }
        string Name { get; set; }
        GroupTypes Type { get; }
    }    
}
