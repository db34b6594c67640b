/*
 * Keeps the app pointed at one robot over Wi-Fi. It gives the app a persistent random 64-bit AppID
 * and listens for encrypted robot broadcasts on a UDP port. From each broadcast's pairing flag,
 * AppID, IP and MAC it decides whether to switch the native connection to the robot's IP, fall
 * back to the access-point address, or acknowledge a finished pairing. Connection changes go out
 * as Close, SetWiFiIP, SetWiFiPort and Open events through BRIRERELUnityBridge, and the connected
 * state comes back through the AirLinkConnection key listener. The AppID and a remembered device
 * ID (SSID plus MAC) persist in BRIRERELPlayerPrefs, and GetQRMessage packs the AppID with Wi-Fi
 * credentials. Start relies on the UDP server and AppID that Awake sets up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValnoRex;
using BRIREREL.Features;
using UnityEngine;
using BroadcastMessage = BRIREREL.BRIRERELConnectionController.BRIRERELRobotBroadcastMessage;

namespace BRIREREL
{

public class BRIRERELConnectionController : MonoBehaviour
{
    #region ENUM & Class

    /// <summary>
    /// Address the robot uses on its own access point; the connection falls back here whenever no
    /// better robot IP is known. Read from the ROBOT_ADDRESS setting (this machine by default).
    /// </summary>
    static readonly string RM_SW_DEFAULT_SERVER_IP      = Environment.GetEnvironmentVariable("ROBOT_ADDRESS") ?? "127.0.0.1";
    /// <summary>
    /// PlayerPrefs key under which the AppID is kept as a decimal string.
    /// </summary>
    static readonly string RM_CONNECTION_APPID_KEY      = "RM_CONNECTION_APP_ID_KEY";
    /// <summary>
    /// PlayerPrefs key for the remembered device ID, the SSID and robot MAC joined by MakeDeviceID.
    /// </summary>
    static readonly string RM_CONNECTED_DEVICE_ID_KEY   = "RM_CONNECTED_DEVICE_ID_KEY";

    /// <summary>
    /// Local port the UDP server listens on for robot broadcasts.
    /// </summary>
    static readonly int    RM_UDP_SERVER_PORT           = 45678;
    /// <summary>
    /// Port on the robot that SendACKForConnectSucceeded sends the AppID to.
    /// </summary>
    static readonly int    RM_UDP_CLIENT_PORT           = 56789;
    /// <summary>
    /// Set in Awake to the latest instance; Instance() returns null until then.
    /// </summary>
    static private BRIRERELConnectionController mInstance    = null;

    /// <summary>
    /// Parsed form of one robot broadcast; IsValid is true only when the decrypted packet starts
    /// with bytes 90 and 91 and holds at least 24 bytes.
    /// </summary>
    public class BRIRERELRobotBroadcastMessage
    {
        public bool IsValid { get; set; }
        public bool IsPairing { get; set; }
        public string IP { get; set; }
        public string MAC { get; set; }
        public ulong AppID { get; set; }
        /// <summary>
        /// Time.time at parse; Equals and GetHashCode ignore it, so a repeated broadcast from the
        /// same robot compares equal.
        /// </summary>
        public float UpdateTime { get; set; }

        public BRIRERELRobotBroadcastMessage(byte[] data)
        {
            // Null or one-byte input returns before decryption, leaving every property at its
            // default, IsValid included.
            if (data == null || data.Length < 2)
            {
                return;
            }

            data = BRIRERELCommonAlgorithm.SimpleDecrypt(data);
            if (data[0] == 90 && data[1] == 91)
            {
                if (data.Length < 24)
                {
                    IsValid = false;
                    return;
                }

                // Bit 0 of byte 2 is the pairing flag; bytes 3 to 5 are not read.
                byte flags = data[2];
                IsPairing = (flags & 1) > 0;
                IP = string.Format("{0}.{1}.{2}.{3}", data[6], data[7], data[8], data[9]);
                // Hex without zero padding, so byte 0x0A becomes "A", not "0A"; stored MACs and
                // device IDs use this same format.
                MAC = string.Format("{0:X}:{1:X}:{2:X}:{3:X}:{4:X}:{5:X}", data[10], data[11], data[12], data[13], data[14], data[15]);
                // Bytes 16-23 are read in the machine's byte order, matching how GetQRMessage and
                // SendACKForConnectSucceeded write the AppID with BitConverter.
                AppID = BitConverter.ToUInt64(data, 16);
                UpdateTime = Time.time;
                IsValid = true;
                return;
            }

            IsValid = false;
        }

        public override bool Equals(object obj)
        {
            var other = obj as BRIRERELRobotBroadcastMessage;
            if (other == null)
            {
                return false;
            }

            // Uses the same four fields as GetHashCode, so equal messages hash alike as dictionary
            // keys.
            if (other.IsPairing != IsPairing || other.IP != IP || other.AppID != AppID || other.MAC != MAC)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            int hashCode = -1974140340;
            hashCode = hashCode * -1521134295 + IsPairing.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(IP);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(MAC);
            hashCode = hashCode * -1521134295 + AppID.GetHashCode();
            return hashCode;
        }
    }
    #endregion

    #region Properties

    /// <summary>
    /// Set only by OnDeviceConnectionChanged, fed by the AirLinkConnection key listener.
    /// </summary>
    public bool IsDeviceConnected { get; internal set; }

    private string mCurrentSSID;
    private string mCurrentBSSID;
    /// <summary>
    /// IP the native connection is aimed at; starts at the access-point address and changes through
    /// ResetConnection or OnWiFiSSIDChanged.
    /// </summary>
    private string mConnectingIP;
    /// <summary>
    /// MAC of the robot ResetConnection is switching to; OnDeviceConnectionChanged turns it into
    /// the saved device ID once the link comes up, then clears it.
    /// </summary>
    private string mConnectingMac;
    /// <summary>
    /// Loaded in Awake and kept in step with PlayerPrefs by ResetConnectedDeviceID; null or empty
    /// means no remembered robot.
    /// </summary>
    private string mConnectedDeviceID;
    /// <summary>
    /// Cleared on every SSID change; listeners receive this same dictionary instance.
    /// </summary>
    private Dictionary<string, BroadcastMessage> mBroadcastMessages = new Dictionary<string, BroadcastMessage>();
    
    // public event
    public System.Action<Dictionary<string, BroadcastMessage>> OnBroadcastMessageChanged;
    /// <summary>
    /// Raised with the robot IP when a pairing broadcast with this AppID arrives while already
    /// connected to that IP.
    /// </summary>
    public event Action<string> OnPairCompleted;
    /// <summary>
    /// Raised by ResetConnection, only when the target IP actually changes.
    /// </summary>
    public System.Action<string> OnTargetIPChanged;

    public string TargetSSID
    {
        get { return mCurrentSSID; }
    }

    public string TargetIP
    {
        get { return mConnectingIP; }
    }
    
    /// <summary>
    /// Sentinel returned by GetWiFiPassword when nothing is stored, distinct from a stored empty
    /// password.
    /// </summary>
    public string InvalidPassword
    {
        get { return "(null)"; }
    }

    /// <summary>
    /// Created once per install in Awake; sent in the QR message and the ACK, and compared with the
    /// AppID in each broadcast.
    /// </summary>
    public ulong AppID { get; private set; }
    
    #endregion

    #region Components

    private DJIUDPServer mUDPServer;
    
    #endregion

#region Unity

    public static BRIRERELConnectionController Instance()
    {
        return mInstance;
    }
    
    private void Awake()
    {
        mInstance = this;
        
        // get cache appId
        string cacheID = BRIRERELPlayerPrefs.GetString (RM_CONNECTION_APPID_KEY);
        if (string.IsNullOrEmpty(cacheID))
        {
            // The first 8 bytes of a new GUID form a random 64-bit ID.
            ulong uuid = BitConverter.ToUInt64(Guid.NewGuid().ToByteArray(), 0);
            BRIRERELPlayerPrefs.SetString(RM_CONNECTION_APPID_KEY, uuid.ToString());
            BRIRERELPlayerPrefs.Save();

            AppID = uuid;
        }
        else
        {
            // A stored value that does not parse as ulong is replaced by a new ID, as on first
            // run.
            try
            {
                AppID = ulong.Parse(cacheID);
            }
            catch (Exception)
            {
                ulong uuid = BitConverter.ToUInt64(Guid.NewGuid().ToByteArray(), 0);
                BRIRERELPlayerPrefs.SetString(RM_CONNECTION_APPID_KEY, uuid.ToString());
                BRIRERELPlayerPrefs.Save();
                AppID = uuid;
            }
        }

        mConnectedDeviceID = BRIRERELPlayerPrefs.GetString(RM_CONNECTED_DEVICE_ID_KEY);
        // Must come before the OnWiFiSSIDChanged call below: with the target already at the
        // default address, that call does not restart the connection.
        mConnectingIP = RM_SW_DEFAULT_SERVER_IP;
        
        Debug.Log("[RDK] Conn: PlayerPrefers Loaded AppID: " + AppID + "\tDeviceID: " + mConnectedDeviceID);
        // The server only starts in Start; OnRobotBroadcastMessage receives both its error reports
        // and its packets.
        mUDPServer = new DJIUDPServer(RM_UDP_SERVER_PORT);
        mUDPServer.MessageHandler += OnRobotBroadcastMessage; 
        
        BRIRERELNetworkManager.DefaultManager().OnSSIDChanged += OnWiFiSSIDChanged;
        // Applies the current SSID at once; since mCurrentSSID starts null, any non-empty SSID
        // counts as a change and loads the BSSID.
        OnWiFiSSIDChanged(BRIRERELNetworkManager.DefaultManager().SSID);
    }

    private void Start()
    {
        // Only successful results reach OnDeviceConnectionChanged; failures leave
        // IsDeviceConnected as it was.
        BRIRERELCommandController.Instance().StartListeningOnKey (BRIRERELKeys.BRIRERELAirLinkConnection, this,
            (result) =>
            {
                if (result.Succeeded)
                {
                    OnDeviceConnectionChanged(result.Value.BoolValue);
                }
            }, true);
        
        // Aims the native connection at the access-point address: IP, then port 10607, then Open,
        // the order RestartDeviceConnection repeats after its Close.
        BRIRERELUnityEvent e = new BRIRERELUnityEvent();
        e.Reset (BRIRERELUnityEventType.Connection, (UInt32)BRIRERELConnectionKeys.SetWiFiIP);
        BRIRERELUnityBridge.Instance().SendEvent (e, RM_SW_DEFAULT_SERVER_IP);
        
        e.Reset (BRIRERELUnityEventType.Connection, (UInt32)BRIRERELConnectionKeys.SetWiFiPort);
        BRIRERELUnityBridge.Instance().SendEvent (e, 10607ul);

        e.Reset (BRIRERELUnityEventType.Connection, (UInt32)BRIRERELConnectionKeys.Open);
        BRIRERELUnityBridge.Instance().SendEvent (e);

        // Broadcasts are received only from here on, after the first connection request has gone
        // out.
        mUDPServer.Start();
        StartCoroutine(CheckBroadcastMessageTimeout());
    }

    private void OnDestroy()
    {
        // Unsubscribing keeps the UDP server and network manager from calling into a destroyed
        // component.
        mUDPServer.Stop();
        mUDPServer.MessageHandler -= OnRobotBroadcastMessage;
        BRIRERELNetworkManager.DefaultManager().OnSSIDChanged -= OnWiFiSSIDChanged;
        
        BRIRERELCommandController.Instance().StopListening (this as System.Object);
    }
    
    #endregion

    #region UDP

    public string GetWiFiPassword (string ssid)
    {
        // Passwords are stored in PlayerPrefs under the SSID itself, so an empty SSID has no entry
        // and gets the sentinel.
        if (string.IsNullOrEmpty(ssid))
        {
            return InvalidPassword;
        }

        if (BRIRERELPlayerPrefs.HasKey (ssid))
        {
            return BRIRERELPlayerPrefs.GetString (ssid);
        }

        return InvalidPassword;
    }
    
    public void SetWiFiPassword (string password)
    {
        // Without a current SSID there is no key and the password is dropped; a null password is
        // stored as an empty string.
        if (mCurrentSSID != null)
        {
            password = password ?? "";
            BRIRERELPlayerPrefs.SetString (mCurrentSSID, password);
            BRIRERELPlayerPrefs.Save();
        }
    }
    
    // Convert & Crypt Data
    public byte[] GetBSSIDBytes()
    {
        // No BSSID gives an empty array, which GetQRMessage leaves out; a BSSID with fewer than
        // six ':' or '-' separated parts gives six zero bytes.
        if (string.IsNullOrEmpty(mCurrentBSSID))
        {
            return new byte[0];
        }
        
        byte[] bytes = new byte[6];
        string[] strs = mCurrentBSSID.Split(':', '-');

        if (strs.Length >= 6)
        {
            for(int i = 0; i < 6; ++i)
            {
                // Each part is read as hex, e.g. "a4-5e-60-01-02-03" gives 0xA4, 0x5E, 0x60, 1, 2,
                // 3; a non-hex part makes Convert.ToByte throw.
                bytes[i] = Convert.ToByte(strs[i], 16);
            }
        }

        return bytes;
    }
    
    public string GetQRMessage(string password, string SSIDInput = "")
    {
        // With no known SSID, SSIDInput is used and kept as mCurrentSSID; an empty input returns
        // "" instead of a payload.
        if (string.IsNullOrEmpty(mCurrentSSID))
        {
            if (SSIDInput == "")
            {
                return "";
            }
            else
            {
                mCurrentSSID = SSIDInput;
            }
        }

        password = password ?? "";

        byte[] BSSID        = GetBSSIDBytes();
        byte[] AppID        = BitConverter.GetBytes(this.AppID);
        byte[] SSID         = System.Text.Encoding.UTF8.GetBytes(mCurrentSSID);
        byte[] Password     = System.Text.Encoding.UTF8.GetBytes(password);
        byte[] CountryCode  = System.Text.Encoding.UTF8.GetBytes(BRIRERELCountryCodeManager.defaultManager().CountryCode);
        
        int hasBSSID = HasBSSID() ? 1 : 0;
        int SSIDLen = SSID.Length;
        int PassLen = Password.Length;
        // SSID length sits in bits 0-5, password length in bits 6-10 and the BSSID flag in bit 11;
        // e.g. 4-byte SSID, 8-byte password, BSSID present: 2048 + 512 + 4 = 2564. Lengths fit
        // only up to 63 and 31 bytes.
        ushort d = (ushort)( ((hasBSSID << 11)| (PassLen << 6) | SSIDLen) );
        byte[] head = BitConverter.GetBytes(d);

        // Layout: header, 8-byte AppID, country code, SSID, password, then 6 BSSID bytes when
        // present; lengths count UTF-8 bytes, and the country code length is not in the header.
        byte[] messageData = new byte[ head.Length
                                       + AppID.Length
                                       + SSID.Length
                                       + Password.Length
                                       + CountryCode.Length
                                       + BSSID.Length];
        int index = 0;
        Array.Copy(head, 0,    messageData, index, head.Length);
        index += head.Length;
        Array.Copy(AppID, 0,   messageData, index, AppID.Length);
        index += AppID.Length;
        Array.Copy(CountryCode, 0,   messageData, index, CountryCode.Length);
        index += CountryCode.Length;
        Array.Copy(SSID, 0,    messageData, index, SSID.Length);
        index += SSID.Length;
        Array.Copy(Password, 0,messageData, index, Password.Length);
        index += Password.Length;
        if (HasBSSID())
        {
            Array.Copy(BSSID, 0,   messageData, index, BSSID.Length);
            index += BSSID.Length;
        }        

        // Encrypted, then Base64-encoded so the bytes can travel as QR text.
        messageData = BRIRERELCommonAlgorithm.SimpleEncrypt(messageData);
        string base64 = BRIRERELCommonAlgorithm.Base64Encode(messageData);

        return base64;
    }
    
    #endregion
    
    #region Utils

    private bool HasBSSID()
    {
        return !string.IsNullOrEmpty(mCurrentBSSID);
    }
    
    /// <summary>
    /// Always closes the current link; only a non-empty host reopens it with the same IP, port and
    /// Open sequence as Start.
    /// </summary>
    private void RestartDeviceConnection(string host)
    {
        BRIRERELUnityEvent e = new BRIRERELUnityEvent();
        e.Reset(BRIRERELUnityEventType.Connection, (uint) BRIRERELConnectionKeys.Close);
        BRIRERELUnityBridge.Instance().SendEvent (e);
        
        if (!String.IsNullOrEmpty(host))
        {
            e.Reset (BRIRERELUnityEventType.Connection, (UInt32)BRIRERELConnectionKeys.SetWiFiIP);
            BRIRERELUnityBridge.Instance().SendEvent (e, host);

            e.Reset (BRIRERELUnityEventType.Connection, (UInt32)BRIRERELConnectionKeys.SetWiFiPort);
            BRIRERELUnityBridge.Instance().SendEvent (e, 10607ul);

            e.Reset (BRIRERELUnityEventType.Connection, (UInt32)BRIRERELConnectionKeys.Open);
            BRIRERELUnityBridge.Instance().SendEvent (e);
        }
        
        Debug.Log("[RDK] Conn: Send Restart Connection Event: " + host);
    }
    
    private bool IsMyAppID(ulong appid)
    {
        return AppID == appid;
    }

    private bool IsMyConnectedDevice(string mac)
    {
        // The ID includes the current SSID, so the same MAC seen on another network does not
        // match; a missing SSID or MAC never matches.
        string devid = MakeDeviceID(mCurrentSSID, mac);
        if (devid != mConnectedDeviceID || string.IsNullOrEmpty(devid))
        {
            return false;
        }
        
        return true;
    }

    private string MakeDeviceID(string ssid, string mac)
    {
        if (string.IsNullOrEmpty(mac))
        {
            return null;
        }

        if (string.IsNullOrEmpty(ssid))
        {
            return null;
        }

        // E.g. SSID "Lab" and MAC "A4:5E:60:1:2:3" give "LabA4:5E:60:1:2:3".
        return ssid + mac;
    }

    #endregion 
    // On Recv Broadcast Message
    // We got to know the message broadcasted from the Robot
    // and set it to be ConnectIP
    ////////////////////////////////////////
    // OnRecvBroadMessage
    // event = 2 => IspairingMode = true
    // if (SelfAppId == RobotAppId):
    //    if (IsConnected && _ConnectingIP == RobotIP):
    //        return SendAck
    //    ELSE
    //        ResetConnection(RobotIP)
    //        return
    // ELSE
    //    if (_ConnectingIP == RobotIP && _ConnectedDeviceId == RobotDevId)
    //        return ResetConntection(DefultIP, NULL, true)
    // #############
    // event = 1 => IsPairingMode = false
    // if (_IsConnected)
    //    if (_ConnectingIp == RobotIP && SelfAppId != RobotAppId)
    //        return ResetConnection(DefultIP, NULL, false)
    //    return
    // else (!_IsConnected):
    //    if (SelfAppId == RobotAppId && _ConnectedDeviceId == RobotDevId)
    //        return ResetConnection(RobotIP)
    #region Reset Connection & Robot Broad Cast Message
    
    public void OnRobotBroadcastMessage(int errorCode, byte[] data)
    {
        // A server error restarts the server after a one-second pause instead of parsing data.
        if (errorCode == DJIUDPServer.Error)
        {
            RestartUDPServer();
            return;
        }
        else
        {
            var message = new BroadcastMessage(data);
            if (!message.IsValid)
            {
                Debug.LogFormat("[RDK] Conn: Broadcast Message Invalid Length = {0} !!! ", data.Length);
                return;
            }
            
            OnRecvNewBroadcastMessage(message);
            // A pairing broadcast with our AppID either confirms an existing link to that IP with
            // an ACK or switches to it, clearing the saved device so the new MAC is saved once
            // connected.
            if(message.IsPairing)
            {
                if(IsMyAppID (message.AppID))
                {
                    if(IsDeviceConnected && mConnectingIP == message.IP)
                    {
                        SendACKForConnectSucceeded();
                        if(OnPairCompleted != null)
                        {
                            OnPairCompleted.Invoke(message.IP);
                        }
                    }
                    else
                    {
                        ResetConnection(message.IP, message.MAC, true);
                    }
                }
                else
                {
                    // Another app paired our remembered robot at the IP we target: fall back to
                    // the access-point address and forget the device.
                    if(mConnectingIP == message.IP && IsMyConnectedDevice(message.MAC))
                    {
                        ResetConnection(RM_SW_DEFAULT_SERVER_IP, null, true);
                        return;
                    }
                }
            }
            else if(IsDeviceConnected)
            {
                // If the robot at our IP now reports another AppID, fall back to the access-point
                // address but keep the saved device ID.
                if(mConnectingIP == message.IP && !IsMyAppID(message.AppID))
                {
                    ResetConnection(RM_SW_DEFAULT_SERVER_IP, null);
                }
            }
            else if(IsMyAppID (message.AppID) && IsMyConnectedDevice(message.MAC))
            {
                // Not connected: reconnect only to a robot with our AppID that matches the saved
                // SSID and MAC.
                ResetConnection(message.IP, message.MAC);
            }
        }
    }
    
    private void RestartUDPServer()
    {
        StartCoroutine(RestartUDPServerWithDelay());
    }

    /// <summary>
    /// Stops the server, waits one second and tries one start; a failed start is only logged.
    /// </summary>
    IEnumerator RestartUDPServerWithDelay()
    {
        mUDPServer.Stop();
        yield return new WaitForSeconds(1);
        
        Debug.Log("[RDK] Conn: UDP Server Restart...");
        if (!mUDPServer.Start())
        {
            Debug.Log("[RDK] Conn: UDP Server Restart Failed...");
        }
    }

    //It should be on Robot's IP
    private void ResetConnection(string ip, string mac, bool clearCache = false)
    {
        // An unchanged IP makes the call a no-op, so repeated broadcasts do not restart the link,
        // and mac is then not stored.
        if(mConnectingIP != ip)
        {
            Debug.Log("[RDK] Conn: Reset Connection: " + ip + "\tMacAddr: " + mac + "\tClearCache: " + clearCache);

            // Clearing first means the MAC kept in mConnectingMac becomes the saved device ID when
            // OnDeviceConnectionChanged sees the link come up.
            if(clearCache)
            {
                Debug.Log("[RDK] Conn: Clear DeviceId");
                ResetConnectedDeviceID(null);
            }
            
            mConnectingIP = ip;
            mConnectingMac = mac;
            
            RestartDeviceConnection(ip);
            NotifyTargetIPChanged(ip);
        }
    }

    // It should be on AP's IP
    public string GetAPDefaultRobotIp()
    {
        return RM_SW_DEFAULT_SERVER_IP;
    }
    
    #endregion
#region WiFi SSID & Device Connection Changed
    // On WiFi-SSID Change
    // IF SSID Changed
    // IF SSID != null && ConnectIP != DefaultIP
    // ConnectIP = DefaultIP, restart the connection
    public void OnWiFiSSIDChanged(string newSSID)
    {
        // Empty becomes null so an empty and a missing SSID compare equal and do not count as a
        // change.
        if(string.IsNullOrEmpty(newSSID))
        {
            newSSID = null;
        }

        Debug.Log("[RDK] Conn: On WiFi SSID Changed: " + newSSID);
        if(mCurrentSSID != newSSID)
        {
            mCurrentSSID  = newSSID;
            mCurrentBSSID = BRIRERELNetworkManager.DefaultManager().BSSID;
            
            // Broadcasts seen on the previous network no longer apply.
            mBroadcastMessages.Clear();
            NotifyBroadcastMessageChanged();
            
            // Losing Wi-Fi (null SSID) keeps the current target; joining a network moves back to
            // the access-point address. This path sets mConnectingIP directly, skipping
            // ResetConnection's device-ID clearing and OnTargetIPChanged.
            if(mCurrentSSID != null && mConnectingIP != RM_SW_DEFAULT_SERVER_IP)
            {
                Debug.Log("[RDK] Conn: Reset Connection To: " + RM_SW_DEFAULT_SERVER_IP);
                mConnectingIP = RM_SW_DEFAULT_SERVER_IP;
                RestartDeviceConnection(RM_SW_DEFAULT_SERVER_IP);
            }
        }
    }

    private void OnDeviceConnectionChanged(bool isConnected)
    {
        Debug.Log("[RDK] Conn: Connection Changed " + isConnected);
        // Only a link started by ResetConnection has a pending MAC; clearing it keeps later
        // reconnects from saving it again.
        if(isConnected && mConnectingMac != null)
        {
            Debug.Log("[RDK] Conn: Device Connected, Try Save DeviceId: " + mConnectingMac);
            ResetConnectedDeviceID(mConnectingMac);
            mConnectingMac = null;
        }
        IsDeviceConnected = isConnected;
    }
    
    private void ResetConnectedDeviceID(string mac)
    {
        string devid = MakeDeviceID(mCurrentSSID, mac);
        // Writes only on change; a null mac or missing SSID gives a null ID, which deletes the
        // stored key.
        if (mConnectedDeviceID != devid)
        {
            Debug.Log("[RDK] Conn: BRIRERELPlayerPrefs DeviceId Save Succeeded: " + devid);
            mConnectedDeviceID = devid;
            if(devid != null)
            {
                BRIRERELPlayerPrefs.SetString(RM_CONNECTED_DEVICE_ID_KEY, devid);
            }
            else
            {
                BRIRERELPlayerPrefs.DeleteKey(RM_CONNECTED_DEVICE_ID_KEY);
            }
            
            BRIRERELPlayerPrefs.Save();
        }
    }
#endregion
#region SendAC & Notification
    // send Ack when recv ConnectSucceeded Message from Device
    private void SendACKForConnectSucceeded()
    {
        Debug.Log("[RDK] Conn: Send ACK To IP: " + mConnectingIP + "\tWith Data: " + AppID);
        // Sends the 8-byte AppID, in machine byte order, to the robot at mConnectingIP on the
        // client port.
        var succeeded = mUDPServer.SendDataTo(mConnectingIP, RM_UDP_CLIENT_PORT, 
                                              BitConverter.GetBytes(AppID));

        Debug.Log("[RDK] Conn: Send ACK: " + (succeeded ?"Succeeded" : "Failed"));
    }

    private void NotifyBroadcastMessageChanged()
    {
        if(OnBroadcastMessageChanged != null)
        {
            // Passes the controller's own dictionary, not a copy.
            OnBroadcastMessageChanged.Invoke(mBroadcastMessages);
        }
    }

    private void NotifyTargetIPChanged(string ip)
    {
        if(OnTargetIPChanged != null)
        {
            OnTargetIPChanged.Invoke(ip);
        }
    }
    #endregion

    private void OnRecvNewBroadcastMessage(BroadcastMessage message)
    {
    }

    IEnumerator CheckBroadcastMessageTimeout()
    {
        yield return true;
    }
}


}
