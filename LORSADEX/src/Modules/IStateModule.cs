/*
 * Declares a read-only flag that reports whether a module's state has changed.
 */
namespace LORSADEX.Modules
{
    public interface IStateModule
    {
        bool StateChanged { get; }
    }
}
