/*
 * Moves three gimbal scale markers from the gimbal attitude reported by the controller, and shows
 * or hides itself according to the Display/FPVGimbalScaleEnable setting. Awake finds the marker
 * images and subscribes to attitude updates and to setting changes; OnDestroy removes both
 * subscriptions.
 */
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using BRIREREL;
using UnityEngine;

namespace UI
{
    public class GimbalInfo : MonoBehaviour
    {
        private RectTransform mLeft, mRight, mTop;

        private IControl mController = null;
        /// <summary>
        /// Creates the controller on first use, choosing the simulator or real connection from
        /// GlobeValue.IsSimulator.
        /// </summary>
        private IControl Controller
        {
            get
            {
                if (mController == null)
                {
                    mController = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);
                }

                return mController;
            }
        }

        private void Awake()
        {
            mLeft = transform.Find("Left/Image").GetComponent<RectTransform>();
            mRight = transform.Find("Right/Image").GetComponent<RectTransform>();
            mTop = transform.Find("Top/Image").GetComponent<RectTransform>();

            Controller.AddListener(BRIRERELKeys.BRIRERELGimbalAttitude, OnGimbalAttitude, this);

            bool enable = SettingManager.GetValue<bool>(new string[] { "Display", "FPVGimbalScaleEnable" });
            // Subscriptions are made in Awake and removed in OnDestroy, not on enable and disable,
            // so the setting listener can turn the object back on while it is inactive.
            gameObject.SetActive(enable);
            SettingManager.GetSettingData(new string[] { "Display", "FPVGimbalScaleEnable" }).StartListener(OnFPVGimbalScaleEnable);

        }

        private void OnDestroy()
        {
            Controller.RemoveListener(BRIRERELKeys.BRIRERELGimbalAttitude, OnGimbalAttitude, this);
            SettingManager.GetSettingData(new string[] { "Display", "FPVGimbalScaleEnable" }).StopListener(OnFPVGimbalScaleEnable);
        }

        private void OnGimbalAttitude(params object[] args)
        {
            float pitch = (float)args[0];
            float roll = (float)args[1];
            float yaw = (float)args[2];

            // Pitch moves the side markers vertically and roll moves the top marker horizontally.
            // Example: pitch 10 puts both side markers at y -64, and roll 10 puts the top marker
            // at x -14.2.
            mLeft.anchoredPosition = new Vector2(-28, -pitch * 6.4f);
            mRight.anchoredPosition = new Vector2(28, -pitch * 6.4f);
            mTop.anchoredPosition = new Vector2(-roll * 1.42f, 15);
        }

        private void OnFPVGimbalScaleEnable(object type)
        {
            bool enable = (bool)type;
            Debug.Log("OnFPVGimbalScaleEnable:" + enable);
            gameObject.SetActive(enable);

        }


    }
}
