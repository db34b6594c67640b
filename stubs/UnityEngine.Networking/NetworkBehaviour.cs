// Stand-in for the Unity engine's UNet objects: NetworkBehaviour, NetworkIdentity and the UNet attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
        public string hook;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
        public int channel = Channels.DefaultReliable;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
        public int channel = Channels.DefaultReliable;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class TargetRpcAttribute : Attribute
    {
        public int channel = Channels.DefaultReliable;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServerAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServerCallbackAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientCallbackAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkSettingsAttribute : Attribute
    {
        public int channel = Channels.DefaultReliable;
        public float sendInterval = 0.1f;
    }

    /// <summary>
    /// Base of a networked script. There is no weaver here: code already in its post-weaver form
    /// (CallRpcX/CallCmdX writing a NetworkWriter, NetworkX SyncVar setters) runs through the
    /// Send*Internal and SetSyncVar members below, and a [Command]/[ClientRpc] method called
    /// directly simply runs where it is called. For a [SyncVar(hook=..)] field that has no
    /// generated NetworkX setter, the stand-in does the weaver's part: once a frame it calls the
    /// hook with the field's new value when it changed on a host.
    /// </summary>
    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

        private enum InvokeKind
        {
            Command,
            ClientRpc,
        }

        private sealed class Invoker
        {
            public InvokeKind Kind;
            public Type InvokeClass;
            public CmdDelegate Function;
        }

        private static readonly Dictionary<int, Invoker> sInvokers = new Dictionary<int, Invoker>();
        private static readonly Dictionary<Type, (FieldInfo field, MethodInfo hook)[]> sHookedFields = new Dictionary<Type, (FieldInfo, MethodInfo)[]>();

        private uint mDirtyBits;
        private NetworkIdentity mIdentity;
        private Dictionary<FieldInfo, object> mHookSnapshot;

        public bool isServer { get { return Identity != null && Identity.isServer; } }
        public bool isClient { get { return Identity != null && Identity.isClient; } }
        public bool isLocalPlayer { get { return Identity != null && Identity.isLocalPlayer; } }
        public bool hasAuthority { get { return Identity != null && Identity.hasAuthority; } }
        public bool localPlayerAuthority { get { return Identity != null && Identity.localPlayerAuthority; } }
        public NetworkInstanceId netId { get { return Identity == null ? NetworkInstanceId.Zero : Identity.netId; } }
        public NetworkConnection connectionToServer { get { return Identity == null ? null : Identity.connectionToServer; } }
        public NetworkConnection connectionToClient { get { return Identity == null ? null : Identity.connectionToClient; } }
        public short playerControllerId { get { return Identity == null ? (short)-1 : Identity.playerControllerId; } }

        protected uint syncVarDirtyBits
        {
            get { return mDirtyBits; }
        }

        protected bool syncVarHookGuard { get; set; }

        private NetworkIdentity Identity
        {
            get
            {
                if (mIdentity == null)
                {
                    mIdentity = GetComponent<NetworkIdentity>();
                }
                return mIdentity;
            }
        }

        protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
        {
            Register(InvokeKind.Command, invokeClass, cmdHash, func);
        }

        protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
        {
            Register(InvokeKind.ClientRpc, invokeClass, cmdHash, func);
        }

        private static void Register(InvokeKind kind, Type invokeClass, int cmdHash, CmdDelegate func)
        {
            if (!sInvokers.ContainsKey(cmdHash))
            {
                sInvokers[cmdHash] = new Invoker { Kind = kind, InvokeClass = invokeClass, Function = func };
            }
        }

        /// <summary>Runs the command on the server's object (the same object in this one process).</summary>
        protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
        {
            // UNet checks for a ready client connection here and sends the command message to the
            // server over it, on channelId. This stub instead needs an active NetworkServer,
            // ignores channelId and runs the command inside this call, so its effects are visible
            // as soon as the call returns.
            if (!isLocalPlayer && !hasAuthority)
            {
                Debug.LogWarning("Trying to send command for object without authority.");
                return;
            }
            if (!NetworkServer.active)
            {
                Debug.LogError("Send command attempted with no client running [client=" + connectionToServer + "].");
                return;
            }
            Dispatch(writer.ToArray(), InvokeKind.Command, cmdName);
        }

        /// <summary>Runs the RPC on the clients' copy: in one process that is this object, once.</summary>
        protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
        {
            if (!isServer)
            {
                Debug.LogWarning("ClientRpc call on un-spawned object");
                return;
            }
            // UNet sends the RPC on channelId to every ready connection. This stub ignores
            // channelId and runs the RPC once, inside this call, and only when NetworkServer
            // reports a ready client.
            if (NetworkServer.HasReadyClient)
            {
                Dispatch(writer.ToArray(), InvokeKind.ClientRpc, rpcName);
            }
        }

        protected void SendTargetRPCInternal(NetworkConnection conn, NetworkWriter writer, int channelId, string rpcName)
        {
            if (!isServer)
            {
                Debug.LogWarning("TargetRpc call on un-spawned object");
                return;
            }
            // UNet sends a TargetRpc only to conn, on channelId. This stub ignores channelId and,
            // once conn passes this check, runs the RPC on the object in this process whichever
            // connection was passed.
            if (conn != null && conn.mClient != null && conn.isReady)
            {
                Dispatch(writer.ToArray(), InvokeKind.ClientRpc, rpcName);
            }
        }

        /// <summary>Reads the header the generated code wrote (size, type, hash, netId) and calls the handler.</summary>
        private static void Dispatch(byte[] message, InvokeKind kind, string name)
        {
            var reader = new NetworkReader(message);
            reader.ReadUInt16();
            reader.ReadInt16();
            int hash = (int)reader.ReadPackedUInt32();
            NetworkInstanceId id = reader.ReadNetworkId();
            NetworkIdentity target = NetworkServer.FindIdentity(id);
            if (target == null)
            {
                Debug.LogWarning("Did not find target for " + kind + " message for " + id);
                return;
            }
            Invoker invoker;
            if (!sInvokers.TryGetValue(hash, out invoker) || invoker.Kind != kind)
            {
                Debug.LogError("Found no receiver for incoming " + kind + " [" + name + "] on " + target.gameObject + " [netId=" + id + "].");
                return;
            }
            NetworkBehaviour behaviour = target.Behaviours.FirstOrDefault(b => invoker.InvokeClass.IsInstanceOfType(b));
            if (behaviour == null)
            {
                Debug.LogError("Found no behaviour for incoming " + kind + " [" + name + "] on " + target.gameObject + " [netId=" + id + "].");
                return;
            }
            try
            {
                invoker.Function(behaviour, reader);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
        {
            if (!EqualityComparer<T>.Default.Equals(value, fieldValue))
            {
                SetDirtyBit(dirtyBit);
                fieldValue = value;
            }
        }

        public void SetDirtyBit(uint dirtyBit)
        {
            mDirtyBits |= dirtyBit;
        }

        public void ClearAllDirtyBits()
        {
            // UNet also records the current time as the last send time here; this stub only clears
            // the mask.
            mDirtyBits = 0;
        }

        /// <summary>The base writes an empty dirty mask on the delta path, as the engine's does.</summary>
        public virtual bool OnSerialize(NetworkWriter writer, bool initialState)
        {
            if (!initialState)
            {
                writer.WritePackedUInt32(0);
            }
            return false;
        }

        public virtual void OnDeserialize(NetworkReader reader, bool initialState)
        {
            if (!initialState)
            {
                reader.ReadPackedUInt32();
            }
        }

        public virtual void PreStartClient()
        {
        }

        public virtual void OnNetworkDestroy()
        {
        }

        public virtual void OnStartServer()
        {
        }

        public virtual void OnStartClient()
        {
        }

        public virtual void OnStartLocalPlayer()
        {
        }

        public virtual void OnStartAuthority()
        {
        }

        public virtual void OnStopAuthority()
        {
        }

        public virtual int GetNetworkChannel()
        {
            var settings = (NetworkSettingsAttribute)Attribute.GetCustomAttribute(GetType(), typeof(NetworkSettingsAttribute), true);
            return settings == null ? Channels.DefaultReliable : settings.channel;
        }

        public virtual float GetNetworkSendInterval()
        {
            var settings = (NetworkSettingsAttribute)Attribute.GetCustomAttribute(GetType(), typeof(NetworkSettingsAttribute), true);
            return settings == null ? 0.1f : settings.sendInterval;
        }

        /// <summary>At spawn: the values later changes of un-weaved hooked SyncVars are seen against.</summary>
        internal void TakeHookSnapshot()
        {
            mHookSnapshot = HookedFields(GetType()).ToDictionary(h => h.field, h => h.field.GetValue(this));
        }

        /// <summary>Once a frame while spawned: hooks for un-weaved SyncVars, then the dirty state is sent (serialized) and cleared.</summary>
        internal void NetworkFrame(bool runHooks)
        {
            var hooked = HookedFields(GetType());
            if (hooked.Length > 0)
            {
                if (mHookSnapshot == null)
                {
                    TakeHookSnapshot();
                }
                foreach (var (field, hook) in hooked)
                {
                    object value = field.GetValue(this);
                    if (Equals(value, mHookSnapshot[field]))
                    {
                        continue;
                    }
                    if (runHooks)
                    {
                        try
                        {
                            hook.Invoke(this, BindingFlags.DoNotWrapExceptions, null, new[] { value }, null);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                    mHookSnapshot[field] = field.GetValue(this);
                }
            }
            if (mDirtyBits != 0)
            {
                try
                {
                    OnSerialize(new NetworkWriter(), false);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                ClearAllDirtyBits();
            }
        }

        /// <summary>[SyncVar(hook)] fields of the type (and its bases) with no generated "Network" + name setter.</summary>
        private static (FieldInfo field, MethodInfo hook)[] HookedFields(Type type)
        {
            lock (sHookedFields)
            {
                (FieldInfo, MethodInfo)[] found;
                if (sHookedFields.TryGetValue(type, out found))
                {
                    return found;
                }
                var list = new List<(FieldInfo, MethodInfo)>();
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != null && t != typeof(NetworkBehaviour); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(flags))
                    {
                        var sync = field.GetCustomAttribute<SyncVarAttribute>();
                        if (sync == null || string.IsNullOrEmpty(sync.hook) || t.GetProperty("Network" + field.Name, flags) != null)
                        {
                            continue;
                        }
                        MethodInfo hook = null;
                        for (Type h = t; h != null && hook == null; h = h.BaseType)
                        {
                            hook = h.GetMethods(flags).FirstOrDefault(m => m.Name == sync.hook && m.GetParameters().Length == 1);
                        }
                        if (hook != null)
                        {
                            list.Add((field, hook));
                        }
                    }
                }
                found = list.ToArray();
                sHookedFields[type] = found;
                return found;
            }
        }
    }

    /// <summary>The network id of a GameObject and its place on server and client.</summary>
    [DisallowMultipleComponent]
    public sealed class NetworkIdentity : MonoBehaviour
    {
        [SerializeField] private bool m_ServerOnly;
        [SerializeField] private bool m_LocalPlayerAuthority;

        internal NetworkInstanceId mNetId;
        internal bool mIsServer;
        internal bool mIsClient;
        internal bool mIsLocalPlayer;
        internal bool mHasAuthority;
        internal short mPlayerControllerId = -1;
        internal NetworkConnection mConnectionToClient;
        internal NetworkConnection mConnectionToServer;
        internal NetworkConnection mClientAuthorityOwner;

        public NetworkInstanceId netId { get { return mNetId; } }
        public bool isServer { get { return mIsServer && NetworkServer.active; } }
        public bool isClient { get { return mIsClient; } }
        public bool isLocalPlayer { get { return mIsLocalPlayer; } }
        public bool hasAuthority { get { return mHasAuthority; } }
        public short playerControllerId { get { return mPlayerControllerId; } }
        public NetworkConnection connectionToClient { get { return mConnectionToClient; } }
        public NetworkConnection connectionToServer { get { return mConnectionToServer; } }
        public NetworkConnection clientAuthorityOwner { get { return mClientAuthorityOwner; } }

        public bool serverOnly
        {
            get { return m_ServerOnly; }
            set { m_ServerOnly = value; }
        }

        public bool localPlayerAuthority
        {
            get { return m_LocalPlayerAuthority; }
            set { m_LocalPlayerAuthority = value; }
        }

        internal NetworkBehaviour[] Behaviours
        {
            get { return GetComponents<NetworkBehaviour>(); }
        }

        public bool AssignClientAuthority(NetworkConnection conn)
        {
            // Unlike UNet, this stub does not refuse an object without localPlayerAuthority, and
            // it refuses any existing owner, even when conn already is that owner.
            if (!isServer || mClientAuthorityOwner != null || conn == null)
            {
                Debug.LogError("AssignClientAuthority for " + gameObject + " refused (not spawned on the server, already owned, or no connection).");
                return false;
            }
            mClientAuthorityOwner = conn;
            conn.clientOwnedObjects.Add(mNetId);
            UpdateAuthority();
            return true;
        }

        public bool RemoveClientAuthority(NetworkConnection conn)
        {
            // Unlike UNet, this stub does not require running on the server and does not refuse a
            // player object; it checks only that conn is the current owner.
            if (mClientAuthorityOwner == null || mClientAuthorityOwner != conn)
            {
                Debug.LogError("RemoveClientAuthority for " + gameObject + " refused: the connection does not own it.");
                return false;
            }
            conn.clientOwnedObjects.Remove(mNetId);
            mClientAuthorityOwner = null;
            UpdateAuthority();
            return true;
        }

        /// <summary>
        /// Authority is this process's when no client owns the object (server authority) or its
        /// owner is the process's own client. A player object is owned by its connection when it
        /// has localPlayerAuthority, as in the engine.
        /// </summary>
        internal void UpdateAuthority()
        {
            NetworkConnection owner = mClientAuthorityOwner ?? (mPlayerControllerId >= 0 && m_LocalPlayerAuthority ? mConnectionToClient : null);
            bool authority = owner == null ? mIsServer : owner.IsProcessOwn;
            if (authority == mHasAuthority)
            {
                return;
            }
            mHasAuthority = authority;
            if (mIsClient)
            {
                foreach (NetworkBehaviour b in Behaviours)
                {
                    if (authority)
                    {
                        b.OnStartAuthority();
                    }
                    else
                    {
                        b.OnStopAuthority();
                    }
                }
            }
        }

        internal void StartServer(NetworkInstanceId id)
        {
            mNetId = id;
            mIsServer = true;
            foreach (NetworkBehaviour b in Behaviours)
            {
                b.TakeHookSnapshot();
            }
            foreach (NetworkBehaviour b in Behaviours)
            {
                b.OnStartServer();
            }
        }

        internal void StartClient(NetworkConnection toServer)
        {
            if (mIsClient)
            {
                return;
            }
            mIsClient = true;
            mConnectionToServer = toServer;
            foreach (NetworkBehaviour b in Behaviours)
            {
                b.PreStartClient();
                b.OnStartClient();
            }
            RefreshLocalPlayer();
            UpdateAuthority();
        }

        /// <summary>A player object of the process's own client becomes its local player.</summary>
        internal void RefreshLocalPlayer()
        {
            bool local = mIsClient && mPlayerControllerId >= 0 && mConnectionToClient != null && mConnectionToClient.IsProcessOwn
                && mConnectionToClient.playerControllers.Any(p => p.gameObject == gameObject);
            if (local == mIsLocalPlayer)
            {
                return;
            }
            mIsLocalPlayer = local;
            if (local)
            {
                foreach (NetworkBehaviour b in Behaviours)
                {
                    b.OnStartLocalPlayer();
                }
            }
        }

        internal void NetworkDestroyed()
        {
            if (mIsClient)
            {
                foreach (NetworkBehaviour b in Behaviours)
                {
                    try
                    {
                        b.OnNetworkDestroy();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
            if (mClientAuthorityOwner != null)
            {
                mClientAuthorityOwner.clientOwnedObjects.Remove(mNetId);
            }
            mNetId = NetworkInstanceId.Zero;
            mIsServer = false;
            mIsClient = false;
            mIsLocalPlayer = false;
            mHasAuthority = false;
            mClientAuthorityOwner = null;
            mConnectionToServer = null;
        }

        private void OnDestroy()
        {
            NetworkServer.Forget(this);
        }
    }
}
