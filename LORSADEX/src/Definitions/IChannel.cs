/*
 * Describes a named channel identified by an integer Id.
 */
namespace LORSADEX.Definitions
{
    public interface IChannel
    {
        string Name { get; set; }
        int Id { get; set; }
    }
}
