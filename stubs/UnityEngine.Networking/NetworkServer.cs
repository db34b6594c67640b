// Stand-in for the Unity engine's UNet server, clients and connections: all of them inside this one process.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;

namespace UnityEngine.Networking
{
    /// <summary>
    /// One process is host, server and client. There is no transport between machines (play
    /// between two devices is out of reach here): a client "connects" only to the server running
    /// in this same process, and every client sees the server's own objects (as a host's local
    /// client does in the engine). The client made by the NetworkManager is the process's own: its
    /// player objects are the local players. Further clients (new NetworkClient().Connect(..),
    /// e.g. from a test) stand for other players: their players are remote players on the host.
    /// Messages, commands and RPCs are delivered at once, in the calling frame.
    /// </summary>
    public sealed class NetworkServer
    {
        private static readonly List<NetworkConnection> sConnections = new List<NetworkConnection>();
        private static readonly Dictionary<NetworkInstanceId, NetworkIdentity> sObjects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        private static readonly Dictionary<short, NetworkMessageDelegate> sHandlers = new Dictionary<short, NetworkMessageDelegate>();
        private static uint sLastNetId;
        /// <summary>The manager that started the server; it gets the server's connect/ready/add-player calls.</summary>
        internal static NetworkManager sManager;

        private NetworkServer()
        {
        }

        public static bool active { get; private set; }
        public static bool localClientActive { get; private set; }
        public static int listenPort { get; private set; }

        /// <summary>Indexed by connectionId; a closed connection leaves null, as in the engine.</summary>
        public static ReadOnlyCollection<NetworkConnection> connections
        {
            get { return sConnections.AsReadOnly(); }
        }

        public static Dictionary<NetworkInstanceId, NetworkIdentity> objects
        {
            get { return sObjects; }
        }

        internal static bool HasReadyClient
        {
            get { return sConnections.Any(c => c != null && c.isReady && c.mClient != null); }
        }

        private static IEnumerable<NetworkConnection> Live
        {
            get { return sConnections.Where(c => c != null).ToArray(); }
        }

        public static bool Listen(int serverPort)
        {
            return Listen(null, serverPort);
        }

        /// <summary>
        /// The address is ignored and no socket is opened, so this returns true even when the port
        /// is in use or the server already listens. The engine binds a socket and returns false
        /// when that fails.
        /// </summary>
        public static bool Listen(string ipAddress, int serverPort)
        {
            NetworkTransport.Init();
            NetworkLoop.Hook();
            active = true;
            listenPort = serverPort;
            return true;
        }

        /// <summary>Closes every connection and destroys the spawned objects; other clients than the host's own are told.</summary>
        public static void Shutdown()
        {
            if (!active)
            {
                return;
            }
            foreach (NetworkConnection conn in Live)
            {
                Drop(conn, !conn.IsLocalClient, false);
            }
            foreach (NetworkIdentity identity in sObjects.Values.ToArray())
            {
                sObjects.Remove(identity.netId);
                identity.NetworkDestroyed();
                Object.Destroy(identity.gameObject);
            }
            sConnections.Clear();
            active = false;
            localClientActive = false;
        }

        internal static void ForgetAll()
        {
            sConnections.Clear();
            sObjects.Clear();
            sHandlers.Clear();
            sManager = null;
            sLastNetId = 0;
            active = false;
            localClientActive = false;
        }

        /// <summary>Shutdown, and the handlers, ids and manager forgotten (for tests).</summary>
        public static void Reset()
        {
            Shutdown();
            ForgetAll();
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            sHandlers[msgType] = handler;
        }

        public static void UnregisterHandler(short msgType)
        {
            sHandlers.Remove(msgType);
        }

        public static void ClearHandlers()
        {
            sHandlers.Clear();
        }

        public static bool SendToAll(short msgType, MessageBase msg)
        {
            bool ok = true;
            foreach (NetworkConnection conn in Live)
            {
                ok &= conn.Send(msgType, msg);
            }
            return ok;
        }

