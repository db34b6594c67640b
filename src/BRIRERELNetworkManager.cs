/*
 * Exposes one shared instance over a network context. Its SSID, reachability and address
 * properties pass straight through to the context, and the context's change events are re-raised
 * as this class's own events.
 */
using System.Collections.Generic;
using Internal;

public class BRIRERELNetworkManager
{
    private static BRIRERELNetworkManager s_NetworkManager = new BRIRERELNetworkManager();

    private  BRIRERELNetworkContext mContext = new BRIRERELNetworkContext();

    public event System.Action<string> OnSSIDChanged;

    public event System.Action<bool> OnReachabilityChanged;

    public bool InternetReachable { get { return mContext.InternetReachable; } }

    public bool NetworkTesting { get { return mContext.NetworkTesting; } }

    public string SSID { get { return mContext.SSID; } }

    public string BSSID { get { return mContext.BSSID; } }

    /// <summary>
    /// Calls GetIPv4 on every read, so each access can return a new list.
    /// </summary>
    public List<string> IPv4 { get { return mContext.GetIPv4(); } }

    public static BRIRERELNetworkManager DefaultManager()
    {
        return s_NetworkManager;
    }

    private BRIRERELNetworkManager()
    {
        // The wrappers look up subscribers at each raise, so handlers added after construction
        // still receive events.
        mContext.SSIDChanged += (obj) => { if (OnSSIDChanged != null) OnSSIDChanged(obj); };
        mContext.ReachabilityChanged += (obj) => { if (OnReachabilityChanged != null) OnReachabilityChanged(obj); };
    }

}
