/*
 * Declares two sides of status and message exchange. IClientServer holds an inbound queue of IPC
 * messages and an outbound queue of status items, and reports events. IClientServerMethods offers
 * the same Status and SendMessage calls with an extra process handle argument.
 */
using LORSADEX.Core;
using LORSADEX.IPComm.Events;
using LORSADEX.Plugins;


namespace LORSADEX.IPComm
{
    public interface IClientServer
    {
        MessageQueue<IIpcMessage> Messages { get; set; }
        MessageQueue<IpcStatus> OutBox { get; set; }
        void Status(EVENT_TYPE type);
        void Status(EVENT_TYPE type, string message);
        void SendMessage(string message);
        void SetHandler(IViewerPluginHandler handler);
    }

    public interface IClientServerMethods
    {
        void Register(string client);
        void Status(System.IntPtr process, EVENT_TYPE type);
        void Status(System.IntPtr process, EVENT_TYPE type, string message);
        void SendMessage(System.IntPtr process, string message);
    }
}
