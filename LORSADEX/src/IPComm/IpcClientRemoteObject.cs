/*
 * Receives the player's commands inside a viewer: the player calls these IServerClientMethods
 * members through a remoting proxy, and each one wraps its argument in an IpcMessage of the
 * matching COMMAND_TYPE and raises CommandEvent through SendCommand. Init and Load carry
 * binary-formatted region settings and a playlist entry, which are rebuilt through a binder that
 * admits only a fixed set of types. The other commands pass their string through as Message. The
 * lease settings decide how long the object stays reachable, and GetViewerType and GetProcessId
 * report ClientType and the process id.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using LORSADEX.IPComm.Events;
using LORSADEX.Definitions;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using System.Linq;
using LorvoDex.Entities;
using LORSADEX.Core;

namespace LORSADEX.IPComm
{
    public class IpcClientRemoteObject : MarshalByRefObject, IServerClientMethods
    {
        public event Command CommandEvent;
        private string m_type;
        /// <summary>
        /// Held as an IntPtr to match GetProcessId; the constructor fills it with the current
        /// process's id.
        /// </summary>
        private IntPtr processId = IntPtr.Zero;

        public IpcClientRemoteObject()
        {
            this.ProcessId = new IntPtr(System.Diagnostics.Process.GetCurrentProcess().Id);
        }

        public IntPtr ProcessId
        {
            get
            {
                return processId;
            }
            set
            {
                processId = value;
            }
        }

        /// <summary>
        /// Remoting calls this when the object is first marshalled, and lease times can only be set
        /// while the lease is Initial. The values are minutes: with an initial time of 5 the object
        /// stays reachable five minutes, and each call extends the lease to at least
        /// RenewOnCallTime.
        /// </summary>
        public override Object InitializeLifetimeService()
        {
            System.Runtime.Remoting.Lifetime.ILease lease =
              (System.Runtime.Remoting.Lifetime.ILease)base.InitializeLifetimeService();
            if (lease.CurrentState == System.Runtime.Remoting.Lifetime.LeaseState.Initial)
            {
                lease.InitialLeaseTime = TimeSpan.FromMinutes(LeaseProperties.InitialLeaseTime);
                lease.RenewOnCallTime = TimeSpan.FromMinutes(LeaseProperties.RenewOnCallTime);
                lease.SponsorshipTimeout = TimeSpan.FromMinutes(LeaseProperties.SponsorshipTimeout);
            }
            return lease;
        }
        
        public string ClientType
        {
            get
            {
                return m_type;
            }
            set
            {
                m_type = value;
            }
        }
        /// <summary>
        /// Handlers run synchronously, so the player's remote call returns only after they finish;
        /// with none attached, the message is dropped.
        /// </summary>
        public void SendCommand(IpcMessage command)
        {
            if (CommandEvent != null)
            {
                CommandEvent(this, new CommandEventArgs(command));
            }
        }

        /// <summary>
        /// A null array fails at data.Length, and any deserialization failure throws back to the
        /// player before a message is raised.
        /// </summary>
        public void Init(byte[] data)
        {
            IpcMessage msg = new IpcMessage(COMMAND_TYPE.INIT);
            msg.ViewerSettings = DeSerializeRegionSettings(data);
            SendCommand(msg);
        }
        public void Load(byte[] data)
        {
            IpcMessage msg = new IpcMessage(COMMAND_TYPE.LOAD);
            msg.PlayList = DeSerializePlayList(data);
            SendCommand(msg);
        }
        public void Show(string data)
        {
            IpcMessage msg = new IpcMessage(COMMAND_TYPE.SHOW);
            msg.Message = data;
            SendCommand(msg);
        }
        public void Hide(string data)
        {
            IpcMessage msg = new IpcMessage(COMMAND_TYPE.HIDE);
            msg.Message = data;
            SendCommand(msg);
        }
        public void StartPlayback(string data)
        {
            IpcMessage msg = new IpcMessage(COMMAND_TYPE.PLAY);
            msg.Message = data;
            SendCommand(msg);
        }
        public void StopPlayback(string data)
        {
            IpcMessage msg = new IpcMessage(COMMAND_TYPE.STOP);
            msg.Message = data;
            SendCommand(msg);
        }
        public void Shutdown(string data)
        {
            IpcMessage msg = new IpcMessage(COMMAND_TYPE.SHUTDOWN);
            msg.Message = data;
            SendCommand(msg);
        }
        public void Wait(string data)
        {
            IpcMessage msg = new IpcMessage(COMMAND_TYPE.WAIT);
            msg.Message = data;
            SendCommand(msg);
        }
        public void BringToFront(string data)
        {
            IpcMessage msg = new IpcMessage(COMMAND_TYPE.BRING_TO_FRONT);
            msg.Message = data;
            SendCommand(msg);
        }
        public void SendMessage(string message)
        {
            IpcMessage msg = new IpcMessage(COMMAND_TYPE.MESSAGE);
            msg.Message = message;
            SendCommand(msg);
        }
        public string GetViewerType()
        {
            return ClientType;
        }

        public IntPtr GetProcessId()
        {
            return ProcessId;
        }

        private IRegionDisplaySettings DeSerializeRegionSettings(byte[] data)
        {
            RegionDisplaySettings retVal = null;
            // Writing into a fresh stream and rewinding to 0 lets Deserialize start at the first
            // byte; the cast throws InvalidCastException if the root object is another allowed
            // type.
            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(data, 0, data.Length);
                ms.Position = 0;
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf =
                   new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                bf.Binder = new ViewerMessageBinder();
                retVal = (RegionDisplaySettings)bf.Deserialize(ms);
                bf = null;
            }
            return retVal;
        }

        /// <summary>
        /// Same steps as for region settings, except that the root object must be a PlayListEntry.
        /// </summary>
        private IPlayListEntry DeSerializePlayList(byte[] data)
        {
            PlayListEntry retVal = null;
            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(data, 0, data.Length);
                ms.Position = 0;
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf =
                   new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                bf.Binder = new ViewerMessageBinder();
                retVal = (PlayListEntry)bf.Deserialize(ms);
                bf = null;
            }
            return retVal;
        }

        /// <summary>
        /// Lets the binary formatter build only the types that the player's settings and playlist
        /// entries are made of: this SDK's definitions, plain values and enums, the lists and
        /// dictionaries holding them, colours, and a feed's address and file. Anything else in the
        /// data fails the message.
        /// </summary>
        private class ViewerMessageBinder : SerializationBinder
        {
            /// <summary>
            /// Types outside this SDK's assembly that are neither primitive nor enum but may still
            /// appear as field values.
            /// </summary>
            private static readonly Type[] values = { typeof(string), typeof(DateTime), typeof(TimeSpan), typeof(decimal), typeof(Guid), typeof(System.Drawing.Color), typeof(Uri), typeof(FileInfo) };
            /// <summary>
            /// Generic definitions allowed as containers; their type arguments must pass too, so
            /// List&lt;string&gt; is accepted while List&lt;object&gt; is refused.
            /// </summary>
            private static readonly Type[] containers = { typeof(Nullable<>), typeof(System.Collections.Generic.List<>), typeof(System.Collections.Generic.Dictionary<,>), typeof(System.Collections.Generic.KeyValuePair<,>) };

            /// <summary>
            /// Called for each type named in the stream; a name that does not resolve, or a refused
            /// type, throws SerializationException, which aborts the whole Deserialize.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !Allowed(type))
                {
                    throw new SerializationException("Type not allowed in a viewer message: " + typeName + ", " + assemblyName);
                }
                return type;
            }

            private static bool Allowed(Type type)
            {
                // An array is judged by its element type. Trace for Dictionary<string, List<int>>:
                // Dictionary<,> is a container, string is in values, List<> is a container and int
                // is primitive, so it passes.
                if (type.IsArray)
                {
                    return Allowed(type.GetElementType());
                }
                if (type.IsGenericType)
                {
                    Type definition = type.GetGenericTypeDefinition();
                    // a dictionary brings its key comparer along
                    bool comparer = definition.Namespace == "System.Collections.Generic" && definition.Name.EndsWith("EqualityComparer`1") && definition.Assembly == typeof(object).Assembly;
                    // The comparer test also needs the definition to come from the core library,
                    // so a same-named type from another assembly fails; the comparer's type
                    // argument must still pass.
                    return (containers.Contains(definition) || comparer) && type.GetGenericArguments().All(Allowed);
                }
                // Passes any type from this SDK's assembly, any primitive, any enum from any
                // assembly, or one of the listed values.
                return type.Assembly == typeof(IpcClientRemoteObject).Assembly || type.IsPrimitive || type.IsEnum || values.Contains(type);
            }
        }

    }
}
