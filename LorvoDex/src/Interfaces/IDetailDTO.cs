/*
 * Any implementer carries a settable integer ID, a Name and a BaseDetailDTO.
 */
namespace LorvoDex.Interfaces
{
    public interface IDetailDTO
    {
        int ID { get; set; }
        string Name { get; set; }
        LorvoDex.Entities.BaseDetailDTO BaseDetail { get; set; }
    }    
}
