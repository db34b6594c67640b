/*
 * Shows the robot's first-person video in the Image mImageTex and passes robot events on to the
 * EffectScreen singleton. OnEnable picks the real or simulator controller, starts the Connect
 * coroutine and subscribes to connection and event-machine messages. OnDisable removes those
 * subscriptions, stops the coroutine and, in real mode, stops video and audio. In real mode
 * Connect streams raw frames through onUpdateTextureData. In simulator mode it points a tagged
 * scene camera at a render texture and wraps that texture through onUpdateTexture. Both paths end
 * by pulling the current connection state into OnRobotIsConnect.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Runtime.InteropServices;

using Base.CONTROL;
using Base.TOOL;
using COMMON;

using BRIREREL;
namespace UI
{
    public class FPVScreen : MonoBehaviour
    {
        protected IControl mController = null;
        ConnectMode mMode;

        bool mIsInterferance = false;

        // 画面Image
        public Image mImageTex;

        private BRIRERELCamera mBRIRERELCamera = null;

        // =============================================
        // 接受解码器数据相关变量
        // 解码器字节数组
        byte[] mBytes;

        // =============================================
        // 接收解码器数据相关变量
        Texture2D mRawVideoTexture;// 显示解码器的视频纹理
        // =============================================
        // life cycle
        private void OnEnable()
        {
            mMode = COMMON.GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real;

            // mController must be set before StartCoroutine. Connect runs synchronously up to its
            // first yield, so when there is nothing to wait for it reaches its final PullValue
            // call within this call.
            mController = ControllerFactory.GetControl(mMode);
            StartCoroutine(Connect());

            mIsInterferance = false;
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobotIsConnect, this);

            EventMachine.Register(CommonEventID.Event_RobotBeHited, OnRobotBehited);
            EventMachine.Register(CommonEventID.Event_RobotFire, OnRobotFire);
            EventMachine.Register(CommonEventID.Event_RobotInterference, OnRobotInterference);
            EventMachine.Register(CommonEventID.Event_RobotHPChange, OnRobotHPChange);
        }

        private void OnDisable()
        {
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobotIsConnect, this);
            mController = null;

            // Video and audio are started only for the real connection, so only that mode stops
            // them.
            if (mMode == ConnectMode.Real)
            {
                BRIRERELVideoController.Instance().stopListenVideoData(onUpdateTextureData);
                BRIRERELAudioController.Instance().StopPlayAudio();
            }

            // Stops a Connect coroutine that may still be polling for the command controller or
            // the virtual camera.
            StopAllCoroutines();

            EventMachine.Unregister(CommonEventID.Event_RobotBeHited, OnRobotBehited);
            EventMachine.Unregister(CommonEventID.Event_RobotFire, OnRobotFire);
            EventMachine.Unregister(CommonEventID.Event_RobotInterference, OnRobotInterference);
            EventMachine.Unregister(CommonEventID.Event_RobotHPChange, OnRobotHPChange);
        }

        private void OnDestroy()
        {
            // The camera component sits on the UIViewRoot object, not on this object, so it is not
            // destroyed with this object and is removed here.
            if (mBRIRERELCamera != null)
            {
                Debug.LogWarning("race----->fpvscreen destroy brirerelCamera");
                DestroyImmediate(mBRIRERELCamera);
            }
        }

        void OnRobotIsConnect(params object[] args)
        {
            U3DSingleton<EffectScreen>.Instance.IsConnect = (bool)args[0];
        }

        void OnRobotBehited(params object[] args)
        {
            int index = (int)args[0];
            U3DSingleton<EffectScreen>.Instance.Hieted(index);
        }

        void OnRobotFire(params object[] args)
        {
            U3DSingleton<EffectScreen>.Instance.Fire();
        }

        void OnRobotInterference(params object[] args)
        {
            mIsInterferance = (bool)args[0];
            U3DSingleton<EffectScreen>.Instance.IsInterferance = mIsInterferance;
        }

        void OnRobotHPChange(params object[] args)
        {
            float currentHP = (float)args[0];
            float oldHP = (float)args[1];
            
            // HP values arrive as boxed floats. Example: old 30 and current 0 give the level-3
            // vibration and the dead state; old 30 and current 20 give level 2 and the normal
            // state. A current value of 0.5 truncates to 0 for this test but still counts as alive
            // below.
            if ((int)currentHP == 0 && oldHP > 0)
            {
                HandheldVibrate.CreateVibrateLevel3();
            }
            else if (currentHP > 0 && oldHP > 0 && currentHP < oldHP)
            {
                HandheldVibrate.CreateVibrateLevel2();
            }

            if (currentHP <= 0)
            {
                U3DSingleton<EffectScreen>.Instance.SetStateDead();
            }
            else if (currentHP > 0)
            {
                U3DSingleton<EffectScreen>.Instance.SetStateNormal();
            }
        }
        /// <summary>
        /// 连接并渲染
        /// </summary>
        IEnumerator Connect()
        {
            if (mMode == ConnectMode.Real)
            {
                // Polls every quarter second until the command controller singleton exists; the
                // video and audio controllers are used only after that.
                while (BRIRERELCommandController.Instance() == null)
                {
                    yield return new WaitForSeconds(0.25f);
                }

                if (mBRIRERELCamera == null)
                {
                    // The camera component is shared on the UIViewRoot object: an existing one is
                    // reused, and a new one is added only when none is there.
                    mBRIRERELCamera = U3DSingleton<UIViewRoot>.Instance.gameObject.GetComponent<BRIRERELCamera>();
                    if (mBRIRERELCamera == null)
                    {
                        mBRIRERELCamera = U3DSingleton<UIViewRoot>.Instance.gameObject.AddComponent<BRIRERELCamera>();
                        Debug.LogWarning("race----->fpvscreen add brirerelCamera");
                    }
                }

                BRIRERELVideoController.Instance().startListenVideoData(onUpdateTextureData);
                BRIRERELAudioController.Instance().StartPlayAudio();
            }
            else if (mMode == ConnectMode.UnReal)
            {
                GameObject camobj = GameObject.FindGameObjectWithTag("VirtualCamera");
                while (camobj == null)
                {
                    camobj = GameObject.FindGameObjectWithTag("VirtualCamera");
                    yield return new WaitForSeconds(0.25f);
                }

                RenderTexture renderTexture = Resources.Load<RenderTexture>("GameRenderTexture");
                // The render texture asset is released before its size changes, then sized to the
                // image's rect, so a 1280 by 720 rect gives a 1280 by 720 texture for the camera
                // to draw into.
                renderTexture.Release();
                Rect rt = mImageTex.GetComponent<RectTransform>().rect;
                renderTexture.width = (int)rt.width;
                renderTexture.height = (int)rt.height;
                camobj.GetComponent<Camera>().targetTexture = renderTexture;

                onUpdateTexture(renderTexture.GetNativeTexturePtr().ToInt64(), renderTexture.width, renderTexture.height);
            }

            //无人机是否已经连线或者飞控模块已经初始化
            mController.PullValue(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobotIsConnect);
        }

        public void onUpdateTexture(long textureID, int width, int height)
        {
            // Wraps an existing native texture instead of allocating a new one; the full-size rect
            // makes the sprite show the whole texture.
            Texture2D texture = Texture2D.CreateExternalTexture(width, height, TextureFormat.RGB24, false, false, (IntPtr)textureID);
            texture.wrapMode = TextureWrapMode.MirrorOnce;
            // The image's material is read before the sprite is replaced and set back afterwards,
            // so it survives the sprite change.
            Material o = mImageTex.material;
            mImageTex.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0f, 0f));
            mImageTex.material = o;
        }

        public void onUpdateTextureData(System.IntPtr ptr, int length)
        {
            // On the first frame a 1280 by 720 RGB24 texture and its sprite are created, and the
            // copy buffer is sized from that frame's length; later frames reuse both.
            if (mRawVideoTexture == null)
            {
                mRawVideoTexture = new Texture2D(1280, 720, TextureFormat.RGB24, false);
                Material o = mImageTex.material;
                mImageTex.sprite = Sprite.Create(mRawVideoTexture, new Rect(0f, 0f, mRawVideoTexture.width, mRawVideoTexture.height), new Vector2(0f, 0f));
                mImageTex.material = o;
                mBytes = new byte[length];
            }

            // Each frame is copied from unmanaged memory into the buffer, loaded as raw pixel data
            // and uploaded by Apply.
            Marshal.Copy(ptr, mBytes, 0, length);
            mRawVideoTexture.LoadRawTextureData(mBytes);
            mRawVideoTexture.Apply();
        }

        void ShowColor(byte[] bytes)
        {
            Debug.LogWarning("RGB[" + bytes[0] + "," + bytes[1] + "," + bytes[2] + "]");
        }

    }
}
