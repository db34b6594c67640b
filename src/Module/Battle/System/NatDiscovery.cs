/*
 * Builds and exchanges room announcements on UNET's NetworkDiscovery. A host calls StartBroadcast,
 * which restarts discovery as a server; Update then rebuilds broadcastData every frame from the
 * HostInfo data, the live player count and IsPlaying. A lobby calls StartListener to restart as a
 * client. OnReceivedBroadcast puts the sender's address in front of each payload before raising
 * EventID_UpdateRoomInfo. Both starts call CloseDiscovery first, so a running mode is stopped
 * before the other begins.
 */
using COMMON;
using LOGIC;
using UnityEngine;
using UnityEngine.Networking;

namespace Module.Battle.System
{
    /// <summary>
    /// Room discovery next to the network manager: in the lobby it listens for rooms, a host
    /// broadcasts its room. A room is reported as EventID_UpdateRoomInfo with
    /// "ip@@@name@@@mode@@@time@@@hpMax@@@maxNum@@@teamCount@@@isOpen@@@guid@@@battleVersion@@@players@@@isPlaying",
    /// the order the lobby passes back with EventID_UI2EnterRoom.
    /// </summary>
    public class NatDiscovery : NetworkDiscovery
    {
        /// <summary>
        /// ViewBattle splits on the same string. A room name that contains it shifts every later
        /// field.
        /// </summary>
        private const string Separator = "@@@";

        /// <summary>
        /// The last discovery to wake takes the slot; OnDestroy clears it only if it still points
        /// to that discovery.
        /// </summary>
        public static NatDiscovery Instance { get; private set; }

        /// <summary>
        /// The room's match is running (only the server's discovery says so).
        /// </summary>
        public bool IsPlaying { get; set; }

        void Awake()
        {
            Instance = this;
        }

        void Update()
        {
            if (isServer)
            {
                // Refreshed every frame so the player count and IsPlaying follow the room.
                broadcastData = RoomInfo();
            }
        }

        void OnDestroy()
        {
            CloseDiscovery();
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void StartListener()
        {
            CloseDiscovery();
            if (Initialize())
            {
                StartAsClient();
            }
        }

        public void StopListener()
        {
            // Stops only a listener; a host's broadcast keeps running.
            if (running && isClient)
            {
                StopBroadcast();
            }
        }

        public void StartBroadcast()
        {
            CloseDiscovery();
            // A new room is always announced as not playing.
            IsPlaying = false;
            broadcastData = RoomInfo();
            if (Initialize())
            {
                StartAsServer();
            }
        }

        public void CloseDiscovery()
        {
            if (running)
            {
                StopBroadcast();
            }
        }

        public override void OnReceivedBroadcast(string fromAddress, string data)
        {
            // A sender given as an IPv4-mapped IPv6 address loses the ::ffff: prefix and is
            // reported as plain IPv4; other addresses pass unchanged.
            string ip = fromAddress.StartsWith("::ffff:") ? fromAddress.Substring("::ffff:".Length) : fromAddress;
            // The address becomes field 0, so the payload's name is field 1, and so on, as the
            // lobby indexes them.
            EventMachine.SendEvent(BattleEventID.EventID_UpdateRoomInfo, ip + Separator + data);
        }

        string RoomInfo()
        {
            Data host = DataPool.FindChild("BattleData", "HostInfo");
            if (host == null)
            {
                // Without HostInfo the payload is empty and carries no room fields.
                return "";
            }
            // Counts 0 players when there is no network manager.
            int players = NetworkManager.singleton != null ? NetworkManager.singleton.numPlayers : 0;
            // The field order must match ViewBattle's indexes. The literal true is the isOpen
            // field, so every room is announced as open.
            return host.FindChild("Name").GetValue<string>() + Separator
                + host.FindChild("Mode").GetValue<string>() + Separator
                + host.FindChild("Time").GetValue<int>() + Separator
                + host.FindChild("HPMax").GetValue<int>() + Separator
                + host.FindChild("MaxNum").GetValue<int>() + Separator
                + host.FindChild("TeamCount").GetValue<int>() + Separator
                + true + Separator
                + host.FindChild("Guid").GetValue<string>() + Separator
                + host.FindChild("BattleVersion").GetValue<int>() + Separator
                + players + Separator
                + IsPlaying;
        }
    }
}
