/*
 * Declares the hook that Managers.pHook holds, which carries key, mouse and online-status events,
 * and a component's name with its active flag.
 */
namespace LORSADEX.Definitions
{
    using System.Windows.Forms;

    public interface IPlayerActivityHook
    {
        event KeyPress KeyPressEvent;

        event OnMouseActivity OnMouseActivityEvent;

        event OnlineStatusChange OnlineStatusChangeEvent;

        void OnlineStatusChange(bool isOnline);
    }

    public interface IPlayerState
    {
        string Name { get; }
        bool Active { get; }
    }
}