        /// <summary>
        /// contextObj is ignored, so every ready connection gets the message. The engine, when
        /// given an object, sends only to that object's ready observers.
        /// </summary>
        public static bool SendToReady(GameObject contextObj, short msgType, MessageBase msg)
        {
            bool ok = true;
            foreach (NetworkConnection conn in Live.Where(c => c.isReady))
            {
                ok &= conn.Send(msgType, msg);
            }
            return ok;
        }

        public static void SendToClient(int connectionId, short msgType, MessageBase msg)
        {
            NetworkConnection conn = connectionId >= 0 && connectionId < sConnections.Count ? sConnections[connectionId] : null;
            if (conn == null)
            {
                Debug.LogError("Failed to send message to connection ID '" + connectionId + ", not found in connection list");
                return;
            }
            conn.Send(msgType, msg);
        }

        public static void SendToClientOfPlayer(GameObject player, short msgType, MessageBase msg)
        {
            NetworkConnection conn = Live.FirstOrDefault(c => c.playerControllers.Any(p => p.gameObject == player));
            if (conn == null)
            {
                Debug.LogError("Failed to send message to player object '" + player + ", not found in connection list");
                return;
            }
            conn.Send(msgType, msg);
        }

        public static void Spawn(GameObject obj)
        {
            if (!active)
            {
                Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server.");
                return;
            }
            SpawnObject(obj);
        }

        public static bool SpawnWithClientAuthority(GameObject obj, GameObject player)
        {
            NetworkIdentity playerIdentity = player == null ? null : player.GetComponent<NetworkIdentity>();
            if (playerIdentity == null || playerIdentity.connectionToClient == null)
            {
                Debug.LogError("SpawnWithClientAuthority player object has no NetworkIdentity or no connection");
                return false;
            }
            return SpawnWithClientAuthority(obj, playerIdentity.connectionToClient);
        }

        public static bool SpawnWithClientAuthority(GameObject obj, NetworkConnection conn)
        {
            if (conn == null || !conn.isReady)
            {
                Debug.LogError("SpawnWithClientAuthority NetworkConnection is not ready!");
                return false;
            }
            Spawn(obj);
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            return identity != null && identity.isServer && identity.AssignClientAuthority(conn);
        }

        /// <summary>Scenes are not written, so there are no scene objects to spawn.</summary>
        public static bool SpawnObjects()
        {
            return active;
        }

        public static void Destroy(GameObject obj)
        {
            if (Despawn(obj))
            {
                Object.Destroy(obj);
            }
        }

        public static void UnSpawn(GameObject obj)
        {
            Despawn(obj);
        }

        /// <summary>Destroys the spawned objects that are no connection's player.</summary>
        internal static void DestroySceneObjects()
        {
            foreach (NetworkIdentity identity in sObjects.Values.ToArray())
            {
                if (identity != null && !Live.Any(c => c.playerControllers.Any(p => (object)p.gameObject == identity.gameObject)))
                {
                    Destroy(identity.gameObject);
                }
            }
        }

