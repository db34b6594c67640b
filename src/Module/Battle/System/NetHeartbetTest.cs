using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Module.Battle.System
{
    /// <summary>
    /// The host's check of its room's links: once a second it counts the connected clients and
    /// logs each one lost. It lives under the network manager and goes with it.
    /// </summary>
    public class NetHeartbetTest : MonoBehaviour
    {
        private const float Interval = 1f;

        private int mConnected = 0;

        public static void CreateNetHeartbet()
        {
            if (NetworkManager.singleton == null || NetworkManager.singleton.GetComponentInChildren<NetHeartbetTest>() != null)
            {
                return;
            }
            GameObject go = new GameObject("NetHeartbet");
            go.transform.SetParent(NetworkManager.singleton.transform, false);
            go.AddComponent<NetHeartbetTest>();
        }

        IEnumerator Start()
        {
            while (true)
            {
                yield return new WaitForSeconds(Interval);
                if (NetworkServer.active)
                {
                    Beat();
                }
            }
        }

        void Beat()
        {
            int connected = 0;
            foreach (NetworkConnection conn in NetworkServer.connections)
            {
                if (conn != null && conn.isConnected)
                {
                    connected++;
                }
            }
            if (connected < mConnected)
            {
                Debug.LogWarning("battle----->NetHeartbet: " + (mConnected - connected) + " client(s) lost, " + connected + " connected");
            }
            mConnected = connected;
        }
    }
}
