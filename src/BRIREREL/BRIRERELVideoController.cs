/*
 * Provides a single video component. Awake stores the instance and registers for texture,
 * transfer-speed and raw-data events. The texture and raw-data start methods share one listener
 * count, so StartVideo is sent for the first listener of either kind and StopVideo when the count
 * returns to zero. Each start also asks for the current native texture. Callbacks read their
 * payloads and dispatch to the main thread. There, texture JSON is parsed and forwarded, speeds
 * are narrowed to int, and raw data pointers are passed on with their length.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using AOT;

namespace BRIREREL
{
    public class BRIRERELVideoController : MonoBehaviour , BRIRERELEventHandler
    {
        /// <summary>
        /// Set in Awake, so it is null until an instance wakes, and the latest instance to wake
        /// replaces any earlier one.
        /// </summary>
        private static BRIRERELVideoController mInstance;
        /// <summary>
        /// Shared by texture and raw-data listeners. For example, starting texture goes from 0 to 1
        /// and sends StartVideo, starting data goes to 2, stopping texture goes to 1, and stopping
        /// data reaches 0 and sends StopVideo.
        /// </summary>
        private int mVideoListenerCount = 0;
        private event System.Action<long, int, int> mGLTextureChangedEvent;
        public event System.Action<int> mVideoTransferSpeed;
        public event System.Action<IntPtr, int> mVideoDataRecvEvent;

        public static BRIRERELVideoController Instance()
        {
            return mInstance;
        }

		private void Awake()
		{
			mInstance = this;

            BRIRERELUnityBridge.Instance().RegisterEventHandler(this, BRIRERELUnityEventType.GetNativeTexture);
            BRIRERELUnityBridge.Instance().RegisterEventHandler(this, BRIRERELUnityEventType.VideoTransferSpeed);
            BRIRERELUnityBridge.Instance().RegisterEventHandler(this, BRIRERELUnityEventType.VideoDataRecv);
		}

        private void OnDestroy()
        {
            BRIRERELUnityBridge.Instance().UnregisterEventHandler(this);
        }

        public void startListenVideo(System.Action<long, int, int> action)
        {
            if(mVideoListenerCount == 0)
            {
                BRIRERELUnityEvent evStartVideo = new BRIRERELUnityEvent(BRIRERELUnityEventType.StartVideo);
                BRIRERELUnityBridge.Instance().SendEvent(evStartVideo);
            }

            ++mVideoListenerCount;
            mGLTextureChangedEvent += action;

            // The texture request is sent on every start, even while video already runs. The reply
            // raises mGLTextureChangedEvent for every texture subscriber, not only the new one.
            BRIRERELUnityEvent ev = new BRIRERELUnityEvent(BRIRERELUnityEventType.GetNativeTexture);
            BRIRERELUnityBridge.Instance().SendEvent(ev);
        }

        public void stopListenVideo(System.Action<long, int, int> action)
        {
            mGLTextureChangedEvent -= action;

            // Each stop must match an earlier start of either kind. The count is not clamped, so
            // an extra stop makes it negative.
            --mVideoListenerCount;
            if(mVideoListenerCount == 0)
            {
                BRIRERELUnityEvent ev = new BRIRERELUnityEvent(BRIRERELUnityEventType.StopVideo);
                BRIRERELUnityBridge.Instance().SendEvent(ev);
            }
        }

        public void startListenVideoData(System.Action<IntPtr, int> action)
        {
            if (mVideoListenerCount == 0)
            {
                BRIRERELUnityEvent evStartVideo = new BRIRERELUnityEvent(BRIRERELUnityEventType.StartVideo);
                BRIRERELUnityBridge.Instance().SendEvent(evStartVideo);
            }

            ++mVideoListenerCount;
            mVideoDataRecvEvent += action;

            BRIRERELUnityEvent ev = new BRIRERELUnityEvent(BRIRERELUnityEventType.GetNativeTexture);
            BRIRERELUnityBridge.Instance().SendEvent(ev);
        }

        public void stopListenVideoData(System.Action<IntPtr, int> action)
        {
            mVideoDataRecvEvent -= action;

            --mVideoListenerCount;
            if (mVideoListenerCount == 0)
            {
                BRIRERELUnityEvent ev = new BRIRERELUnityEvent(BRIRERELUnityEventType.StopVideo);
                BRIRERELUnityBridge.Instance().SendEvent(ev);
            }
        }

        public void onUpdateGLTexture(string value)
        {
            // JsonUtility fills Texture, FrameWidth and FrameHeight by matching field names in the
            // JSON.
            DJIGLTextureData data = JsonUtility.FromJson<DJIGLTextureData>(value);
            if (mGLTextureChangedEvent != null)
            {
                Debug.Log("Texture " + data.Texture + "FrameWidth " + data.FrameWidth + "FrameHeight " + data.FrameHeight);
                mGLTextureChangedEvent(data.Texture, data.FrameWidth, data.FrameHeight);
            }
        }

        public void onUpdateVideoRecvBytes(long value)
        {
            if (mVideoTransferSpeed != null)
            {
                // The long is narrowed without a check, so values above int.MaxValue wrap; for
                // example, 3,000,000,000 becomes -1,294,967,296.
                mVideoTransferSpeed((int)value);
            }
        }

        public void OnEventCallback(BRIRERELUnityEvent e, IntPtr ptr, int length, ulong tag)
        {
            if(e.Type == BRIRERELUnityEventType.GetNativeTexture)
            {
                // Converted to a managed string before dispatch, so only the string is captured.
                string value = BRIRERELTextCoding.StringFromPtr(ptr);
                ValnoRex.BRIRERELThreading.DispatchOnMainThread(() => { onUpdateGLTexture(value); });
            }
            else if(e.Type == BRIRERELUnityEventType.VideoTransferSpeed)
            {
                // The 64-bit value is read right away and only the number is queued.
                long value = Marshal.ReadInt64(ptr);
                ValnoRex.BRIRERELThreading.DispatchOnMainThread(() => { onUpdateVideoRecvBytes(value); });
            }
            // This is a separate if rather than an else-if, but because the types differ, at most
            // one branch runs.
            if(e.Type == BRIRERELUnityEventType.VideoDataRecv)
            {
                ValnoRex.BRIRERELThreading.DispatchOnMainThread(() => 
                { 
                    if (mVideoDataRecvEvent != null)
                    {
                        // Unlike the other branches, this one queues the pointer itself and its
                        // length rather than a copy of the bytes.
                        mVideoDataRecvEvent(ptr, length);
                    }
                });
            }
        }

    }
}
