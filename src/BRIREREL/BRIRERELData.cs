/*
 * Defines the small data types used with the SDK: serializable records whose public fields
 * JsonUtility can fill by name, a decoder that splits a packed device exception code into three
 * fields, a holder for remote-control and aircraft add/remove events, and a result wrapper whose
 * Success check reads the error code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BRIREREL
{
    /// <summary>
    /// Serializable so that JsonUtility can read and write its public fields.
    /// </summary>
    [Serializable]
    internal class BRIRERELConnectionData
    {
        public uint Key;
        public int Value;
        public int ErrorCode;
        public string ErrorDesc;
    }

    [Serializable]
    public class BRIRERELCallBackData
    {
        public uint Code;
        public string Result;
    }

    public class BRIRERELDeviceException
    {
        public BRIRERELDeviceExceptionType Type { get; set; }
        public int DeviceID { get; set; }
        public int MessageID { get; set; }

        public BRIRERELDeviceException(int code)
        {
            // Bits 14-15 give the type, bits 8-13 the device and bits 0-7 the message; higher bits
            // are ignored. For example, 0xC305 decodes to type 3, device 3 and message 5.
            Type = (BRIRERELDeviceExceptionType)((code >> 14) & 0b11);
            DeviceID = ((code >> 8) & 0b111111);
            MessageID = (code & 0b11111111);
        }
    }

    public class BRIRERELConnectEvent
    {
        public delegate void OnDeviceAdded();

        public delegate void OnDeviceRemoved();

        public event OnDeviceAdded mRemoteControlAddEvent;
        public event OnDeviceRemoved mRemoteControlRemovedEvent;

        public event OnDeviceAdded mAircraftAddEvent;
        public event OnDeviceRemoved mAircraftRemovedEvent;

        /// <summary>
        /// Each raiser checks for null first because invoking an event that has no subscribers
        /// throws a NullReferenceException.
        /// </summary>
        internal void callRemoteControlAdd()
        {
            if (mRemoteControlAddEvent != null)
            {
                mRemoteControlAddEvent();
            }
        }

        internal void callRemoteControlRemoved()
        {
            if (mRemoteControlRemovedEvent != null)
            {
                mRemoteControlRemovedEvent();
            }
        }

        internal void callAircraftAdd()
        {
            if (mAircraftAddEvent != null)
            {
                mAircraftAddEvent();
            }
        }

        internal void callAircraftRemoved()
        {
            if (mAircraftRemovedEvent != null)
            {
                mAircraftRemovedEvent();
            }
        }
    }

    public class BRIRERELResultData
    {
        public uint Key;
        public int ErrorCode;
        public string ErrorDesc;
        public string Value;
    }

    public class BRIRERELData
    {
        public uint Code;
        public BRIRERELResultData Result;

        /// <summary>
        /// Zero ErrorCode means success; any other value logs ErrorDesc and returns false. Result
        /// must be set before the call, since it is read without a check.
        /// </summary>
        public bool Success()
        {
            if (Result.ErrorCode != 0)
            {
                Debug.Log("brirerel data error : " + Result.ErrorDesc);
                return false;
            }
            return true;
        }
    }

    [Serializable]
    internal class DJIGLTextureData
    {
        public long Texture;
        public int FrameWidth;
        public int FrameHeight;
    }

    [Serializable]
    public class BRIRERELWiFiSSIDInfo
    {
        public bool HasPassword;
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public string Name = string.Empty;
        public bool Connected;
    }

    [Serializable]
    public class BRIRERELWifiSSIDListData
    {
        public List<BRIRERELWiFiSSIDInfo> list;
    }
}
