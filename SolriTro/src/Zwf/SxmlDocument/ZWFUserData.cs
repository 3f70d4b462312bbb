/*
 * Declares a type with no members beyond its default constructor.
 */
namespace SolriTro.Zwf.SxmlDocument
{
    public class ZWFUserData
    {
    }
}
