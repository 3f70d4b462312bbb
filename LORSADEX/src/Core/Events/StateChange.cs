/*
 * Defines the event handler signature for state changes, which receives the sender and
 * StateChangeEventArgs.
 */
namespace LORSADEX.Core.Events
{
    public delegate void StateChange(object sender, StateChangeEventArgs args);

    public class StateChangeEventArgs : System.EventArgs
    {
    }
}
