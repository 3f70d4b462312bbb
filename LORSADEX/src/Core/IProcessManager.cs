/*
 * Watches the processes the player starts.
 */
namespace LORSADEX.Core
{
    public interface IProcessManager
    {
        void VerifyExit(string name);
    }
}
