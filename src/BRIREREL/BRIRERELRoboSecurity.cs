/*
 * Fetches a key-chain string from the native bridge by sending a Security event whose subtype is
 * the key-chain index.
 */
using UnityEngine;

namespace BRIREREL
{
    public class BRIRERELRoboSecurity
    {
        //keychain
        public static string GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex index)
        {
            BRIRERELUnityEvent evt = new BRIRERELUnityEvent(BRIRERELUnityEventType.Security, (uint)index);
            return BRIRERELUnityBridge.Instance().GetStringValueWithEvent(evt);

        }
    }
}
