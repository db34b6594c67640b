/*
 * Connects Unity code to the native unitybridge library. Awake creates and initializes the native
 * side, registers one static callback for every event type, and allocates a buffer for synchronous
 * reads; OnDestroy unregisters the callbacks and shuts the native side down. Native callbacks
 * enter through the static UnityEventCallback, pass to the single instance, and go under a lock to
 * each handler registered for that event type. Sends carry a pointer, number or string payload.
 * The GetValue methods send an event with the shared buffer and read the answer back from it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace BRIREREL
{
    public class BRIRERELUnityBridge : MonoBehaviour
    {
        const string UnityBridgeLibName = "unitybridge";

        /// <summary>
        /// Shared by every GetValue call. The native side must write at most
        /// MAX_AVAILABLE_VALUE_LENGTH bytes into it.
        /// </summary>
        private IntPtr mGetAvailableValuePtr = IntPtr.Zero;
        private const int MAX_AVAILABLE_VALUE_LENGTH = 2048;
        
        /// <summary>
        /// Handlers grouped by event type. Every access in this class takes a lock on this
        /// dictionary.
        /// </summary>
        private Dictionary<BRIRERELUnityEventType, List<BRIRERELEventHandler>> m_EventHandlers = null;
        
        #region C Function
        [DllImport(UnityBridgeLibName)]
        private static extern void CreateUnityBridge(string name, bool debugable);
        [DllImport(UnityBridgeLibName)]
        private static extern void DestroyUnityBridge();
        [DllImport(UnityBridgeLibName)]
        private static extern bool UnityBridgeInitialize();
        [DllImport(UnityBridgeLibName)]
        private static extern void UnityBridgeUninitialze();
        
        [DllImport(UnityBridgeLibName)]
        private static extern void UnitySetEventCallback(ulong e, UnityEventCallbackFunc callback);
        
        [DllImport(UnityBridgeLibName)]
        private static extern void UnitySendEvent(ulong e, IntPtr info, ulong tag);
        [DllImport(UnityBridgeLibName)]
        private static extern void UnitySendEventWithString(ulong e, string info, ulong tag);
        [DllImport(UnityBridgeLibName)]
        private static extern void UnitySendEventWithNumber(ulong e, ulong info, ulong tag);
        #endregion
        
        private delegate void UnityEventCallbackFunc(ulong e, IntPtr data, int length, ulong tag);
        /// <summary>
        /// Static and marked MonoPInvokeCallback so it can be passed to native code under AOT. It
        /// forwards to the current instance, so callbacks depend on Awake having run.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(UnityEventCallbackFunc))]
        private static void UnityEventCallback(ulong e, IntPtr ptr, int length, ulong tag)
        {
            Instance().OnRecvEventCallback(e, ptr, length, tag);
        }
        private static BRIRERELUnityBridge mInstance = null;
        /// <summary>
        /// Held in a static readonly field so the delegate given to native code stays referenced
        /// and is not garbage collected.
        /// </summary>
        private static readonly UnityEventCallbackFunc mEventCallback = UnityEventCallback;
        /// <summary>
        /// Returns null until an instance's Awake has run; a later Awake replaces the stored
        /// instance.
        /// </summary>
        public static BRIRERELUnityBridge Instance()
        {
            return mInstance;
        }
        private void Awake()
        {
            mInstance = this;
            mGetAvailableValuePtr = Marshal.AllocHGlobal(MAX_AVAILABLE_VALUE_LENGTH);
            m_EventHandlers = new Dictionary<BRIRERELUnityEventType, List<BRIRERELEventHandler>>();

            CreateUnityBridge("Robomaster", false);
            RegisterCallbacks();
            UnityBridgeInitialize();
            
            Debug.Log("Unity Bridge Initialized...");
        }
        void OnDestroy()
        {
            UnregisterCallback();
            UnityBridgeUninitialze();
            DestroyUnityBridge();
            
            Debug.Log("Unity Bridge Uninitialized ...");
        }
        #region EventHandler
        public void RegisterEventHandler(BRIRERELEventHandler handler, BRIRERELUnityEventType type)
        {
            lock(m_EventHandlers)
            {
                List<BRIRERELEventHandler> list = null;
                // A list is created only for a type not seen before, and a handler already in the
                // list is not added again. Registering twice still gives one call per event.
                if (m_EventHandlers.ContainsKey(type))
                {
                    list = m_EventHandlers[type];
                }
                else
                {
                    list = new List<BRIRERELEventHandler>();
                }
                if (list.Contains(handler) == false)
                {
                    list.Add(handler);
                }
                m_EventHandlers[type] = list;
            }
        }
        
        /// <summary>
        /// Removes the handler from every type's list. Empty lists stay in the dictionary, so the
        /// missing-callback error below no longer fires for those types.
        /// </summary>
        public void UnregisterEventHandler(BRIRERELEventHandler handler)
        {
            lock (m_EventHandlers)
            {
                foreach (KeyValuePair<BRIRERELUnityEventType, List<BRIRERELEventHandler>> kv in m_EventHandlers)
                {
                    List<BRIRERELEventHandler> list = kv.Value;
                    if (list.Contains(handler))
                    {
                        list.Remove(handler);
                    }
                }
            }
        }

        private void OnRecvEventCallback(ulong e, IntPtr ptr, int length, ulong tag)
        {
            lock (m_EventHandlers)
            {
                BRIRERELUnityEvent evt = new BRIRERELUnityEvent(e);
                // PrintLog events return here and never reach a handler.
                if (evt.Type == BRIRERELUnityEventType.PrintLog)
                {
                    BRIRERELTextCoding.StringFromPtr(ptr);
                    return;
                }

                if (m_EventHandlers.ContainsKey(evt.Type))
                {
                    List<BRIRERELEventHandler> list = m_EventHandlers[evt.Type];
                    // Handlers are called in registration order, and each gets the same raw
                    // pointer, length and tag.
                    foreach (BRIRERELEventHandler it in list)
                    {
                        it.OnEventCallback(evt, ptr, length, tag);
                    }
                }
                else if(evt.Type == BRIRERELUnityEventType.StartListening || evt.Type == BRIRERELUnityEventType.GetValue || evt.Type == BRIRERELUnityEventType.Security || evt.Type == BRIRERELUnityEventType.PerformAction)
                    Debug.LogError("UnityBridge Error: Can't find event callback: Type: " + evt.Type + "   SubType: " + evt.SubType);
            }
        }
        #endregion
        #region Send and Receive Event
        private void RegisterCallbacks()
        {
            BRIRERELUnityEvent evt = new BRIRERELUnityEvent();
            // Registers the same static callback for every enum member with subtype 0, so the
            // native side has a callback for each event type.
            string[] names = Enum.GetNames(typeof(BRIRERELUnityEventType));
            foreach (string name in names)
            {
                BRIRERELUnityEventType type = (BRIRERELUnityEventType)Enum.Parse(typeof(BRIRERELUnityEventType), name);
                evt.Reset(type, 0);
                UnitySetEventCallback(evt.GetCode(), mEventCallback);
            }
        }
        private void UnregisterCallback()
        {
            BRIRERELUnityEvent evt = new BRIRERELUnityEvent();
            string[] names = Enum.GetNames(typeof(BRIRERELUnityEventType));
            foreach (string name in names)
            {
                BRIRERELUnityEventType type = (BRIRERELUnityEventType)Enum.Parse(typeof(BRIRERELUnityEventType), name);
                evt.Reset(type, 0);
                // Passing null clears each native callback.
                UnitySetEventCallback(evt.GetCode(), null);
            }
        }

        /// <summary>
        /// The overloads differ only in payload. Pointer payloads use UnitySendEvent, numbers and
        /// strings use their own entry points, and an omitted tag is sent as 0.
        /// </summary>
        public void SendEvent(BRIRERELUnityEvent e, IntPtr data, ulong tag)
        {
            UnitySendEvent(e.GetCode(), data, tag);
        }
        public void SendEvent(BRIRERELUnityEvent e, IntPtr data)
        {
            UnitySendEvent(e.GetCode(), data, 0);
        }
        public void SendEvent(BRIRERELUnityEvent e)
        {
            UnitySendEvent(e.GetCode(), IntPtr.Zero, 0);
        }

        public void SendEvent(BRIRERELUnityEvent e, ulong data, ulong tag)
        {
            UnitySendEventWithNumber(e.GetCode(), data, tag);
        }
        public void SendEvent(BRIRERELUnityEvent e, string data, ulong tag)
        {
            UnitySendEventWithString(e.GetCode(), data, tag);
        }
        public void SendEvent(BRIRERELUnityEvent e, ulong data)
        {
            UnitySendEventWithNumber(e.GetCode(), data, 0);
        }
        public void SendEvent(BRIRERELUnityEvent e, string data)
        {
            UnitySendEventWithString(e.GetCode(), data, 0);
        }
        #endregion
        #region GetValue
        /// <summary>
        /// A synchronous read: the text is decoded from the shared buffer right after
        /// UnitySendEvent returns, so the native side must fill the buffer during that call. All
        /// calls share one buffer.
        /// </summary>
        public string GetStringValueWithEvent(BRIRERELUnityEvent e)
        {
            UnitySendEvent(e.GetCode(), mGetAvailableValuePtr, 0);
            return BRIRERELTextCoding.StringFromPtr(mGetAvailableValuePtr);
        }
        public int GetIntValueWithEvent(BRIRERELUnityEvent e)
        {
            UnitySendEvent(e.GetCode(), mGetAvailableValuePtr, 0);
            // Reads the first four bytes of the buffer as a 32-bit integer.
            return Marshal.ReadInt32(mGetAvailableValuePtr);
        }
        #endregion
    }

}
