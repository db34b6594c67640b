// Stand-in for this machine's Wi-Fi adapter (the networks it sees, the one it is on, answered as the
// native functions) and for the robot's Wi-Fi side: its own access point, joining a router from the
// app's QR code, its pairing broadcast and the app's ACK, all on this machine's loopback addresses.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace RobotStandIn
{
    /// <summary>A network this machine's Wi-Fi adapter sees.</summary>
    public sealed class WiFiNetwork
    {
        public string Name;
        public string Password;
        public string BSSID;
    }

    public static partial class Robot
    {
        /// <summary>The native function numbers the Wi-Fi side answers (the app's BRIRERELNativeFunctionKeys).</summary>
        private static class NativeFunction
        {
            public const uint WiFiSSID = 0;
            public const uint WiFiBSSID = 1;
            public const uint OpenSettingsView = 10;
            public const uint RefreshWiFiList = 14;
            public const uint GetWiFiList = 15;
            public const uint WLANWiFiSelection = 16;
            public const uint EthernetConnectivity = 17;
            public const uint OpenAppSettingsView = 30;
        }

        /// <summary>Port the app listens on for the robot's broadcast.</summary>
        public const int PairingPort = 45678;
        /// <summary>Port the robot listens on for the app's ACK.</summary>
        public const int AckPort = 56789;
        /// <summary>The robot's address once it has joined a router (another loopback address).</summary>
        public const string RouterAddress = "127.0.0.2";

        private const string RobotApBSSID = "60:60:1f:00:01:00";
        private const string RobotMac = "60:60:1f:00:01:01";
        private const float PairingInterval = 1f;
        private const string LinkModeNone = "4";

        /// <summary>The routers around this machine (names, passwords and BSSIDs of the stand-in).</summary>
        public static readonly WiFiNetwork[] Routers =
        {
            new WiFiNetwork { Name = "Home-Router", Password = "home-pass-2468", BSSID = "a0:b1:c2:00:00:01" },
            new WiFiNetwork { Name = "Office-5G", Password = "office-pass-1357", BSSID = "a0:b1:c2:00:00:02" },
        };

        private static string sMachineSSID;
        private static readonly HashSet<string> sSavedProfiles = new HashSet<string>(StringComparer.Ordinal);
        private static WiFiNetwork sRobotRouter;
        private static bool sAppConnectionOpen;
        private static ulong sPairingAppID;
        private static bool sPairing;
        private static bool sPaired;
        private static float sPairingClock;
        private static UdpClient sAckListener;
        private static bool sFrameHooked;

        /// <summary>The address the app reaches the robot's own access point at: the ROBOT_ADDRESS setting (this machine by default).</summary>
        public static string AccessPointAddress
        {
            get { return Environment.GetEnvironmentVariable("ROBOT_ADDRESS") ?? "127.0.0.1"; }
        }

        /// <summary>The network this machine is on (null: none).</summary>
        public static string MachineSSID
        {
            get { lock (sSync) { return sMachineSSID; } }
        }

        /// <summary>The router the robot has joined (null: it runs its own access point).</summary>
        public static string RobotRouterSSID
        {
            get { lock (sSync) { return sRobotRouter != null ? sRobotRouter.Name : null; } }
        }

        /// <summary>True once the app's ACK for the robot's pairing broadcast has arrived.</summary>
        public static bool Paired
        {
            get { lock (sSync) { return sPaired; } }
        }

        /// <summary>
        /// Power-on: this machine is on the robot's access point (no profile saved) and the robot
        /// runs that access point. Whether the app's connection is open is the app's state and kept.
        /// </summary>
        static partial void AttachWiFi()
        {
            PowerOnWiFi();
            lock (sSync)
            {
                if (!sFrameHooked)
                {
                    EngineLoop.OnFrame += OnWiFiFrame;
                    EngineLoop.OnFrame += OnSNRFrame;
                    sFrameHooked = true;
                }
            }
            OnEvent(RobotEventType.NativeFunctions, OnWiFiNativeFunction);
            OnEvent(RobotEventType.Connection, OnWiFiConnection);
        }

        /// <summary>
        /// Back to the power-on Wi-Fi: the robot runs its access point again and this machine is on
        /// it; the link follows (up when the app's connection points at the robot there).
        /// </summary>
        public static void ResetWiFi()
        {
            PowerOnWiFi();
            UpdateLink();
        }

        private static void PowerOnWiFi()
        {
            lock (sSync)
            {
                StopPairing();
                sRobotRouter = null;
                sPaired = false;
                sSavedProfiles.Clear();
                sMachineSSID = RobotAccessPoint().Name;
            }
        }

        /// <summary>The networks this machine sees: the robot's access point while it runs one, and the routers.</summary>
        public static List<WiFiNetwork> VisibleNetworks()
        {
            lock (sSync)
            {
                List<WiFiNetwork> networks = new List<WiFiNetwork>();
                if (sRobotRouter == null)
                {
                    networks.Add(RobotAccessPoint());
                }
                networks.AddRange(Routers);
                return networks;
            }
        }

        /// <summary>This machine leaves its network (the robot is then out of reach).</summary>
        public static void LeaveWiFi()
        {
            JoinNetwork(null);
        }

        /// <summary>
        /// The robot reads the app's router-mode QR code: when it names a router in reach with its
        /// right password, the robot joins it (Station mode) and broadcasts its pairing message with
        /// the app's id until the app's ACK arrives. Returns whether the robot joined.
        /// </summary>
        public static bool ScanQRCode(string text)
        {
            string ssid;
            string password;
            ulong appId;
            if (!ReadQRCode(text, out ssid, out password, out appId))
            {
                Console.Error.WriteLine("robot: QR code not readable");
                return false;
            }
            Console.Error.WriteLine("robot: QR code " + ssid);
            WiFiNetwork router = Array.Find(Routers, r => r.Name == ssid);
            if (router == null || router.Password != password)
            {
                Console.Error.WriteLine("robot: cannot join " + ssid);
                return false;
            }
            bool linked;
            lock (sSync)
            {
                linked = sLinked;
                sRobotRouter = router;
                sPairingAppID = appId;
                sPaired = false;
                StartPairing();
            }
            // The robot leaves its access point for the router.
            if (linked)
            {
                Console.Error.WriteLine("robot: out of reach");
                Disconnect();
            }
            Set("BRIRERELWiFiLinkMode", LinkModeNone);
            UpdateLink();
            return true;
        }

        /// <summary>Reads the QR text the app makes (see the app's GetQRMessage).</summary>
        private static bool ReadQRCode(string text, out string ssid, out string password, out ulong appId)
        {
            ssid = null;
            password = null;
            appId = 0;
            byte[] data;
            try
            {
                data = Crypt(Convert.FromBase64String(text ?? ""));
            }
            catch (FormatException)
            {
                return false;
            }
            if (data.Length < 10)
            {
                return false;
            }
            ushort head = BitConverter.ToUInt16(data, 0);
            int ssidLength = head & 0x3F;
            int passwordLength = (head >> 6) & 0x1F;
            int bssidLength = (head & 0x800) != 0 ? 6 : 0;
            int countryLength = data.Length - 10 - ssidLength - passwordLength - bssidLength;
            if (countryLength < 0)
            {
                return false;
            }
            appId = BitConverter.ToUInt64(data, 2);
            int index = 10 + countryLength;
            ssid = Encoding.UTF8.GetString(data, index, ssidLength);
            password = Encoding.UTF8.GetString(data, index + ssidLength, passwordLength);
            return true;
        }

        /// <summary>The robot's own access point (name and password as its Wi-Fi keys hold them).</summary>
        private static WiFiNetwork RobotAccessPoint()
        {
            return new WiFiNetwork
            {
                Name = StringValue(Get("BRIRERELWiFiLinkSSID")),
                Password = StringValue(Get("BRIRERELWiFiLinkPassword")),
                BSSID = RobotApBSSID,
            };
        }

        private static string StringValue(string json)
        {
            if (json == null)
            {
                return null;
            }
            JToken token = JToken.Parse(json);
            return token is JObject ? (string)token["value"] : (string)token;
        }

        private static WiFiNetwork FindVisible(string ssid)
        {
            return VisibleNetworks().Find(n => n.Name == ssid);
        }

        #region Native functions

        private static bool OnWiFiNativeFunction(BridgeEvent e)
        {
            switch (e.SubType)
            {
                case NativeFunction.WiFiSSID:
                    if (e.IsSynchronousRead)
                    {
                        e.ReplyString(MachineSSID ?? "");
                    }
                    return true;
                case NativeFunction.WiFiBSSID:
                    if (e.IsSynchronousRead)
                    {
                        WiFiNetwork network = FindVisible(MachineSSID);
                        e.ReplyString(network != null ? network.BSSID : "");
                    }
                    return true;
                case NativeFunction.RefreshWiFiList:
                    Console.Error.WriteLine("robot: wifi list refresh");
                    SendToApp(RobotEventType.NativeFunctions, NativeFunction.RefreshWiFiList, WiFiListJson());
                    return true;
                case NativeFunction.GetWiFiList:
                    if (e.IsSynchronousRead)
                    {
                        e.ReplyString(WiFiListJson());
                    }
                    return true;
                case NativeFunction.WLANWiFiSelection:
                    OnWiFiSelection(e.Text);
                    return true;
                case NativeFunction.EthernetConnectivity:
                    // A machine with a Wi-Fi adapter only.
                    if (e.IsSynchronousRead)
                    {
                        e.ReplyInt32(0);
                    }
                    return true;
                case NativeFunction.OpenSettingsView:
                case NativeFunction.OpenAppSettingsView:
                    Console.Error.WriteLine("robot: settings page " + e.Number);
                    return true;
                default:
                    return false;
            }
        }

        private static string WiFiListJson()
        {
            string current = MachineSSID;
            JArray list = new JArray();
            foreach (WiFiNetwork network in VisibleNetworks())
            {
                bool saved;
                lock (sSync)
                {
                    saved = sSavedProfiles.Contains(network.Name);
                }
                list.Add(new JObject
                {
                    ["HasPassword"] = saved,
                    ["Name"] = network.Name,
                    ["Connected"] = network.Name == current,
                });
            }
            return new JObject { ["list"] = list }.ToString(Formatting.None);
        }

        /// <summary>
        /// "ssid|password|0" joins with that password, "ssid||1" with the saved profile; the answer is
        /// the result code ("0": joined).
        /// </summary>
        private static void OnWiFiSelection(string request)
        {
            string[] parts = (request ?? "").Split('|');
            bool joined = false;
            string ssid = null;
            if (parts.Length >= 3)
            {
                ssid = string.Join("|", parts, 0, parts.Length - 2);
                string password = parts[parts.Length - 2];
                bool useProfile = parts[parts.Length - 1] == "1";
                WiFiNetwork network = FindVisible(ssid);
                lock (sSync)
                {
                    joined = network != null && (useProfile ? sSavedProfiles.Contains(ssid) : network.Password == password);
                }
            }
            Console.Error.WriteLine("robot: wifi selection " + ssid + (joined ? " joined" : " failed"));
            if (joined)
            {
                lock (sSync)
                {
                    sSavedProfiles.Add(ssid);
                }
                JoinNetwork(ssid);
            }
            SendToApp(RobotEventType.NativeFunctions, NativeFunction.WLANWiFiSelection, joined ? "0" : "1");
        }

        private static void JoinNetwork(string ssid)
        {
            lock (sSync)
            {
                sMachineSSID = ssid;
            }
            UpdateLink();
        }

        #endregion

        #region Link

        /// <summary>The robot's Wi-Fi link mode: AP (0) or Station (2).</summary>
        private static string LinkMode()
        {
            return sRobotRouter != null ? "2" : "0";
        }

        /// <summary>The robot's address on the network it is on.</summary>
        private static string RobotAddress()
        {
            return sRobotRouter != null ? RouterAddress : AccessPointAddress;
        }

        /// <summary>
        /// The app reaches the robot when this machine is on the robot's network (its access point,
        /// or the router it joined) and the app points its connection at the robot's address there.
        /// </summary>
        private static bool RobotReachable()
        {
            string network = sRobotRouter != null ? sRobotRouter.Name : RobotAccessPoint().Name;
            return sMachineSSID != null && sMachineSSID == network && (sTargetAddress == null || sTargetAddress == RobotAddress());
        }

        /// <summary>The app's connection comes up only while the robot is in reach.</summary>
        private static bool OnWiFiConnection(BridgeEvent e)
        {
            if (e.Kind != BridgeDataKind.None)
            {
                return false;
            }
            if (e.SubType == ConnectionStep.Startup)
            {
                bool reachable;
                lock (sSync)
                {
                    sAppConnectionOpen = true;
                    reachable = RobotReachable();
                }
                if (!reachable)
                {
                    Console.Error.WriteLine("robot: connection startup (robot not in reach)");
                    return true;
                }
                Console.Error.WriteLine("robot: connection startup");
                LinkUp();
                return true;
            }
            if (e.SubType == ConnectionStep.Close)
            {
                lock (sSync)
                {
                    sAppConnectionOpen = false;
                }
            }
            return false;
        }

        /// <summary>Brings the link up or down when the machine's or the robot's network changed.</summary>
        private static void UpdateLink()
        {
            bool up;
            bool linked;
            lock (sSync)
            {
                up = sAppConnectionOpen && RobotReachable();
                linked = sLinked;
            }
            if (up && !linked)
            {
                Console.Error.WriteLine("robot: in reach");
                LinkUp();
            }
            else if (!up && linked)
            {
                Console.Error.WriteLine("robot: out of reach");
                Disconnect();
                // Kept while out of reach, so the mode is pushed again when the link comes back.
                Set("BRIRERELWiFiLinkMode", LinkModeNone);
            }
        }

        /// <summary>The robot takes its link mode and the link comes up (the robot then reports its keys).</summary>
        private static void LinkUp()
        {
            Set("BRIRERELWiFiLinkMode", LinkMode());
            Connect();
        }

        #endregion

        #region Channel SNR

        private const float SNRInterval = 1f;
        private static float sSNRClock;

        /// <summary>
        /// Once a second while the link is up and the app has SNR pushes on: the SNR of each channel the
        /// robot knows. It hears its own link on its current channel, at -90 dBm plus half its signal
        /// quality, and the noise floor (-95 dBm) on the others.
        /// </summary>
        private static void OnSNRFrame()
        {
            sSNRClock -= EngineLoop.FrameTime;
            if (sSNRClock > 0 || !IsConnected)
            {
                return;
            }
            List<Emission> outbox = new List<Emission>();
            lock (sSync)
            {
                string enabled = PlainValue("BRIRERELWiFiLinkSNRPushEnabled");
                if (enabled == null || !bool.Parse(enabled))
                {
                    return;
                }
                sSNRClock = SNRInterval;
                long current = long.Parse(PlainValue("BRIRERELWiFiLinkCurrentChannelNumber"));
                long quality = long.Parse(PlainValue("BRIRERELAirLinkSignalQuality"));
                JArray channels = new JArray();
                foreach (JToken channel in sValues["BRIRERELWiFiLinkAvailableChannelNumbers"]["channels"])
                {
                    channels.Add(new JObject { ["channel"] = channel, ["value"] = (long)channel == current ? -90 + quality / 2 : -95 });
                }
                JObject snr = new JObject { ["channels"] = channels };
                sValues["BRIRERELWiFiLinkSNR"] = snr;
                if (sListening.Contains("BRIRERELWiFiLinkSNR"))
                {
                    outbox.Add(Push(FindKey("BRIRERELWiFiLinkSNR"), snr));
                }
            }
            Flush(outbox);
        }

        #endregion

        #region Pairing

        private static void StartPairing()
        {
            StopPairing();
            sAckListener = new UdpClient(new IPEndPoint(IPAddress.Parse(RobotAddress()), AckPort));
            sPairing = true;
            sPairingClock = 0;
        }

        private static void StopPairing()
        {
            sPairing = false;
            if (sAckListener != null)
            {
                sAckListener.Close();
                sAckListener = null;
            }
        }

        /// <summary>Each frame: takes the app's ACK; once a second, broadcasts the pairing message to this machine.</summary>
        private static void OnWiFiFrame()
        {
            lock (sSync)
            {
                if (!sPairing)
                {
                    return;
                }
                while (sAckListener.Available > 0)
                {
                    IPEndPoint from = null;
                    byte[] ack = sAckListener.Receive(ref from);
                    if (ack.Length == 8 && BitConverter.ToUInt64(ack, 0) == sPairingAppID)
                    {
                        Console.Error.WriteLine("robot: pairing ACK from " + from);
                        sPaired = true;
                        StopPairing();
                        return;
                    }
                }
                sPairingClock -= EngineLoop.FrameTime;
                if (sPairingClock > 0)
                {
                    return;
                }
                sPairingClock = PairingInterval;
                byte[] message = PairingMessage();
                sAckListener.Send(message, message.Length, new IPEndPoint(IPAddress.Loopback, PairingPort));
            }
        }

        /// <summary>
        /// 90 91, flags (bit 0: pairing), 3 spare bytes, the robot's IPv4 address, its MAC, the app's
        /// id; encrypted as the app decrypts it.
        /// </summary>
        private static byte[] PairingMessage()
        {
            byte[] data = new byte[24];
            data[0] = 90;
            data[1] = 91;
            data[2] = 1;
            IPAddress.Parse(RobotAddress()).GetAddressBytes().CopyTo(data, 6);
            string[] mac = RobotMac.Split(':');
            for (int i = 0; i < 6; i++)
            {
                data[10 + i] = Convert.ToByte(mac[i], 16);
            }
            BitConverter.GetBytes(sPairingAppID).CopyTo(data, 16);
            return Crypt(data);
        }

        /// <summary>The app's simple cipher (the same both ways).</summary>
        private static byte[] Crypt(byte[] data)
        {
            byte[] result = new byte[data.Length];
            byte key = 7;
            for (int i = 0; i < data.Length; i++)
            {
                result[i] = (byte)(data[i] ^ key);
                key = (byte)((key + 7) ^ 178);
            }
            return result;
        }

        #endregion
    }
}