        public static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            foreach (PlayerController player in conn.playerControllers.ToArray())
            {
                if (player.gameObject != null)
                {
                    Destroy(player.gameObject);
                }
            }
            conn.playerControllers.Clear();
            foreach (NetworkInstanceId id in conn.clientOwnedObjects.ToArray())
            {
                NetworkIdentity owned = FindIdentity(id);
                if (owned != null)
                {
                    Destroy(owned.gameObject);
                }
            }
        }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            PlayerController existing;
            if (conn.GetPlayerController(playerControllerId, out existing) && existing.gameObject != null)
            {
                Debug.LogError("AddPlayer: player object already exists for playerControllerId of " + playerControllerId);
                return false;
            }
            return SetPlayer(conn, player, playerControllerId);
        }

        /// <summary>The new object becomes the connection's player; the old one stays spawned, no longer a player.</summary>
        public static bool ReplacePlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            return SetPlayer(conn, player, playerControllerId);
        }

        public static void SetClientReady(NetworkConnection conn)
        {
            conn.isReady = true;
            if (conn.mPeer != null)
            {
                conn.mPeer.isReady = true;
            }
            foreach (NetworkIdentity identity in sObjects.Values.ToArray())
            {
                identity.StartClient(conn.mPeer);
            }
        }

        public static void SetClientNotReady(NetworkConnection conn)
        {
            conn.isReady = false;
            if (conn.mPeer != null)
            {
                conn.mPeer.isReady = false;
            }
        }

        public static void SetAllClientsNotReady()
        {
            foreach (NetworkConnection conn in Live)
            {
                SetClientNotReady(conn);
            }
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            NetworkIdentity identity = FindIdentity(netId);
            return identity == null ? null : identity.gameObject;
        }

        internal static NetworkIdentity FindIdentity(NetworkInstanceId netId)
        {
            NetworkIdentity identity;
            return sObjects.TryGetValue(netId, out identity) && identity != null ? identity : null;
        }

        private static void SpawnObject(GameObject obj)
        {
            // A missing NetworkIdentity is added here and the object is spawned. The engine's
            // Spawn instead logs that the object has no NetworkIdentity and spawns nothing.
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>() ?? obj.AddComponent<NetworkIdentity>();
            if (identity.isServer && FindIdentity(identity.netId) == identity)
            {
                return;
            }
            var id = new NetworkInstanceId(++sLastNetId);
            sObjects[id] = identity;
            identity.StartServer(id);
            NetworkConnection ready = Live.FirstOrDefault(c => c.isReady && c.mClient != null && c.IsProcessOwn)
                ?? Live.FirstOrDefault(c => c.isReady && c.mClient != null);
            if (ready != null)
            {
                identity.StartClient(ready.mPeer);
            }
        }

        private static bool SetPlayer(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            // Here a player object without a NetworkIdentity gets one, so the error below fires
            // only for a null player. The engine's AddPlayerForConnection logs that error and
            // fails for any object lacking the component.
            NetworkIdentity identity = player == null ? null : (player.GetComponent<NetworkIdentity>() ?? player.AddComponent<NetworkIdentity>());
            if (identity == null)
            {
                Debug.LogError("AddPlayer: playerGameObject has no NetworkIdentity. Please add a NetworkIdentity to " + player);
                return false;
            }
            PlayerController old;
            NetworkIdentity oldIdentity = null;
            if (conn.GetPlayerController(playerControllerId, out old))
            {
                oldIdentity = old.unetView;
                conn.playerControllers.Remove(old);
            }
            conn.playerControllers.Add(new PlayerController(player, playerControllerId));
            identity.mConnectionToClient = conn;
            identity.mPlayerControllerId = playerControllerId;
            if (oldIdentity != null && oldIdentity != identity)
            {
                oldIdentity.RefreshLocalPlayer();
                oldIdentity.UpdateAuthority();
            }
            if (FindIdentity(identity.netId) == identity)
            {
                identity.RefreshLocalPlayer();
                identity.UpdateAuthority();
            }
            else if (active)
            {
                SpawnObject(player);
            }
            return true;
        }

        private static bool Despawn(GameObject obj)
        {
            NetworkIdentity identity = obj == null ? null : obj.GetComponent<NetworkIdentity>();
            if (identity == null || FindIdentity(identity.netId) != identity)
            {
                return identity != null;
            }
            Forget(identity);
            return true;
        }

        /// <summary>A spawned object leaves: OnNetworkDestroy on its clients, out of the tables.</summary>
        internal static void Forget(NetworkIdentity identity)
        {
            if (identity.netId.IsEmpty() || !sObjects.TryGetValue(identity.netId, out NetworkIdentity known) || (object)known != identity)
            {
                return;
            }
            sObjects.Remove(identity.netId);
            foreach (NetworkConnection conn in Live)
            {
                conn.playerControllers.RemoveAll(p => (object)p.gameObject == identity.gameObject);
            }
            identity.NetworkDestroyed();
        }

        /// <summary>Loopback names and this server's port: where a client of this process can connect.</summary>
        internal static bool Accepts(string address, int port)
        {
            if (!active || port != listenPort || string.IsNullOrEmpty(address))
            {
                return false;
            }
            IPAddress ip;
            return address == "localhost" || (IPAddress.TryParse(address, out ip) && (IPAddress.IsLoopback(ip) || ip.Equals(IPAddress.Any)
                || (ip.IsIPv4MappedToIPv6 && IPAddress.IsLoopback(ip.MapToIPv4()))));
        }

        internal static void Accept(NetworkClient client, NetworkConnection clientSide, bool local)
        {
            int id = local ? 0 : Math.Max(1, sConnections.Count);
            while (sConnections.Count <= id)
            {
                sConnections.Add(null);
            }
            var serverSide = new NetworkConnection(client, false, clientSide.playerControllers)
            {
                connectionId = id,
                address = local ? "localhost" : "127.0.0.1",
                isConnected = true,
            };
            clientSide.mPeer = serverSide;
            serverSide.mPeer = clientSide;
            clientSide.connectionId = id;
            clientSide.isConnected = true;
            sConnections[id] = serverSide;
            if (local)
            {
                localClientActive = true;
            }
            Raise(MsgType.Connect, serverSide, () =>
            {
                if (sManager != null)
                {
                    sManager.OnServerConnect(serverSide);
                }
            });
        }

        /// <summary>The client left (Disconnect on its side).</summary>
        internal static void ClientLeft(NetworkConnection serverSide)
        {
            Drop(serverSide, false, true);
        }

        /// <summary>The server closes one connection (conn.Disconnect() on the server side).</summary>
        internal static void Kick(NetworkConnection serverSide)
        {
            Drop(serverSide, true, false);
            DestroyPlayersForConnection(serverSide);
        }

        private static void Drop(NetworkConnection serverSide, bool tellClient, bool tellServer)
        {
            int id = serverSide.connectionId;
            if (id < 0 || id >= sConnections.Count || sConnections[id] != serverSide)
            {
                return;
            }
            sConnections[id] = null;
            if (serverSide.IsLocalClient)
            {
                localClientActive = false;
            }
            serverSide.isConnected = false;
            serverSide.isReady = false;
            if (tellServer)
            {
                Raise(MsgType.Disconnect, serverSide, () =>
                {
                    if (sManager != null)
                    {
                        sManager.OnServerDisconnect(serverSide);
                    }
                    else
                    {
                        DestroyPlayersForConnection(serverSide);
                    }
                });
            }
            serverSide.mClient.Disconnected(tellClient);
        }

        internal static void Ready(NetworkConnection serverSide)
        {
            Raise(MsgType.Ready, serverSide, () =>
            {
                if (sManager != null)
                {
                    sManager.OnServerReady(serverSide);
                }
                else
                {
                    SetClientReady(serverSide);
                }
            });
        }

        internal static void AddPlayerRequest(NetworkConnection serverSide, short playerControllerId)
        {
            if (sManager == null)
            {
                Debug.LogError("AddPlayer: no NetworkManager runs the server to create the player");
                return;
            }
            sManager.OnServerAddPlayer(serverSide, playerControllerId);
        }

        internal static void Receive(NetworkMessage netMsg)
        {
            NetworkMessageDelegate handler;
            if (!sHandlers.TryGetValue(netMsg.msgType, out handler))
            {
                Debug.LogError("Unknown message ID " + netMsg.msgType + " connId:" + netMsg.conn.connectionId);
                return;
            }
            handler(netMsg);
        }

        /// <summary>A program's handler for a system message replaces the manager's, as in the engine.</summary>
        private static void Raise(short msgType, NetworkConnection conn, Action otherwise)
        {
            NetworkMessageDelegate handler;
            if (sHandlers.TryGetValue(msgType, out handler))
            {
                handler(new NetworkMessage { msgType = msgType, conn = conn, reader = new NetworkReader() });
            }
            else
            {
                otherwise();
            }
        }

        internal static void FrameUpdate()
        {
            foreach (NetworkIdentity identity in sObjects.Values.ToArray())
            {
                if (identity == null)
                {
                    continue;
                }
                foreach (NetworkBehaviour behaviour in identity.Behaviours)
                {
                    behaviour.NetworkFrame(localClientActive);
                }
            }
        }
    }

    public class NetworkClient
    {
        private static readonly List<NetworkClient> sClients = new List<NetworkClient>();
        private readonly Dictionary<short, NetworkMessageDelegate> mHandlers = new Dictionary<short, NetworkMessageDelegate>();
        private bool mStarted;
        /// <summary>Made by the NetworkManager: its players are this process's local players.</summary>
        internal bool mProcessOwn;
        internal NetworkManager mManager;

        public NetworkClient()
        {
            sClients.Add(this);
        }

        public static List<NetworkClient> allClients
        {
            get { return sClients; }
        }

        public static bool active
        {
            get { return sClients.Any(c => c.mStarted); }
        }

        public NetworkConnection connection { get; private set; }
        public string serverIp { get; private set; } = "";
        public int serverPort { get; private set; }

        public bool isConnected
        {
            get { return connection != null && connection.isConnected; }
        }

        public Dictionary<short, NetworkMessageDelegate> handlers
        {
            get { return mHandlers; }
        }

        /// <summary>
        /// Connects next frame if this process runs a server on that port and the address is a
        /// loopback one; otherwise the attempt fails next frame (no packet leaves the process).
        /// </summary>
        public void Connect(string serverIp, int serverPort)
        {
            this.serverIp = serverIp;
            this.serverPort = serverPort;
            mStarted = true;
            NetworkTransport.Init();
            connection = new NetworkConnection(this, true, new List<PlayerController>()) { address = serverIp };
            NetworkConnection attempt = connection;
            NetworkLoop.NextFrame(() =>
            {
                if (connection != attempt || !mStarted)
                {
                    return;
                }
                if (NetworkServer.Accepts(serverIp, serverPort))
                {
                    NetworkServer.Accept(this, attempt, false);
                    Connected();
                }
                else
                {
                    Debug.LogWarning("NetworkClient: no server of this process at " + serverIp + ":" + serverPort + " (only in-process play is possible here)");
                    Disconnected(true);
                }
            });
        }

        /// <summary>The host's local client: joined at once, told next frame.</summary>
        internal void ConnectLocal()
        {
            serverIp = "localhost";
            serverPort = NetworkServer.listenPort;
            mStarted = true;
            connection = new NetworkConnection(this, true, new List<PlayerController>()) { address = "localhost" };
            NetworkServer.Accept(this, connection, true);
            NetworkLoop.NextFrame(Connected);
        }

        private void Connected()
        {
            if (!isConnected)
            {
                return;
            }
            NetworkMessageDelegate handler;
            if (mHandlers.TryGetValue(MsgType.Connect, out handler))
            {
                handler(new NetworkMessage { msgType = MsgType.Connect, conn = connection, reader = new NetworkReader() });
            }
            else if (mManager != null)
            {
                mManager.OnClientConnect(connection);
            }
        }

        internal void Disconnected(bool tell)
        {
            NetworkConnection conn = connection;
            if (conn == null)
            {
                return;
            }
            conn.isConnected = false;
            conn.isReady = false;
            ClientScene.Forget(conn);
            if (!tell)
            {
                return;
            }
            NetworkMessageDelegate handler;
            if (mHandlers.TryGetValue(MsgType.Disconnect, out handler))
            {
                handler(new NetworkMessage { msgType = MsgType.Disconnect, conn = conn, reader = new NetworkReader() });
            }
            else if (mManager != null)
            {
                mManager.OnClientDisconnect(conn);
            }
        }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            mHandlers[msgType] = handler;
        }

        public void UnregisterHandler(short msgType)
        {
            mHandlers.Remove(msgType);
        }

        public bool Send(short msgType, MessageBase msg)
        {
            if (!isConnected)
            {
                Debug.LogError("NetworkClient Send when not connected to a server");
                return false;
            }
            return connection.Send(msgType, msg);
        }

        /// <summary>
        /// channelId is dropped. The message goes through Send on DefaultReliable, so the receiving
        /// NetworkMessage always carries channelId 0.
        /// </summary>
        public bool SendByChannel(short msgType, MessageBase msg, int channelId)
        {
            return Send(msgType, msg);
        }

        public virtual void Disconnect()
        {
            if (isConnected && connection.mPeer != null)
            {
                NetworkServer.ClientLeft(connection.mPeer);
            }
            else if (connection != null)
            {
                Disconnected(false);
            }
        }

        public void Shutdown()
        {
            Disconnect();
            mStarted = false;
            sClients.Remove(this);
        }

        public static void ShutdownAll()
        {
            foreach (NetworkClient client in sClients.ToArray())
            {
                client.Shutdown();
            }
        }

        internal void Receive(NetworkMessage netMsg)
        {
            NetworkMessageDelegate handler;
            if (!mHandlers.TryGetValue(netMsg.msgType, out handler))
            {
                Debug.LogError("Unknown message ID " + netMsg.msgType + " connId:" + netMsg.conn.connectionId);
                return;
            }
            handler(netMsg);
        }
    }

    public class PlayerController
    {
        public const int MaxPlayersPerClient = 32;

        public short playerControllerId = -1;
        public NetworkIdentity unetView;
        public GameObject gameObject;

        public PlayerController()
        {
        }

        internal PlayerController(GameObject go, short playerControllerId)
        {
            gameObject = go;
            unetView = go.GetComponent<NetworkIdentity>();
            this.playerControllerId = playerControllerId;
        }

        public bool IsValid
        {
            get { return playerControllerId != -1; }
        }

        public override string ToString()
        {
            return "ID=" + playerControllerId + " NetworkIdentity NetID=" + (unetView != null ? unetView.netId.ToString() : "null") + " Player=" + (gameObject != null ? gameObject.name : "null");
        }
    }

    /// <summary>One end of a client's link: the server's (connectionToClient) or the client's (connectionToServer).</summary>
    public class NetworkConnection : IDisposable
    {
        public int hostId = -1;
        public int connectionId = -1;
        public bool isReady;
        public string address;
        /// <summary>
        /// Nothing in this stub ever sets this, so it stays 0. The engine updates it when data
        /// arrives on the connection.
        /// </summary>
        public float lastMessageTime;
        public bool logNetworkMessages;

        internal readonly NetworkClient mClient;
        internal readonly bool mToServer;
        internal NetworkConnection mPeer;
        private readonly List<PlayerController> mPlayerControllers;
        private readonly HashSet<NetworkInstanceId> mOwned = new HashSet<NetworkInstanceId>();

        public NetworkConnection()
        {
            mPlayerControllers = new List<PlayerController>();
        }

        internal NetworkConnection(NetworkClient client, bool toServer, List<PlayerController> players)
        {
            mClient = client;
            mToServer = toServer;
            mPlayerControllers = players;
        }

        public bool isConnected { get; internal set; }

        public List<PlayerController> playerControllers
        {
            get { return mPlayerControllers; }
        }

        public HashSet<NetworkInstanceId> clientOwnedObjects
        {
            get { return mOwned; }
        }

        internal bool IsProcessOwn
        {
            get { return mClient != null && mClient.mProcessOwn; }
        }

        internal bool IsLocalClient
        {
            get { return !mToServer && connectionId == 0 && mClient != null; }
        }

        public bool GetPlayerController(short playerControllerId, out PlayerController playerController)
        {
            playerController = mPlayerControllers.FirstOrDefault(p => p.playerControllerId == playerControllerId && p.gameObject != null);
            return playerController != null;
        }

        public virtual bool Send(short msgType, MessageBase msg)
        {
            return SendByChannel(msgType, msg, Channels.DefaultReliable);
        }

        /// <summary>Serialized and handed to the other end's handler at once.</summary>
        public virtual bool SendByChannel(short msgType, MessageBase msg, int channelId)
        {
            if (!isConnected || mPeer == null)
            {
                Debug.LogError("NetworkConnection:Send not connected: " + this);
                return false;
            }
            var writer = new NetworkWriter();
            msg.Serialize(writer);
            var netMsg = new NetworkMessage { msgType = msgType, conn = mPeer, reader = new NetworkReader(writer), channelId = channelId };
            if (mToServer)
            {
                NetworkServer.Receive(netMsg);
            }
            else
            {
                mClient.Receive(netMsg);
            }
            return true;
        }

        public virtual void Disconnect()
        {
            if (mToServer)
            {
                mClient.Disconnect();
            }
            else if (mClient != null)
            {
                NetworkServer.Kick(this);
            }
        }

        public void Dispose()
        {
        }

        public override string ToString()
        {
            // The channel count is fixed at 2 here. The engine prints the number of channels the
            // connection was set up with.
            return "hostId: " + hostId + " connectionId: " + connectionId + " isReady: " + isReady + " channel count: 2";
        }
    }

    public class ClientScene
    {
        public static NetworkConnection readyConnection { get; private set; }

        public static bool ready
        {
            get { return readyConnection != null; }
        }

        public static List<PlayerController> localPlayers
        {
            get { return readyConnection == null ? new List<PlayerController>() : readyConnection.playerControllers; }
        }

        public static Dictionary<NetworkInstanceId, NetworkIdentity> objects
        {
            get { return NetworkServer.objects; }
        }

        /// <summary>Tells the server this client has loaded the scene (conn: the client's connection).</summary>
        public static bool Ready(NetworkConnection conn)
        {
            if (conn == null || !conn.isConnected || conn.mPeer == null)
            {
                Debug.LogError("Ready() called with invalid connection object: conn=" + conn);
                return false;
            }
            if (readyConnection == null || conn.mClient.mProcessOwn)
            {
                readyConnection = conn;
            }
            conn.isReady = true;
            NetworkServer.Ready(conn.mPeer);
            return true;
        }

        public static bool AddPlayer(short playerControllerId)
        {
            return AddPlayer(readyConnection, playerControllerId);
        }

        public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId)
        {
            if (playerControllerId < 0 || playerControllerId >= PlayerController.MaxPlayersPerClient)
            {
                Debug.LogError("ClientScene::AddPlayer: playerControllerId of " + playerControllerId + " is out of range");
                return false;
            }
            if (readyConn == null || !readyConn.isConnected || readyConn.mPeer == null)
            {
                Debug.LogError("Must call AddPlayer() with a connection the first time to become ready.");
                return false;
            }
            if (!readyConn.isReady)
            {
                Ready(readyConn);
            }
            NetworkServer.AddPlayerRequest(readyConn.mPeer, playerControllerId);
            return true;
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            return NetworkServer.FindLocalObject(netId);
        }

        /// <summary>Spawning happens in this process from the objects themselves: nothing to register.</summary>
        public static void RegisterPrefab(GameObject prefab)
        {
        }

        internal static void Forget(NetworkConnection conn)
        {
            if (readyConnection == conn)
            {
                readyConnection = null;
            }
        }
    }

    /// <summary>Runs the network's per-frame work on the engine loop's frame event.</summary>
    internal static class NetworkLoop
    {
        private static readonly List<(int frame, Action action)> sQueued = new List<(int, Action)>();

        internal static void Hook()
        {
            EngineLoop.OnFrame -= Tick;
            EngineLoop.OnFrame += Tick;
        }

        /// <summary>Runs the action in a later frame than this one.</summary>
        internal static void NextFrame(Action action)
        {
            Hook();
            // Between frames, frameCount already names the coming frame.
            sQueued.Add((EngineLoop.InFrame ? Time.frameCount : Time.frameCount - 1, action));
        }

        /// <summary>
        /// Forgets all network state without calling the program (no OnStop*, no disconnect
        /// callbacks): for EngineLoop.Reset, before it destroys the objects. Registered RPC and
        /// command delegates stay (their static constructors run once per process).
        /// </summary>
        internal static void Reset()
        {
            sQueued.Clear();
            NetworkDiscovery.StopAll();
            NetworkServer.ForgetAll();
            NetworkClient.allClients.Clear();
            ClientScene.Forget(ClientScene.readyConnection);
            NetworkManager.ForgetAll();
            NetworkTransport.Shutdown();
        }

        private static void Tick()
        {
            foreach (var item in sQueued.ToArray())
            {
                if (item.frame >= Time.frameCount)
                {
                    continue;
                }
                sQueued.Remove(item);
                try
                {
                    item.action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            NetworkServer.FrameUpdate();
            NetworkDiscovery.TickAll();
        }
    }
}
