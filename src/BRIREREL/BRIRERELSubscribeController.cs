/*
 * Connects device motion sensors to the control layer. Awake picks an IControl for simulator or
 * real mode, listens for three enable keys and registers for NativeFunctions events. When a key
 * turns a gyro stream on, its handler enables Unity's gyroscope after recording the earlier state.
 * Update then sends attitude angles and rotation rates to the control each frame while that stream
 * is on. mGyroReferenceMap records which gyro streams are on, and the recorded state is restored
 * only when none remain. Accelerometer values arrive as comma-separated text in OnEventCallback
 * and are stored in mCurrentAccelerometerInfo.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using Base.CONTROL;
using COMMON;

namespace BRIREREL
{
    public class BRIRERELSubscribeController : MonoBehaviour, BRIRERELEventHandler
    {
        /// <summary>
        /// These flags are set by the key listeners and decide what Update sends.
        /// </summary>
        private bool mSubscribeAcceleratorInfo;
        private bool mSubscribeGyroAttitudeAngle;
        private bool mSubscribeGyroRotationRate;
        private bool mSubscribeGPSInfo;

        private IControl mControl;

        private Vector3 mCurrentAccelerometerInfo;
        private Vector3 mCurrentGyroAttitudeAngle;
        private Vector3 mCurrentGyroRotationRate;

        /// <summary>
        /// Records, per gyro stream, whether that stream is subscribed. The gyroscope stays enabled
        /// while any entry is true.
        /// </summary>
        private Dictionary<BRIRERELRemoteSubscribeGyroInfoType, bool> mGyroReferenceMap;
        /// <summary>
        /// The gyroscope's enabled state captured just before the first gyro stream was turned on,
        /// and put back when the last one is turned off.
        /// </summary>
        private bool mPreActionGyroState;

        private void Awake()
        {
            mSubscribeAcceleratorInfo = false;
            mSubscribeGyroAttitudeAngle = false;
            mSubscribeGyroRotationRate = false;
            mGyroReferenceMap = new Dictionary<BRIRERELRemoteSubscribeGyroInfoType, bool>();

            // The control must exist before StartListen, which registers the listeners on it.
            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);

            StartListen();
           

			BRIRERELUnityBridge.Instance().RegisterEventHandler(this, BRIRERELUnityEventType.NativeFunctions);
        }

        private void OnDestroy()
        {

        }

        private void Update()
        {
            UpdateAcceleratorInfo();
            UpdateGyroAttitudeAngle();
            UpdateGyroRotationRate();
        }

        private void StartListen()
        {
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemEnableAcceleratorSubscribe, OnUpdateSubscribeAcceleratorInfoStatus, this);
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemEnableGyroAttitudeAngleSubscribe, OnUpdateEnableGyroAttitudeAnglePush, this);
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemEnableGyroRotationRateSubscribe, OnUpdateEnableGyroRotationRatePush, this);
        }

		private void OnUpdateSubscribeAcceleratorInfoStatus(params object [] args)
		{
			// With no arguments the flag keeps its previous value. A non-bool first argument makes
			// the cast throw InvalidCastException.
			if(args.Length > 0)
			{
                mSubscribeAcceleratorInfo = (bool)(args[0]);
                mControl.EnableAccelerometerInfoPush(mSubscribeAcceleratorInfo);
			}
            Debug.Log("subscribe controller : update subscribe accelerometer enable to " + mSubscribeAcceleratorInfo.ToString());
		}

		private void OnUpdateEnableGyroAttitudeAnglePush(params object [] args)
        {
			if(args.Length > 0)
			{
                mSubscribeGyroAttitudeAngle = (bool)(args[0]);
                mControl.EnableGyroAttitudeAnglePush(mSubscribeGyroAttitudeAngle);
			}

            if(mSubscribeGyroAttitudeAngle)
            {
                Debug.Log("subscribe controller : subscribe attitude info");
                // This check runs before the map entry is written, so it is false only when no
                // stream is on yet. Trace: attitude on records the earlier state, rotation on
                // skips recording, attitude off keeps the gyro enabled, and rotation off restores
                // the recorded state.
                if(!NeedEnableGyro())
                {
                    Debug.Log("subscribe controller : frist subscribe. need enable gyro,preaction gyro status:" + Input.gyro.enabled.ToString());
                    mPreActionGyroState = Input.gyro.enabled;
                }

                mGyroReferenceMap[BRIRERELRemoteSubscribeGyroInfoType.Attidude] = true;
                Input.gyro.enabled = true;
                // Asks Unity for gyroscope readings every 0.1 seconds.
                Input.gyro.updateInterval = 0.1f;
            }
            else
            {
                Debug.Log("subscribe controller : unsubscribe attitude info");
                mGyroReferenceMap[BRIRERELRemoteSubscribeGyroInfoType.Attidude] = false;
                // Restores the recorded gyro state only if the rotation stream is also off.
                RefreshGyroState();
            }
        }

        private void OnUpdateEnableGyroRotationRatePush(params object [] args)
        {
			if(args.Length > 0)
			{
                mSubscribeGyroRotationRate = (bool)(args[0]);
                mControl.EnableGyroRotationRatePush(mSubscribeGyroRotationRate);
			}


            if(mSubscribeGyroRotationRate)
            {
                Debug.Log("subscribe controller : subscribe rotation info");
                // Same first-subscriber capture as for attitude, shared through
                // mPreActionGyroState.
                if(!NeedEnableGyro())
                {
                    Debug.Log("subscribe controller : frist subscribe. need enable gyro,preaction gyro status:" + Input.gyro.enabled.ToString());
                    mPreActionGyroState = Input.gyro.enabled;
                }

                mGyroReferenceMap[BRIRERELRemoteSubscribeGyroInfoType.Rotation] = true;
                Input.gyro.enabled = true;
                Input.gyro.updateInterval = 0.1f;
            }
            else
            {
                Debug.Log("subscribe controller : unsubscribe rotation info");
                mGyroReferenceMap[BRIRERELRemoteSubscribeGyroInfoType.Rotation] = false;
                RefreshGyroState();
            }
        }

        private void UpdateAcceleratorInfo()
        {
        }

        private void UpdateGyroAttitudeAngle()
        {
            if(mSubscribeGyroAttitudeAngle)
            {
                // Vector3 inequality in Unity uses a small tolerance, so a change below it is not
                // copied.
                if(mCurrentGyroAttitudeAngle != Input.gyro.attitude.eulerAngles)
                {
                    mCurrentGyroAttitudeAngle = Input.gyro.attitude.eulerAngles;
                }

                // Sent every frame while subscribed, whether or not the angle changed. The values
                // are Euler angles in degrees from 0 to 360.
                mControl.SendGyroAttitudeAngle(mCurrentGyroAttitudeAngle.x, mCurrentGyroAttitudeAngle.y, mCurrentGyroAttitudeAngle.z);
            }
        }

        private void UpdateGyroRotationRate()
        {
            if(mSubscribeGyroRotationRate)
            {
                if(mCurrentGyroRotationRate != Input.gyro.rotationRate)
                {
                    mCurrentGyroRotationRate = Input.gyro.rotationRate;
                }
                // Sent every frame while subscribed, using the last copied rate.
                mControl.SendGyroRotationRate(mCurrentGyroRotationRate.x, mCurrentGyroRotationRate.y, mCurrentGyroRotationRate.z);
            }
        }
        public void OnEventCallback(BRIRERELUnityEvent e, IntPtr ptr, int length, ulong tag)
        {
            // Only the subtype is checked, since this handler is registered for NativeFunctions
            // events only.
            if(e.SubType == (uint)BRIRERELNativeFunctionKeys.AcceleromaterInfoPush)
            {
                string rlt = "";
                if(ptr != IntPtr.Zero)
                {
                    rlt = BRIRERELTextCoding.StringFromPtr(ptr);
                }

                // Expects "x,y,z", e.g. "0.5,1.2,9.8". Fewer than three parts are ignored and
                // extra parts are skipped. float.Parse uses the invariant culture's decimal
                // separator.
                string[] out_rlt = rlt.Split(',');
                if(out_rlt.Length > 2)
                {
                    // A part that is not a number makes float.Parse throw, and any components
                    // already written keep their new values.
                    mCurrentAccelerometerInfo.x = float.Parse(out_rlt[0], CultureInfo.InvariantCulture);
                    mCurrentAccelerometerInfo.y = float.Parse(out_rlt[1], CultureInfo.InvariantCulture);
                    mCurrentAccelerometerInfo.z = float.Parse(out_rlt[2], CultureInfo.InvariantCulture);
                }
            }
        }
        private void RefreshGyroState()
        {
            if(!NeedEnableGyro())
            {
                Debug.Log("subscribe controller : all gyro function unsubscribed.recover gyro state : " + mPreActionGyroState.ToString());
                Input.gyro.enabled = mPreActionGyroState;
            }
        }

        /// <summary>
        /// True if any gyro stream is subscribed; an empty map gives false.
        /// </summary>
        private bool NeedEnableGyro()
        {
            foreach(bool state in mGyroReferenceMap.Values)
            {
                if(state)
                    return true;
            }
            return false;
        }
    }
}
