// Stand-in for the Unity engine's UNet NetworkManager: host, server and client in this one process.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking.Match;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    public enum PlayerSpawnMethod
    {
        Random,
        RoundRobin,
    }

    /// <summary>
    /// The engine's order of calls: StartHost = OnStartHost, then StartServer (OnStartServer,
    /// listen), then the local client (OnServerConnect now, OnStartClient, and OnClientConnect in
    /// the next frame, which makes the client ready and asks for player 0). A scene change loads
    /// the scene, then OnServerSceneChanged, then each client's OnClientSceneChanged (ready again,
    /// which reaches OnServerReady). StartClient joins only a server of this same process.
    /// </summary>
    public class NetworkManager : MonoBehaviour
    {
        private static readonly List<Transform> sStartPositions = new List<Transform>();
        private static int sStartPositionIndex;

        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public bool dontDestroyOnLoad = true;
        public bool autoCreatePlayer = true;
        public PlayerSpawnMethod playerSpawnMethod;
        public GameObject playerPrefab;
        public List<GameObject> spawnPrefabs = new List<GameObject>();
        public int maxConnections = 4;
        public bool scriptCRCCheck = true;
        [System.NonSerialized] public NetworkClient client;
        [System.NonSerialized] public MatchInfo matchInfo;

        public static NetworkManager singleton { get; private set; }
        public static string networkSceneName { get; set; } = "";

        public bool isNetworkActive { get; protected set; }

        public int numPlayers
        {
            get { return NetworkServer.connections.Where(c => c != null).Sum(c => c.playerControllers.Count(p => p.IsValid)); }
        }

        public List<Transform> startPositions
        {
            get { return sStartPositions; }
        }

        private void Awake()
        {
            InitializeSingleton();
        }

        private void InitializeSingleton()
        {
            if (singleton == this)
            {
                return;
            }
            // This stub destroys a second manager even with dontDestroyOnLoad off. The engine's
            // destroys it only with that option on, and otherwise makes the newer manager the
            // singleton.
            if (singleton != null)
            {
                Debug.Log("Multiple NetworkManagers detected in the scene. Only one NetworkManager can exist at a time. The duplicate NetworkManager will not be used.");
                Destroy(gameObject);
                return;
            }
            singleton = this;
            if (dontDestroyOnLoad)
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        public static void RegisterStartPosition(Transform start)
        {
            sStartPositions.Add(start);
        }

        public static void UnRegisterStartPosition(Transform start)
        {
            sStartPositions.Remove(start);
        }

        /// <summary>Null when no NetworkStartPosition is in the scene.</summary>
        public Transform GetStartPosition()
        {
            sStartPositions.RemoveAll(t => t == null);
            if (sStartPositions.Count == 0)
            {
                return null;
            }
            if (playerSpawnMethod == PlayerSpawnMethod.Random)
            {
                return sStartPositions[Random.Range(0, sStartPositions.Count)];
            }
            sStartPositionIndex %= sStartPositions.Count;
            return sStartPositions[sStartPositionIndex++];
        }

        public virtual NetworkClient StartHost()
        {
            OnStartHost();
            if (!StartServer())
            {
                return null;
            }
            client = new NetworkClient { mProcessOwn = true, mManager = this };
            client.ConnectLocal();
            OnStartClient(client);
            return client;
        }

        public bool StartServer()
        {
            InitializeSingleton();
            OnStartServer();
            if (!NetworkServer.Listen(networkPort))
            {
                Debug.LogError("StartServer listen failed.");
                return false;
            }
            NetworkServer.sManager = this;
            isNetworkActive = true;
            // This stub has no online or offline scene, so starting and stopping never change
            // scene. The engine's StartServer loads a set online scene, and its StopServer and
            // StopClient load a set offline scene.
            networkSceneName = SceneManager.GetActiveScene().name;
            return true;
        }

        public NetworkClient StartClient()
        {
            InitializeSingleton();
            isNetworkActive = true;
            client = new NetworkClient { mProcessOwn = true, mManager = this };
            client.Connect(networkAddress, networkPort);
            OnStartClient(client);
            return client;
        }

        public void StopHost()
        {
            OnStopHost();
            StopServer();
            StopClient();
        }

        public void StopServer()
        {
            if (!NetworkServer.active)
            {
                return;
            }
            OnStopServer();
            NetworkServer.Shutdown();
            if (NetworkServer.sManager == this)
            {
                NetworkServer.sManager = null;
            }
            networkSceneName = "";
            isNetworkActive = false;
        }

        public void StopClient()
        {
            OnStopClient();
            if (client != null)
            {
                client.Disconnect();
                client.Shutdown();
                client = null;
            }
            isNetworkActive = NetworkServer.active && NetworkServer.sManager == this;
        }

        /// <summary>Stops the manager's host, server and client; the singleton is cleared.</summary>
        public static void Shutdown()
        {
            if (singleton == null)
            {
                return;
            }
            sStartPositions.Clear();
            sStartPositionIndex = 0;
            singleton.StopHost();
            singleton = null;
        }

        internal static void ForgetAll()
        {
            singleton = null;
            networkSceneName = "";
            sStartPositions.Clear();
            sStartPositionIndex = 0;
        }

        /// <summary>
        /// Clients go not-ready, the scene loads, then the server and each client are told. Scenes
        /// are never unloaded here, so the spawned objects that are no connection's player (the
        /// scene's own, as a judge or a shot) go with the old scene, as the engine's unload takes them.
        /// </summary>
        public virtual void ServerChangeScene(string newSceneName)
        {
            if (string.IsNullOrEmpty(newSceneName))
            {
                Debug.LogError("ServerChangeScene empty scene name");
                return;
            }
            NetworkServer.DestroySceneObjects();
            NetworkServer.SetAllClientsNotReady();
            networkSceneName = newSceneName;
            AsyncOperation loading = SceneManager.LoadSceneAsync(newSceneName);
            // Only the index is reset here. Start positions stay listed until their objects are
            // destroyed, through OnDestroy or the null sweep in GetStartPosition. The engine's
            // ServerChangeScene also clears the list.
            sStartPositionIndex = 0;
            WhenLoaded(loading, () => FinishLoadScene(newSceneName));
        }

        private static void WhenLoaded(AsyncOperation loading, System.Action then)
        {
            NetworkLoop.NextFrame(() =>
            {
                if (loading.isDone)
                {
                    then();
                }
                else
                {
                    WhenLoaded(loading, then);
                }
            });
        }

        private void FinishLoadScene(string sceneName)
        {
            if (!NetworkServer.active || networkSceneName != sceneName)
            {
                return;
            }
            NetworkServer.SpawnObjects();
            OnServerSceneChanged(sceneName);
            foreach (NetworkConnection conn in NetworkServer.connections.Where(c => c != null && c.mPeer != null).ToArray())
            {
                NetworkClient owner = conn.mClient;
                if (owner.mManager != null)
                {
                    owner.mManager.OnClientSceneChanged(conn.mPeer);
                }
                else
                {
                    ClientScene.Ready(conn.mPeer);
                }
            }
        }

        public virtual void OnServerConnect(NetworkConnection conn)
        {
        }

        public virtual void OnServerDisconnect(NetworkConnection conn)
        {
            NetworkServer.DestroyPlayersForConnection(conn);
        }

        public virtual void OnServerReady(NetworkConnection conn)
        {
            NetworkServer.SetClientReady(conn);
        }

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            if (playerPrefab == null)
            {
                Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object.");
                return;
            }
            Transform start = GetStartPosition();
            GameObject player = start != null
                ? Instantiate(playerPrefab, start.position, start.rotation)
                : Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
            NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
        }

        public virtual void OnServerRemovePlayer(NetworkConnection conn, PlayerController player)
        {
            if (player.gameObject != null)
            {
                NetworkServer.Destroy(player.gameObject);
            }
        }

        public virtual void OnServerSceneChanged(string sceneName)
        {
        }

        public virtual void OnClientConnect(NetworkConnection conn)
        {
            ClientScene.Ready(conn);
            if (autoCreatePlayer)
            {
                ClientScene.AddPlayer(conn, 0);
            }
        }

        public virtual void OnClientDisconnect(NetworkConnection conn)
        {
            StopClient();
        }

        public virtual void OnClientSceneChanged(NetworkConnection conn)
        {
            ClientScene.Ready(conn);
            if (autoCreatePlayer && !conn.playerControllers.Any(p => p.gameObject != null))
            {
                ClientScene.AddPlayer(conn, 0);
            }
        }

        public virtual void OnStartHost()
        {
        }

        public virtual void OnStartServer()
        {
        }

        public virtual void OnStartClient(NetworkClient client)
        {
        }

        public virtual void OnStopServer()
        {
        }

        public virtual void OnStopClient()
        {
        }

        public virtual void OnStopHost()
        {
        }
    }

    /// <summary>Where players may be placed: registers its transform while it exists.</summary>
    [DisallowMultipleComponent]
    public class NetworkStartPosition : MonoBehaviour
    {
        private void Awake()
        {
            NetworkManager.RegisterStartPosition(transform);
        }

        private void OnDestroy()
        {
            NetworkManager.UnRegisterStartPosition(transform);
        }
    }
}
