/*
 * Defines the handler type for ICoordinator.LayoutChangeEvent, which receives the sender and
 * LayoutChangeEventArgs.
 */
namespace LORSADEX.Core.Events
{
    public delegate void LayoutChange(object sender, LayoutChangeEventArgs args);

    public class LayoutChangeEventArgs : System.EventArgs
    {
    }
}
