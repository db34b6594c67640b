// Stand-in for the Unity engine's UNet discovery and transport: UDP broadcasts on loopback (127.0.0.1) only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace UnityEngine.Networking
{
    /// <summary>Only the state the program asks about; the in-process server needs no transport.</summary>
    public sealed class NetworkTransport
    {
        private NetworkTransport()
        {
        }

        public static bool IsStarted { get; private set; }

        public static void Init()
        {
            // In this stub Init only sets the flag. The engine's Init starts its transport layer,
            // which hosts and broadcast discovery depend on.
            IsStarted = true;
        }

        /// <summary>Stops every discovery (their sockets close).</summary>
        public static void Shutdown()
        {
            NetworkDiscovery.StopAll();
            IsStarted = false;
        }

        public static bool IsBroadcastDiscoveryRunning()
        {
            return NetworkDiscovery.AnyBroadcasting;
        }
    }

    public struct NetworkBroadcastResult
    {
        public string serverAddress;
        public byte[] broadcastData;
    }

    /// <summary>
    /// A server sends its broadcastData every broadcastInterval ms (frame clock); a client listens
    /// and gets OnReceivedBroadcast(fromAddress, data) in the frame it arrives. The "broadcast"
    /// goes to 127.0.0.1:broadcastPort and clients listen on 127.0.0.1 only, so rooms are found
    /// between programs on this machine (or within one), never on a real network.
    /// fromAddress has the engine's form for IPv4, "::ffff:127.0.0.1".
    /// </summary>
    public class NetworkDiscovery : MonoBehaviour
    {
        private const int MaxBroadcastMsgSize = 1024;
        private const string Magic = "UNetDiscovery";
        private static readonly List<NetworkDiscovery> sRunning = new List<NetworkDiscovery>();
        private static int sLastHostId;

        [SerializeField] private int m_BroadcastPort = 47777;
        [SerializeField] private int m_BroadcastKey = 2222;
        [SerializeField] private int m_BroadcastVersion = 1;
        [SerializeField] private int m_BroadcastSubVersion = 1;
        [SerializeField] private int m_BroadcastInterval = 1000;
        [SerializeField] private bool m_UseNetworkManager;
        [SerializeField] private string m_BroadcastData = "HELLO";
        /// <summary>
        /// showGUI, offsetX and offsetY draw nothing in this stub, which has no OnGUI. The engine's
        /// NetworkDiscovery draws its own initialize, broadcast and listen buttons at that offset
        /// when showGUI is on.
        /// </summary>
        [SerializeField] private bool m_ShowGUI = true;
        [SerializeField] private int m_OffsetX;
        [SerializeField] private int m_OffsetY;

        private bool mInitialized;
        private Socket mSocket;
        private float mNextSend;
        private int mHostId = -1;

        public int broadcastPort { get { return m_BroadcastPort; } set { m_BroadcastPort = value; } }
        public int broadcastKey { get { return m_BroadcastKey; } set { m_BroadcastKey = value; } }
        public int broadcastVersion { get { return m_BroadcastVersion; } set { m_BroadcastVersion = value; } }
        public int broadcastSubVersion { get { return m_BroadcastSubVersion; } set { m_BroadcastSubVersion = value; } }
        public int broadcastInterval { get { return m_BroadcastInterval; } set { m_BroadcastInterval = value; } }
        public bool useNetworkManager { get { return m_UseNetworkManager; } set { m_UseNetworkManager = value; } }
        public string broadcastData { get { return m_BroadcastData; } set { m_BroadcastData = value; } }
        public bool showGUI { get { return m_ShowGUI; } set { m_ShowGUI = value; } }
        public int offsetX { get { return m_OffsetX; } set { m_OffsetX = value; } }
        public int offsetY { get { return m_OffsetY; } set { m_OffsetY = value; } }
        public int hostId { get { return mHostId; } set { mHostId = value; } }
        public bool running { get; set; }
        public bool isServer { get; set; }
        public bool isClient { get; set; }
        public Dictionary<string, NetworkBroadcastResult> broadcastsReceived { get; private set; }

        internal static bool AnyBroadcasting
        {
            get { return sRunning.Any(d => d.isServer); }
        }

        public bool Initialize()
        {
            if (m_BroadcastData == null || m_BroadcastData.Length >= MaxBroadcastMsgSize)
            {
                Debug.LogError("NetworkDiscovery Initialize - data too large. max is " + MaxBroadcastMsgSize);
                return false;
            }
            if (!NetworkTransport.IsStarted)
            {
                NetworkTransport.Init();
            }
            if (m_UseNetworkManager && NetworkManager.singleton != null)
            {
                m_BroadcastData = "NetworkManager:" + NetworkManager.singleton.networkAddress + ":" + NetworkManager.singleton.networkPort;
            }
            mInitialized = true;
            return true;
        }

        public bool StartAsClient()
        {
            if (!CanStart("StartAsClient"))
            {
                return false;
            }
            try
            {
                mSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                mSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                mSocket.Bind(new IPEndPoint(IPAddress.Loopback, m_BroadcastPort));
                mSocket.Blocking = false;
            }
            catch (SocketException e)
            {
                Debug.LogError("NetworkDiscovery StartAsClient - addHost failed: " + e.Message);
                CloseSocket();
                return false;
            }
            isClient = true;
            broadcastsReceived = new Dictionary<string, NetworkBroadcastResult>();
            Started();
            return true;
        }

        public bool StartAsServer()
        {
            if (!CanStart("StartAsServer"))
            {
                return false;
            }
            mSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            mSocket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            isServer = true;
            Started();
            mNextSend = Time.time;
            Tick();
            return true;
        }

        public void StopBroadcast()
        {
            if (mHostId == -1)
            {
                Debug.LogError("NetworkDiscovery StopBroadcast not initialized");
                return;
            }
            if (!running)
            {
                Debug.LogWarning("NetworkDiscovery StopBroadcast not started");
                return;
            }
            Stop();
        }

        public virtual void OnReceivedBroadcast(string fromAddress, string data)
        {
        }

        private bool CanStart(string what)
        {
            if (mHostId != -1 || running)
            {
                Debug.LogWarning("NetworkDiscovery " + what + " already started");
                return false;
            }
            if (!mInitialized)
            {
                Debug.LogError("NetworkDiscovery " + what + ", NetworkDiscovery is not initialized");
                return false;
            }
            return true;
        }

        private void Started()
        {
            running = true;
            mHostId = ++sLastHostId;
            sRunning.Add(this);
            NetworkLoop.Hook();
        }

        private void Stop()
        {
            CloseSocket();
            sRunning.Remove(this);
            running = false;
            isServer = false;
            isClient = false;
            mHostId = -1;
            broadcastsReceived = null;
        }

        private void CloseSocket()
        {
            if (mSocket != null)
            {
                mSocket.Dispose();
                mSocket = null;
            }
        }

        internal static void StopAll()
        {
            foreach (NetworkDiscovery discovery in sRunning.ToArray())
            {
                discovery.Stop();
            }
        }

        /// <summary>Called each frame by the network loop: send when due, hand on what arrived.</summary>
        internal static void TickAll()
        {
            foreach (NetworkDiscovery discovery in sRunning.ToArray())
            {
                if (discovery == null)
                {
                    discovery.Stop();
                    continue;
                }
                discovery.Tick();
            }
        }

        private void Tick()
        {
            if (isServer && Time.time >= mNextSend)
            {
                mNextSend = Time.time + m_BroadcastInterval / 1000f;
                var writer = new NetworkWriter();
                writer.Write(Magic);
                writer.Write(m_BroadcastKey);
                writer.Write(m_BroadcastVersion);
                writer.Write(m_BroadcastSubVersion);
                writer.Write(m_BroadcastData);
                mSocket.SendTo(writer.ToArray(), new IPEndPoint(IPAddress.Loopback, m_BroadcastPort));
            }
            while (isClient && mSocket != null && mSocket.Available > 0)
            {
                var buffer = new byte[4096];
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int length = mSocket.ReceiveFrom(buffer, ref from);
                string data;
                if (!TryRead(buffer, length, out data))
                {
                    continue;
                }
                string fromAddress = "::ffff:" + ((IPEndPoint)from).Address;
                // In this stub broadcastData holds the text's UTF-8 bytes. The engine's stores the
                // string as the raw bytes of its UTF-16 chars, two per char, so code that decodes
                // it must match the encoding.
                broadcastsReceived[fromAddress] = new NetworkBroadcastResult { serverAddress = fromAddress, broadcastData = System.Text.Encoding.UTF8.GetBytes(data) };
                try
                {
                    OnReceivedBroadcast(fromAddress, data);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>Another key, version or subversion than this one's is not for it.</summary>
        private bool TryRead(byte[] buffer, int length, out string data)
        {
            data = null;
            try
            {
                var reader = new NetworkReader(buffer.Take(length).ToArray());
                if (reader.ReadString() != Magic || reader.ReadInt32() != m_BroadcastKey
                    || reader.ReadInt32() != m_BroadcastVersion || reader.ReadInt32() != m_BroadcastSubVersion)
                {
                    return false;
                }
                data = reader.ReadString();
                return true;
            }
            catch (IndexOutOfRangeException)
            {
                return false;
            }
        }

        private void OnDestroy()
        {
            if (running)
            {
                Stop();
            }
        }
    }
}
