/*
 * Declares the server's events and channel name, the events a client raises, and the commands a
 * server can invoke on a client. Most commands take a string, while Init and Load take byte
 * arrays, the type that Serialize on entries and display settings returns.
 */
using System;
using LORSADEX.IPComm.Events;

namespace LORSADEX.IPComm
{
    public interface IServer
    {
        event RegisteredClient RegisteredClientEvent;

        event Message MessageEvent;

        string ChannelName { get; set; }

    }

    public interface IServerClientEvents
    {
        event RegisterClient RegisterClientEvent;
        event Message MessageEvent;
        event LogMessage LogMessageEvent;
    }

    public interface IServerClientMethods
    {
        void Init(byte[] data);
        void Load(byte[] data);
         void Show(string data);
        void Hide(string data);
        void Wait(string data);
        void StartPlayback(string data);
        void StopPlayback(string data);
        void Shutdown(string data);
        void SendMessage(string message);
        string GetViewerType();
        IntPtr GetProcessId();
        void BringToFront(string data);
    }

    /// <summary>
    /// A mutable value type that bundles one event's client, kind, type text, process handle and
    /// data; assignment copies it.
    /// </summary>
    public struct ServerEventObject
    {
        public string Client;
        public EVENT_TYPE EventType;
        public string Type;
        public IntPtr Process;
        public string Data;
    }
}
