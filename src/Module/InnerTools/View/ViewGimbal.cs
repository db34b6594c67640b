/*
 * Controls the gimbal's work mode, control mode, recentering, calibration and auto-calibration,
 * and draws preview curves for yaw and pitch. Start reads the current work mode once to select the
 * matching toggle, then draws both curves. Each curve method finds its four sliders and its line
 * renderer on first use and rebuilds the points from the slider values. That lets the same method
 * serve slider changes and the first drawing from Start. OnAutoCalibrate registers a progress
 * listener and then starts calibration. OnDestroy stops the listeners owned by this component.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Module.InnerTools.View
{
    /// <summary>
    /// 云台页面
    /// </summary>
    public class ViewGimbal : UITool
    {
        private Slider mDeadzoonYaw;
        private Slider mNormalizationYaw;
        private Slider mAYaw;
        private Slider mKYaw;

        private Slider mDeadzoonPitch;
        private Slider mNormalizationPitch;
        private Slider mAPitch;
        private Slider mKPitch;

        private UILineRenderer mDrawLineYaw;
        private UILineRenderer mDrawLinePitch;


        public override string GetName()
        {
            return "云台";
        }

        private void Start()
        {
            BRIREREL.BRIRERELCommandController.Instance().StartListeningOnKey(BRIREREL.BRIRERELKeys.BRIRERELGimbalWorkMode, this, result =>
            {
                if (result.Succeeded)
                {
                    UnityEngine.Debug.Log("##### BRIRERELGimbalWorkMode" + result.Value.IntValue);
                    // Work mode values start at 0 and toggle names start at 1, so mode 0 selects
                    // Text1 and mode 2 selects Text3. Listening then stops, so only the first
                    // successful value sets a toggle.
                    transform.Find("Viewport/Content/GimbalModeNode/Text" + (result.Value.IntValue + 1)).GetComponent<Toggle>().isOn = true;
                    BRIREREL.BRIRERELCommandController.Instance().StopListening(BRIREREL.BRIRERELKeys.BRIRERELGimbalWorkMode, this);
                }
            }, true);

            // The slider fields are still null here, so these calls do the lookups as well as the
            // first drawing.
            OnEXPYawChangeValue();
            OnEXPPitchChangeValue();
        }

        private void OnDestroy()
        {
            BRIREREL.BRIRERELCommandController.Instance().StopListening(this);
        }

        public void OnGimbalMode(int id)
        {
            UnityEngine.Debug.Log("GimbalMode\t:" + id);
            // The toggle id is sent unchanged as a long, with no completion callback.
            BRIREREL.BRIRERELCommandController.Instance().SetValueForKey(BRIREREL.BRIRERELKeys.BRIRERELGimbalWorkMode, (long)id, null);
        }

        public void OnGimbalControlMode(int id)
        {
            UnityEngine.Debug.Log("GimbalControlMode\t:" + id);
            // Control mode ids go out the same way as work mode ids.
            BRIREREL.BRIRERELCommandController.Instance().SetValueForKey(BRIREREL.BRIRERELKeys.BRIRERELGimbalControlMode, (long)id, null);
        }

        public void OnResetGimbal()
        {
            UnityEngine.Debug.Log("ResetGimbal");

            // Recentering passes no callback, so its outcome is not reported here.
            BRIREREL.BRIRERELCommandController.Instance().performAction(BRIREREL.BRIRERELKeys.BRIRERELGimbalResetPosition, null);
        }

        public void OnGimbalCalibrationButtonClicked()
        {
            UnityEngine.Debug.Log("RM: OnGimbalCalibrationButtonClicked");

            BRIREREL.BRIRERELCommandController.Instance().performAction(BRIREREL.BRIRERELKeys.BRIRERELGimbalCalibration, null);
        }

        public void OnEXPYawChangeValue()
        {
            // Each reference is looked up only while it is null, so repeated slider events reuse
            // the cached components.
            if (mDeadzoonYaw == null)
            {
                mDeadzoonYaw = transform.Find("Viewport/Content/EXPControlNode/EXPFrameYaw/DeadzoneNode/Slider").GetComponent<Slider>();
            }
            if (mNormalizationYaw == null)
            {
                mNormalizationYaw = transform.Find("Viewport/Content/EXPControlNode/EXPFrameYaw/NormalizationNode/Slider").GetComponent<Slider>();
            }
            if (mAYaw == null)
            {
                mAYaw = transform.Find("Viewport/Content/EXPControlNode/EXPFrameYaw/ANode/Slider").GetComponent<Slider>();
            }
            if (mKYaw == null)
            {
                mKYaw = transform.Find("Viewport/Content/EXPControlNode/EXPFrameYaw/KNode/Slider").GetComponent<Slider>();
            }
            if (mDrawLineYaw == null)
            {
                mDrawLineYaw = transform.Find("Viewport/Content/EXPControlNode/EXPFrameYaw/DrawLine").GetComponent<UILineRenderer>();
            }

            float deadzoneYaw = mDeadzoonYaw.value;
            float normalizationYaw = mNormalizationYaw.value;
            float ayaw = mAYaw.GetComponent<Slider>().value;
            float kyaw = mKYaw.GetComponent<Slider>().value;
            List<Vector2> listPointYaw = new List<Vector2>();

            // Samples 32 inputs, 0 through 124 in steps of 4. The deadzone shifts each input down,
            // so the curve stays at 0 until the input passes the deadzone.
            for (int i = 0; i < 128; i += 4)
            {
                float x = Mathf.Clamp(i - deadzoneYaw, 0.0f, 512.0f);
                // The output is k times the normalized input raised to the power a. With deadzone
                // 10, normalization 100, a 2 and k 1, input 60 gives x 50 and y 0.25.
                float y = kyaw * Mathf.Pow(x / normalizationYaw, ayaw);
                // The horizontal position is the input times 4, spanning 0 to 496. The output is
                // clamped to 0..5 and scaled by 128, so y 0.25 plots at (240, 32) and any y of 5
                // or more plots at 640.
                listPointYaw.Add(new Vector2(i * 4, Mathf.Clamp(y, 0.0f, 5.0f) * 128));
            }
            mDrawLineYaw.Points = listPointYaw.ToArray();
        }

        public void OnEXPPitchChangeValue()
        {
            // Same lookup and curve as yaw, using the pitch frame's sliders and renderer.
            if (mDeadzoonPitch == null)
            {
                mDeadzoonPitch = transform.Find("Viewport/Content/EXPControlNode/EXPFramePitch/DeadzoneNode/Slider").GetComponent<Slider>();
            }
            if (mNormalizationPitch == null)
            {
                mNormalizationPitch = transform.Find("Viewport/Content/EXPControlNode/EXPFramePitch/NormalizationNode/Slider").GetComponent<Slider>();
            }
            if (mAPitch == null)
            {
                mAPitch = transform.Find("Viewport/Content/EXPControlNode/EXPFramePitch/ANode/Slider").GetComponent<Slider>();
            }
            if (mKPitch == null)
            {
                mKPitch = transform.Find("Viewport/Content/EXPControlNode/EXPFramePitch/KNode/Slider").GetComponent<Slider>();
            }
            if (mDrawLinePitch == null)
            {
                mDrawLinePitch = transform.Find("Viewport/Content/EXPControlNode/EXPFramePitch/DrawLine").GetComponent<UILineRenderer>();
            }

            float deadzonePitch = mDeadzoonPitch.value;
            float normalizationPitch = mNormalizationPitch.value;
            float apitch = mAPitch.GetComponent<Slider>().value;
            float kpitch = mKPitch.GetComponent<Slider>().value;
            List<Vector2> listPointPitch = new List<Vector2>();

            for (int i = 0; i < 128; i += 4)
            {
                float x = Mathf.Clamp(i - deadzonePitch, 0.0f, 512.0f);
                float y = kpitch * Mathf.Pow(x / normalizationPitch, apitch);
                listPointPitch.Add(new Vector2(i * 4, Mathf.Clamp(y, 0.0f, 5.0f) * 128));
            }
            mDrawLinePitch.Points = listPointPitch.ToArray();
        }

        public void OnAutoCalibrate()
        {
            // The progress listener is registered before the action is performed, so progress sent
            // once calibration starts already has a handler. The label shows the long value as a
            // percent.
            BRIREREL.BRIRERELCommandController.Instance().StartListeningOnKey(BRIREREL.BRIRERELKeys.BRIRERELGimbalCalibrationProgress, this, result =>
            {
                if (result.Succeeded)
                {
                    UnityEngine.Debug.Log("##### BRIRERELGimbalCalibrationProgress: " + result.Value.IntValue);
                    transform.Find("Viewport/Content/GimbalAutoCalibration/progress").GetComponent<Text>().text = string.Format("{0}%", result.Value.LongValue);
                }
            }, true);

            // Starts auto-calibration with no completion callback; progress arrives only through
            // the listener above.
            BRIREREL.BRIRERELCommandController.Instance().performAction(BRIREREL.BRIRERELKeys.BRIRERELGimbalAutoCalibrate, null);
        }
    }
}
