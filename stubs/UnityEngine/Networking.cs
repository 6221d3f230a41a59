// Plain in-process stand-in for Unity's networking (UnityEngine.Networking): no sockets. A host
// links a server copy and remote copies of a networked object; a client's command reaches the
// server copy, and a synced field set on the server reaches the remote copies at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Method)]
    public class Command : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVar : Attribute { public string hook; }

    public struct NetworkInstanceId
    {
        public uint Value;
        public NetworkInstanceId(uint value) { Value = value; }
    }

    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter writer;
        public NetworkWriter() { writer = new BinaryWriter(stream, Encoding.UTF8); }
        public void Write(short value) => writer.Write(value);
        public void Write(string value) => writer.Write(value ?? "");
        public void Write(NetworkInstanceId id) => WritePackedUInt32(id.Value);
        /// <summary>Seven bits a byte, low first.</summary>
        public void WritePackedUInt32(uint value)
        {
            do { byte b = (byte)(value & 0x7f); value >>= 7; writer.Write((byte)(value != 0 ? b | 0x80 : b)); } while (value != 0);
        }
        public byte[] ToArray() => stream.ToArray();
    }

    public class NetworkReader
    {
        readonly BinaryReader reader;
        public NetworkReader(byte[] data) { reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8); }
        public short ReadInt16() => reader.ReadInt16();
        public string ReadString() => reader.ReadString();
        public NetworkInstanceId ReadNetworkId() => new NetworkInstanceId(ReadPackedUInt32());
        public uint ReadPackedUInt32()
        {
            uint value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = reader.ReadByte();
                value |= (uint)(b & 0x7f) << shift;
                if ((b & 0x80) == 0) return value;
            }
        }
    }

    public static class NetworkServer
    {
        public static bool active { get; internal set; }
        public static bool localClientActive { get; internal set; }
    }

    public static class NetworkClient
    {
        public static bool active { get; internal set; }
    }

    public static class NetworkCRC
    {
        static readonly Dictionary<string, int> behaviours = new Dictionary<string, int>();
        public static void RegisterBehaviour(string name, int channel) => behaviours[name] = channel;
    }

    /// <summary>Which copy of a networked object this is.</summary>
    public class NetworkIdentity : MonoBehaviour
    {
        public NetworkInstanceId netId { get; internal set; }
        public bool isServer { get; internal set; }
        public bool isLocalPlayer { get; internal set; }
    }

    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);
        static readonly Dictionary<int, CmdDelegate> commands = new Dictionary<int, CmdDelegate>();

        protected uint syncVarDirtyBits;
        protected bool syncVarHookGuard { get; set; }
        NetworkIdentity identity => GetComponent<NetworkIdentity>();
        public bool isServer => identity != null && identity.isServer;
        public bool isLocalPlayer => identity != null && identity.isLocalPlayer;

        protected static void RegisterCommandDelegate(Type type, int cmdHash, CmdDelegate call) => commands[cmdHash] = call;

        /// <summary>Delivers the command to the server copy of the object named in the message.</summary>
        protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
        {
            var reader = new NetworkReader(writer.ToArray());
            reader.ReadInt16();
            reader.ReadInt16();
            int hash = (int)reader.ReadPackedUInt32();
            NetworkInstanceId id = reader.ReadNetworkId();
            NetworkBehaviour target = NetworkHost.Copies(id).Where(c => c.isServer).Select(c => (NetworkBehaviour)c.GetComponent(GetType())).FirstOrDefault();
            if (target != null && commands.TryGetValue(hash, out var call)) call(target, reader);
        }

        /// <summary>Sets a synced field; on the server the change goes to the remote copies.</summary>
        protected void SetSyncVar<T>(T value, ref T field, uint dirtyBit)
        {
            if (Equals(value, field)) return;
            field = value;
            syncVarDirtyBits |= dirtyBit;
            if (!isServer) return;
            var writer = new NetworkWriter();
            OnSerialize(writer, false);
            syncVarDirtyBits = 0;
            foreach (var copy in NetworkHost.Copies(identity.netId).Where(c => !c.isServer))
                ((NetworkBehaviour)copy.GetComponent(GetType())).OnDeserialize(new NetworkReader(writer.ToArray()), false);
        }

        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) => false;
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
    }

    /// <summary>Host: starts the host and spawns copies of networked objects.</summary>
    public static class NetworkHost
    {
        static readonly List<NetworkIdentity> copies = new List<NetworkIdentity>();
        static uint nextId = 1;

        internal static IEnumerable<NetworkIdentity> Copies(NetworkInstanceId id) => copies.Where(c => c && c.netId.Value == id.Value);

        /// <summary>This process is server and client at once, as a Unity host is.</summary>
        public static void StartHost()
        {
            copies.Clear();
            NetworkServer.active = NetworkClient.active = NetworkServer.localClientActive = true;
        }

        /// <summary>Gives the server copy and its remote copies one netId; each remote copy gets
        /// the server copy's full state, as a late joiner does.</summary>
        public static void Spawn(NetworkIdentity serverCopy, bool serverOwnsPlayer, params (NetworkIdentity copy, bool isLocalPlayer)[] remote)
        {
            var id = new NetworkInstanceId(nextId++);
            serverCopy.netId = id; serverCopy.isServer = true; serverCopy.isLocalPlayer = serverOwnsPlayer;
            copies.Add(serverCopy);
            foreach (var (copy, local) in remote)
            {
                copy.netId = id; copy.isServer = false; copy.isLocalPlayer = local;
                copies.Add(copy);
                foreach (var nb in serverCopy.GetComponents<NetworkBehaviour>())
                {
                    var writer = new NetworkWriter();
                    nb.OnSerialize(writer, true);
                    ((NetworkBehaviour)copy.GetComponent(nb.GetType())).OnDeserialize(new NetworkReader(writer.ToArray()), true);
                }
            }
        }
    }
}
