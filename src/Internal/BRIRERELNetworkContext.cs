/*
 * Reads the Wi-Fi SSID and BSSID from the native bridge and derives a reachability flag from the
 * local interfaces. The constructor takes all three once, then starts a coroutine that polls every
 * second. BSSID is re-read only when the SSID changes, so it can lag a BSSID-only change. GetIPv4
 * is separate and reads the interfaces on each call.
 */
namespace Internal
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using Base.TOOL;
    using BRIREREL;
    using UnityEngine;

    /// <summary>
    /// This machine's network state: the Wi-Fi network it is on (SSID, BSSID, asked of the native
    /// side), whether it is reachable and its IPv4 addresses. Checked once a second; a change of
    /// SSID or reachability is raised.
    /// </summary>
    public class BRIRERELNetworkContext
    {
        private const float kCheckInterval = 1f;

        /// <summary>
        /// Host object that the endless polling coroutine runs on for as long as that object lives.
        /// </summary>
        private CoroutineTool mCoroutineTool;

        public event Action<string> SSIDChanged;
        public event Action<bool> ReachabilityChanged;

        public string SSID { get; private set; }
        public string BSSID { get; private set; }
        public bool InternetReachable { get; private set; }
        public bool NetworkTesting { get; private set; }

        public BRIRERELNetworkContext()
        {
            SSID = ReadNative(BRIRERELNativeFunctionKeys.WiFiSSID);
            BSSID = ReadNative(BRIRERELNativeFunctionKeys.WiFiBSSID);
            // The startup values are set before polling begins, so events report only changes
            // after construction.
            InternetReachable = TestReachability();

            mCoroutineTool = CoroutineTool.CreateCoroutineTool("BRIRERELNetworkContext");
            mCoroutineTool.StartCoroutine(CheckNetwork());
        }

        public List<string> GetIPv4()
        {
            List<string> result = new List<string>();
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Only Down is skipped; interfaces reported Unknown, Testing or Dormant still
                // contribute addresses.
                if (nic.OperationalStatus == OperationalStatus.Down)
                {
                    continue;
                }
                foreach (UnicastIPAddressInformation address in nic.GetIPProperties().UnicastAddresses)
                {
                    if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        result.Add(address.Address.ToString());
                    }
                }
            }
            return result;
        }

        private IEnumerator CheckNetwork()
        {
            while (true)
            {
                yield return new WaitForSeconds(kCheckInterval);

                string ssid = ReadNative(BRIRERELNativeFunctionKeys.WiFiSSID);
                // ReadNative returns null for no bridge or an empty answer, so leaving a network
                // gives a change from "Home" to null and SSIDChanged fires with null.
                if (ssid != SSID)
                {
                    SSID = ssid;
                    BSSID = ReadNative(BRIRERELNativeFunctionKeys.WiFiBSSID);
                    // Handlers run inside the coroutine step, so one that throws ends the polling
                    // loop.
                    if (SSIDChanged != null)
                    {
                        SSIDChanged(SSID);
                    }
                }

                bool reachable = TestReachability();
                if (reachable != InternetReachable)
                {
                    InternetReachable = reachable;
                    if (ReachabilityChanged != null)
                    {
                        ReachabilityChanged(InternetReachable);
                    }
                }
            }
        }

        /// <summary>The native side's answer (null when it has none or the bridge is not up yet).</summary>
        private static string ReadNative(BRIRERELNativeFunctionKeys key)
        {
            BRIRERELUnityBridge bridge = BRIRERELUnityBridge.Instance();
            if (bridge == null)
            {
                return null;
            }
            // The key's enum value, cast to uint, selects which native function answers.
            string value = bridge.GetStringValueWithEvent(new BRIRERELUnityEvent(BRIRERELUnityEventType.NativeFunctions, (uint)key));
            return string.IsNullOrEmpty(value) ? null : value;
        }

        /// <summary>
        /// Reachable while an interface of this machine is up; the loopback one counts, as the
        /// servers this machine reaches are on it.
        /// </summary>
        private bool TestReachability()
        {
            // The flag is true only during this synchronous scan, so callers on the same thread
            // always see it false.
            NetworkTesting = true;
            bool reachable = false;
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Up alone passes; the second clause also admits a loopback interface in any state
                // but Down, e.g. Unknown.
                if (nic.OperationalStatus == OperationalStatus.Up
                    || (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback && nic.OperationalStatus != OperationalStatus.Down))
                {
                    reachable = true;
                    break;
                }
            }
            NetworkTesting = false;
            return reachable;
        }
    }
}
