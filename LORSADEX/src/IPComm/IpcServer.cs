using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using LORSADEX.IPComm.Events;

namespace LORSADEX.IPComm
{
    /// <summary>
    /// The player's side of the viewer IPC: serves IpcServerRemoteObject at
    /// ipc://ChannelName/ServerRemoteMethods, hands each registering viewer on as a proxy to its
    /// callback object, and passes the viewers' status messages on.
    /// </summary>
    public class IpcServer : IServer
    {
        private log4net.ILog log = log4net.LogManager.GetLogger(typeof(IpcServer));
        private IpcServerChannel sChannel;
        private IpcClientChannel cChannel;

        public event RegisteredClient RegisteredClientEvent;

        public event Message MessageEvent;

        public string ChannelName { get; set; }

        public IpcServer(string channelName)
        {
            ChannelName = channelName;
            // each channel needs its own name, and Mono cannot secure an IPC channel
            sChannel = new IpcServerChannel(channelName, channelName);
            ChannelServices.RegisterChannel(sChannel, false);
            cChannel = new IpcClientChannel(new Hashtable { { "name", "client" + channelName } }, null);
            ChannelServices.RegisterChannel(cChannel, false);

            IpcServerRemoteObject server = IpcServerRemoteObject.Instance;
            RemotingServices.Marshal(server, "ServerRemoteMethods");
            server.RegisterClientEvent += server_RegisterClientEvent;
            server.MessageEvent += (sender, args) => MessageEvent?.Invoke(this, args);
            server.LogMessageEvent += (sender, args) => log.Debug(args.Message.Process + " " + args.Message.Data);
        }

        private void server_RegisterClientEvent(object sender, RegisterClientEventArgs args)
        {
            // a viewer that is already registered announces itself once more without its address
            if (!string.IsNullOrEmpty(args.Client))
            {
                IServerClientMethods client = (IServerClientMethods)Activator.GetObject(typeof(IServerClientMethods), args.Client);
                RegisteredClientEvent?.Invoke(this, new RegisteredClientEventArgs(client));
            }
        }

        public void Stop()
        {
            IpcServerRemoteObject.Instance.Stop();
            ChannelServices.UnregisterChannel(sChannel);
            ChannelServices.UnregisterChannel(cChannel);
        }
    }
}
