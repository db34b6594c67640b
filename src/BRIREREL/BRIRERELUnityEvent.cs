using System;
using UnityEngine;

namespace BRIREREL
{
    public class BRIRERELUnityEvent
    {
        public BRIRERELUnityEventType Type { get; private set; }
        /// <summary>
        /// Its meaning depends on Type.
        /// </summary>
        public uint SubType { get; private set; }                   //for PerformAction: ActionType
                                                                    //for StartListening: ATTITUDE/ESC/IMU/ULTRASONIC/...
                                                                    //for security: key chain index
                                                                    //for Errors: GENERAL/NET/OTA/SYSTEM/...
        public ulong GetCode()
        {
            // ret = Type << 32 + SubType
            return ((ulong)Type << 32) | SubType;
        }
        public BRIRERELUnityEvent()
        {
            Type = BRIRERELUnityEventType.SetValue;
            SubType = 0;
        }
        public BRIRERELUnityEvent(ulong code)
        {
            Type = (BRIRERELUnityEventType)(code >> 32);
            // Keeps the low 32 bits; the high 32 bits hold Type, so new
            // BRIRERELUnityEvent(e.GetCode()) gives back the same Type and SubType.
            SubType = (uint)(code & 0x0FFFFFFFF);
        }
        public BRIRERELUnityEvent(BRIRERELUnityEventType type, uint subType)
        {
            Type = type;
            SubType = subType;
        }
        public BRIRERELUnityEvent(BRIRERELUnityEventType type)
        {
            Type = type;
            SubType = 0;
        }
        public void Reset(BRIRERELUnityEventType type, uint subType)
        {
            Type = type;
            SubType = subType;
        }
        public void ResetSubType(uint subType)
        {
            SubType = subType;
        }
    }
}
