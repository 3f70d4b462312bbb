/*
 * Declares a single operation that registers a new player by name.
 */
namespace LORSADEX.IPComm
{
    public interface IMediatorObject
    {
        void RegisterNewPlayer(string name);
    }
}
