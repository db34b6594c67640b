// Stand-in for the Unity engine's UNet lobby: NetworkLobbyManager and NetworkLobbyPlayer, in this one process.
using System;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Each added player gets a lobby player (lobbyPlayerPrefab) in a free slot. When every lobby
    /// player is ready, OnLobbyServerPlayersReady changes to playScene; once a client is ready in
    /// it, each of its lobby players is replaced as its player by a game player
    /// (OnLobbyServerCreateGamePlayer or gamePlayerPrefab, then OnLobbyServerSceneLoadedForPlayer).
    /// ServerReturnToLobby destroys the game players and gives the lobby players back. Prefab data
    /// is not written here: an empty lobbyScene means the scene the server started in.
    /// </summary>
    public class NetworkLobbyManager : NetworkManager
    {
        [SerializeField] private int m_MaxPlayers = 4;
        [SerializeField] private int m_MaxPlayersPerConnection = 1;
        [SerializeField] private int m_MinPlayers;
        [SerializeField] private NetworkLobbyPlayer m_LobbyPlayerPrefab;
        [SerializeField] private GameObject m_GamePlayerPrefab;
        [SerializeField] private string m_LobbyScene = "";
        [SerializeField] private string m_PlayScene = "";

        public bool showLobbyGUI = true;
        public NetworkLobbyPlayer[] lobbySlots = new NetworkLobbyPlayer[0];

        private string mStartScene = "";

        public int maxPlayers { get { return m_MaxPlayers; } set { m_MaxPlayers = value; } }
        public int maxPlayersPerConnection { get { return m_MaxPlayersPerConnection; } set { m_MaxPlayersPerConnection = value; } }
        public int minPlayers { get { return m_MinPlayers; } set { m_MinPlayers = value < 0 ? 0 : value; } }
        public NetworkLobbyPlayer lobbyPlayerPrefab { get { return m_LobbyPlayerPrefab; } set { m_LobbyPlayerPrefab = value; } }
        public GameObject gamePlayerPrefab { get { return m_GamePlayerPrefab; } set { m_GamePlayerPrefab = value; } }
        public string lobbyScene { get { return m_LobbyScene; } set { m_LobbyScene = value; } }
        public string playScene { get { return m_PlayScene; } set { m_PlayScene = value; } }

        private string LobbySceneName
        {
            get { return string.IsNullOrEmpty(m_LobbyScene) ? mStartScene : m_LobbyScene; }
        }

        private bool InLobbyScene
        {
            get
            {
                string active = SceneManager.GetActiveScene().name;
                return string.IsNullOrEmpty(m_LobbyScene) ? active != m_PlayScene : active == m_LobbyScene;
            }
        }

        private void EnsureSlots()
        {
            if (lobbySlots == null || lobbySlots.Length < m_MaxPlayers)
            {
                Array.Resize(ref lobbySlots, Math.Max(m_MaxPlayers, 0));
            }
        }

        public override void OnStartHost()
        {
            OnLobbyStartHost();
        }

        public override void OnStopHost()
        {
            OnLobbyStopHost();
        }

        public override void OnStartServer()
        {
            // This stub does not refuse an empty lobbyScene or playScene. The engine's
            // OnStartServer logs an error and returns for either one. It also creates lobbySlots
            // only when the array is empty, while EnsureSlots here also grows a shorter one.
            mStartScene = SceneManager.GetActiveScene().name;
            EnsureSlots();
            OnLobbyStartServer();
        }

        public override void OnStartClient(NetworkClient lobbyClient)
        {
            EnsureSlots();
            // This stub registers no prefab with ClientScene and does not report a missing
            // gamePlayerPrefab. The engine's OnStartClient registers both prefabs and logs an
            // error for either one that is missing.
            if (m_LobbyPlayerPrefab == null)
            {
                Debug.LogError("NetworkLobbyManager no LobbyPlayer prefab is registered. Please add a LobbyPlayer prefab.");
            }
            OnLobbyStartClient(lobbyClient);
        }

        public override void OnStopClient()
        {
            OnLobbyStopClient();
            CallOnClientExitLobby();
        }

        public override void OnServerConnect(NetworkConnection conn)
        {
            if (numPlayers >= maxPlayers || !InLobbyScene)
            {
                conn.Disconnect();
                return;
            }
            base.OnServerConnect(conn);
            OnLobbyServerConnect(conn);
        }

        public override void OnServerDisconnect(NetworkConnection conn)
        {
            base.OnServerDisconnect(conn);
            for (int i = 0; i < lobbySlots.Length; i++)
            {
                NetworkLobbyPlayer player = lobbySlots[i];
                if (player != null && player.connectionToClient == conn)
                {
                    lobbySlots[i] = null;
                    NetworkServer.Destroy(player.gameObject);
                }
            }
            OnLobbyServerDisconnect(conn);
        }

        public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            if (!InLobbyScene)
            {
                return;
            }
            EnsureSlots();
            int slot = Enumerable.Range(0, Math.Min(m_MaxPlayers, lobbySlots.Length)).Where(i => lobbySlots[i] == null).DefaultIfEmpty(-1).First();
            int onConnection = conn.playerControllers.Count(p => p.gameObject != null && p.gameObject.GetComponent<NetworkLobbyPlayer>() != null);
            if (slot < 0 || onConnection >= m_MaxPlayersPerConnection)
            {
                Debug.Log("NetworkLobbyManager no space for more players");
                NetworkManager owner = conn.mClient == null ? null : conn.mClient.mManager;
                if (owner is NetworkLobbyManager lobby)
                {
                    lobby.OnLobbyClientAddPlayerFailed();
                }
                return;
            }
            GameObject created = OnLobbyServerCreateLobbyPlayer(conn, playerControllerId);
            if (created == null)
            {
                if (m_LobbyPlayerPrefab == null)
                {
                    Debug.LogError("NetworkLobbyManager no LobbyPlayer prefab is registered. Please add a LobbyPlayer prefab.");
                    return;
                }
                created = Instantiate(m_LobbyPlayerPrefab.gameObject, Vector3.zero, Quaternion.identity);
            }
            NetworkLobbyPlayer lobbyPlayer = created.GetComponent<NetworkLobbyPlayer>();
            lobbyPlayer.slot = (byte)slot;
            lobbySlots[slot] = lobbyPlayer;
            if (created.transform.parent == null)
            {
                DontDestroyOnLoad(created);
            }
            NetworkServer.AddPlayerForConnection(conn, created, playerControllerId);
        }

        public override void OnServerRemovePlayer(NetworkConnection conn, PlayerController player)
        {
            for (int i = 0; i < lobbySlots.Length; i++)
            {
                if (lobbySlots[i] != null && lobbySlots[i].connectionToClient == conn && lobbySlots[i].playerControllerId == player.playerControllerId)
                {
                    lobbySlots[i] = null;
                }
            }
            OnLobbyServerPlayerRemoved(conn, player.playerControllerId);
            base.OnServerRemovePlayer(conn, player);
        }

        public override void ServerChangeScene(string sceneName)
        {
            if (sceneName == LobbySceneName)
            {
                foreach (NetworkLobbyPlayer lobbyPlayer in lobbySlots.Where(p => p != null).ToArray())
                {
                    NetworkConnection conn = lobbyPlayer.connectionToClient;
                    if (conn == null)
                    {
                        continue;
                    }
                    PlayerController current;
                    if (conn.GetPlayerController(lobbyPlayer.playerControllerId, out current) && current.gameObject != lobbyPlayer.gameObject)
                    {
                        NetworkServer.Destroy(current.gameObject);
                    }
                    if (NetworkServer.active)
                    {
                        lobbyPlayer.readyToBegin = false;
                        NetworkServer.ReplacePlayerForConnection(conn, lobbyPlayer.gameObject, lobbyPlayer.playerControllerId);
                    }
                }
            }
            base.ServerChangeScene(sceneName);
        }

        public override void OnServerSceneChanged(string sceneName)
        {
            OnLobbyServerSceneChanged(sceneName);
        }

        /// <summary>A client ready in the play scene gets its game players.</summary>
        public override void OnServerReady(NetworkConnection conn)
        {
            base.OnServerReady(conn);
            if (InLobbyScene || SceneManager.GetActiveScene().name != m_PlayScene)
            {
                return;
            }
            foreach (PlayerController controller in conn.playerControllers.ToArray())
            {
                if (controller.gameObject != null && controller.gameObject.GetComponent<NetworkLobbyPlayer>() != null)
                {
                    SceneLoadedForPlayer(conn, controller.gameObject);
                }
            }
        }

        private void SceneLoadedForPlayer(NetworkConnection conn, GameObject lobbyPlayer)
        {
            short controllerId = lobbyPlayer.GetComponent<NetworkIdentity>().playerControllerId;
            GameObject gamePlayer = OnLobbyServerCreateGamePlayer(conn, controllerId);
            if (gamePlayer == null)
            {
                if (m_GamePlayerPrefab == null)
                {
                    Debug.LogError("NetworkLobbyManager no GamePlayer prefab is registered. Please add a GamePlayer prefab.");
                    return;
                }
                Transform start = GetStartPosition();
                gamePlayer = start != null
                    ? Instantiate(m_GamePlayerPrefab, start.position, start.rotation)
                    : Instantiate(m_GamePlayerPrefab, Vector3.zero, Quaternion.identity);
            }
            if (!OnLobbyServerSceneLoadedForPlayer(lobbyPlayer, gamePlayer))
            {
                return;
            }
            NetworkServer.ReplacePlayerForConnection(conn, gamePlayer, controllerId);
        }

        public override void OnClientConnect(NetworkConnection conn)
        {
            OnLobbyClientConnect(conn);
            CallOnClientEnterLobby();
            base.OnClientConnect(conn);
        }

        public override void OnClientDisconnect(NetworkConnection conn)
        {
            OnLobbyClientDisconnect(conn);
            StopClient();
        }

        public override void OnClientSceneChanged(NetworkConnection conn)
        {
            if (InLobbyScene)
            {
                if (client != null && client.isConnected)
                {
                    CallOnClientEnterLobby();
                }
            }
            else
            {
                CallOnClientExitLobby();
            }
            base.OnClientSceneChanged(conn);
            OnLobbyClientSceneChanged(conn);
        }

        /// <summary>Calls OnLobbyServerPlayersReady when every lobby player is ready (and minPlayers are).</summary>
        public void CheckReadyToBegin()
        {
            if (!InLobbyScene)
            {
                return;
            }
            NetworkLobbyPlayer[] players = lobbySlots.Where(p => p != null).ToArray();
            int ready = players.Count(p => p.readyToBegin);
            if ((m_MinPlayers > 0 && ready < m_MinPlayers) || ready < players.Length)
            {
                return;
            }
            OnLobbyServerPlayersReady();
        }

        public void ServerReturnToLobby()
        {
            if (!NetworkServer.active)
            {
                Debug.Log("ServerReturnToLobby called on client");
                return;
            }
            ServerChangeScene(LobbySceneName);
        }

        public bool SendReturnToLobby()
        {
            if (client == null || !client.isConnected)
            {
                return false;
            }
            // This stub calls the lobby server of this process directly and gives false when there
            // is none. The engine's sends a return-to-lobby message to the server and gives true
            // whenever the client is connected.
            var server = NetworkServer.sManager as NetworkLobbyManager;
            if (server != null)
            {
                server.ServerReturnToLobby();
            }
            return server != null;
        }

        /// <summary>A lobby player's ready state reaches the server, then its clients.</summary>
        internal void ServerReadyToBegin(NetworkConnection conn, short playerControllerId, bool readyState)
        {
            PlayerController controller;
            NetworkLobbyPlayer player = conn.GetPlayerController(playerControllerId, out controller) ? controller.gameObject.GetComponent<NetworkLobbyPlayer>() : null;
            if (player == null)
            {
                Debug.LogError("NetworkLobbyManager OnServerReadyToBeginMessage invalid playerControllerId " + playerControllerId);
                return;
            }
            player.readyToBegin = readyState;
            // Only this one object hears OnClientReady, and only if it is a client. The engine's
            // server sends the ready state to all ready clients, and each of them calls
            // OnClientReady on the lobby player in that slot.
            if (player.isClient)
            {
                player.OnClientReady(readyState);
            }
            CheckReadyToBegin();
        }

        private void CallOnClientEnterLobby()
        {
            OnLobbyClientEnter();
            foreach (NetworkLobbyPlayer player in lobbySlots.Where(p => p != null).ToArray())
            {
                player.readyToBegin = false;
                player.OnClientEnterLobby();
            }
        }

        private void CallOnClientExitLobby()
        {
            OnLobbyClientExit();
            foreach (NetworkLobbyPlayer player in lobbySlots.Where(p => p != null).ToArray())
            {
                player.OnClientExitLobby();
            }
        }

        public virtual void OnLobbyStartHost()
        {
        }

        public virtual void OnLobbyStopHost()
        {
        }

        public virtual void OnLobbyStartServer()
        {
        }

        public virtual void OnLobbyServerConnect(NetworkConnection conn)
        {
        }

        public virtual void OnLobbyServerDisconnect(NetworkConnection conn)
        {
        }

        public virtual void OnLobbyServerSceneChanged(string sceneName)
        {
        }

        public virtual GameObject OnLobbyServerCreateLobbyPlayer(NetworkConnection conn, short playerControllerId)
        {
            return null;
        }

        public virtual GameObject OnLobbyServerCreateGamePlayer(NetworkConnection conn, short playerControllerId)
        {
            return null;
        }

        public virtual void OnLobbyServerPlayerRemoved(NetworkConnection conn, short playerControllerId)
        {
        }

        public virtual bool OnLobbyServerSceneLoadedForPlayer(GameObject lobbyPlayer, GameObject gamePlayer)
        {
            return true;
        }

        public virtual void OnLobbyServerPlayersReady()
        {
            ServerChangeScene(m_PlayScene);
        }

        public virtual void OnLobbyClientEnter()
        {
        }

        public virtual void OnLobbyClientExit()
        {
        }

        public virtual void OnLobbyClientConnect(NetworkConnection conn)
        {
        }

        public virtual void OnLobbyClientDisconnect(NetworkConnection conn)
        {
        }

        public virtual void OnLobbyStartClient(NetworkClient lobbyClient)
        {
        }

        public virtual void OnLobbyStopClient()
        {
        }

        public virtual void OnLobbyClientSceneChanged(NetworkConnection conn)
        {
        }

        public virtual void OnLobbyClientAddPlayerFailed()
        {
        }
    }

    [DisallowMultipleComponent]
    public class NetworkLobbyPlayer : NetworkBehaviour
    {
        public bool ShowLobbyGUI = true;

        public byte slot { get; set; }
        public bool readyToBegin { get; set; }

        public void SendReadyToBeginMessage()
        {
            SendReadyState(true);
        }

        public void SendNotReadyToBeginMessage()
        {
            SendReadyState(false);
        }

        /// <summary>The server learns of the scene when the client becomes ready in it; nothing more to send.</summary>
        public void SendSceneLoadedMessage()
        {
        }

        private void SendReadyState(bool readyState)
        {
            // This stub goes straight to the lobby manager of this process and needs the
            // server-side connection, so it fails where no server runs here. The engine's sends a
            // ready message from the client over its connection to the server.
            var lobby = NetworkServer.sManager as NetworkLobbyManager;
            if (lobby == null || connectionToClient == null)
            {
                Debug.LogError("NetworkLobbyPlayer: no lobby server or connection for this player");
                return;
            }
            lobby.ServerReadyToBegin(connectionToClient, playerControllerId, readyState);
        }

        public override void OnStartClient()
        {
            var lobby = NetworkManager.singleton as NetworkLobbyManager;
            if (lobby == null)
            {
                Debug.LogError("LobbyPlayer could not find a NetworkLobbyManager. The LobbyPlayer requires a NetworkLobbyManager object to function. Make sure that there is one in the scene.");
                return;
            }
            // This stub skips a slot past the end of the array, while the engine's code indexes
            // lobbySlots with it directly.
            if (slot < lobby.lobbySlots.Length)
            {
                lobby.lobbySlots[slot] = this;
            }
            readyToBegin = false;
            OnClientEnterLobby();
        }

        public virtual void OnClientEnterLobby()
        {
        }

        public virtual void OnClientExitLobby()
        {
        }

        public virtual void OnClientReady(bool readyState)
        {
        }

        public override bool OnSerialize(NetworkWriter writer, bool initialState)
        {
            writer.WritePackedUInt32(1);
            writer.Write(slot);
            writer.Write(readyToBegin);
            return true;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            if (reader.ReadPackedUInt32() == 0)
            {
                return;
            }
            slot = reader.ReadByte();
            readyToBegin = reader.ReadBoolean();
        }
    }
}
