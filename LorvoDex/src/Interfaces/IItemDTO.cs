/*
 * Minimal contract: any implementer exposes a settable integer ID and a string Name.
 */
namespace LorvoDex.Interfaces
{
    public interface IItemDTO
    {
        int ID { get; set; }
        string Name { get; set; }
    }    
}
