/*
 * Lets the user adjust the reticle offset on the robot's camera view and send it to the robot.
 * Enabling opens the FPV tool, listens for zoom and connection changes, pulls the current sight
 * position and applies the reticle sprite setting. It also sends a shooting safe mode and the
 * single-player judge configuration. Disabling removes the listeners and closes the FPV tool.
 * mDelta holds the offset in hundredths: the W, S, A and D handlers move it one step,
 * UpdateTextLabelAndPos draws and labels it, and OnOK converts it using the current zoom.
 */
using UnityEngine;
using System.Collections.Generic;
using Base.TOOL;
using COMMON;
using BRIREREL;
using LOGIC;
using UnityEngine.UI;
using Base.CONTROL;

namespace Module.Setting.View
{
    public class ReticleSettingView : MonoBehaviour
    {
        RectTransform mReticle;
        RectTransform mImage;
        IControl mControl;
        Image mReticleImage;
        /// <summary>
        /// Digital zoom, starting at 100; it scales both the pulled position and the value OnOK
        /// sends.
        /// </summary>
        private int mZoom = 100;

        /// <summary>
        /// Reticle offset in integer hundredths: 50 is shown as +0.50.
        /// </summary>
        MyTuple<int, int> mDelta = new MyTuple<int, int>(0,0);
        private Vector2 mFPVSize;
        private Vector2 mAnchoredPos;
        private DataCallback mReticleTypeListener;
        
        
        void Awake()
        {
            mImage = transform.Find("Image").GetComponent<RectTransform>();
            mReticle = transform.Find("Image/Reticle").GetComponent<RectTransform>();
            mReticleImage = transform.Find("Image/Reticle").GetComponent<Image>();
            mControl = ControllerFactory.GetControl(COMMON.GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);
        }
        
        void OnEnable()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            d.Add("type", "recitle_adjust");
            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_setting_usage", d);
            
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_FPVTool, transform.Find("FPVNode").gameObject);
            EventMachine.SendEvent(CommonEventID.Event_UIFPVTools_Type, OpenFPVToolType.EReticleSettingView);
            Debug.Log("OnEnable UpdateRobotSightBeadPosition");

            mControl.AddListener(BRIRERELKeys.BRIRERELCameraDigitalZoomFactor, OnRobotCameraDigitalZoomChange, this);
            // Pulls the current sight position once; the answer arrives through
            // UpdateRobotSightBeadPosition.
            mControl.PullValue(BRIRERELKeys.BRIRERELRobomasterSystemSightBeadPosition,UpdateRobotSightBeadPosition);

            IDataNode display = SettingManager.GetSettingData("Display", "ReticleType");
            SetReticleType(display.GetValue<int>());
            // The lambda is kept in a field so OnDisable can pass the same delegate to
            // StopListener.
            mReticleTypeListener = (object i)=>
            {
                SetReticleType((int)i);
            };
            display.StartListener(mReticleTypeListener);
            
            IDataNode fpv = SettingManager.GetSettingData("Display", "FPVFullDisplay");
            SetFPVSize(fpv.GetValue<bool>());
            mControl.SendSystemSafeMode(BRIRERELSystemSafeMode.ShootNoRestriction);
            mControl.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobomasterConnection, this);
            mControl.SendJudgeConfiguration(ConfigurationManager.GetConfigurationTable(ConfigurationType.SinglePlayer),
            (bool  value) =>
            {
            });
        }

        void OnDisable()
        {
            mControl.RemoveListener(BRIRERELKeys.BRIRERELCameraDigitalZoomFactor, OnRobotCameraDigitalZoomChange, this);
            SettingManager.GetSettingData("Display", "ReticleType").StopListener(mReticleTypeListener);
            
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_FPVTool, transform.Find("FPVNode").gameObject);
            mControl.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobomasterConnection, this);
        }
        
        public void SetFPVSize(bool value)
        {
            mFPVSize = Common.GetFPVSize(value);
        }
        
        private void OnRobomasterConnection(params object[] args)
        {
            // Any connection-status event hides the view once the controller reports no
            // connection, and deactivating the object also runs OnDisable.
            if (!mControl.IsConnect())
            {
                gameObject.SetActive(false);
            }
        }

        private void OnRobotCameraDigitalZoomChange(params object[] args)
        {
            mZoom = (int)args[0];
            // Values below 100 are multiplied by 10, so a reported 10 becomes 100.
            if (mZoom < 100)
                mZoom *= 10;
            Debug.Log("OnRobotCameraDigitalZoomChange:"+mZoom);
        }
        
        private void UpdateRobotSightBeadPosition(params object[] args)
        {
            // this != null uses Unity's check for a destroyed component, so a reply arriving after
            // destruction is ignored.
            if (this != null && gameObject.activeSelf)
            {
                var v2 = (Vector2) args[0];
                // Turns the robot's position into hundredths: x * 2000, rounded up, times zoom /
                // 1000. At zoom 100, x = 0.25 gives 500 * 0.1 = 50, shown as +0.50, and OnOK sends
                // 50 / 200 = 0.25 back.
                mDelta.Item1 = (int) (Mathf.CeilToInt(v2.x * (100 * 20)) * (mZoom / 1000.0f));
                mDelta.Item2 = (int) (Mathf.CeilToInt(v2.y * (100 * 20)) * (mZoom / 1000.0f)); 
                
                mPreDelta.x = mDelta.Item1;
                mPreDelta.y = mDelta.Item2;
                
                UpdateTextLabelAndPos();
                Debug.Log ("UpdateRobotSightBeadPosition x:" + mDelta.Item1 + " y:"+mDelta.Item2);
            }
        }

        private void UpdateTextLabelAndPos()
        {
            // Both axes are clamped to plus or minus the zoom value, for example ±100 at zoom 100,
            // before drawing.
            mDelta.Item1 = (int)Mathf.Clamp(mDelta.Item1, -1 * (100 * (mZoom / 100.0f)), 1 * (100 * (mZoom / 100.0f)));
            mDelta.Item2 = (int)Mathf.Clamp(mDelta.Item2, -1 * (100 * (mZoom / 100.0f)), 1 * (100 * (mZoom / 100.0f)));

            
            // The screen offset is a quarter of the FPV size per 100 steps. 50 steps on a
            // 1920-wide FPV moves the reticle 50 * 1920 * 0.25 / 100 = 240 units.
            mAnchoredPos.x = mDelta.Item1 * mFPVSize.x * 0.25f/ 100;
            mAnchoredPos.y = mDelta.Item2 * mFPVSize.y * 0.25f/ 100;
            mReticle.anchoredPosition = mAnchoredPos;
            
            string x = "0.00";
            string y = "0.00";
            // Positive values get a + sign; -7 shows as -0.07 and 0 shows as 0.00.
            if (mDelta.Item1 > 0)
            {
                x ="+"+(mDelta.Item1 / 100f).ToString("F2");
            }else if (mDelta.Item1 < 0)
            {
                x = (mDelta.Item1 / 100f).ToString("F2");
            }
            else
            {
                x = "0.00";
            }
            
            if (mDelta.Item2 > 0)
            {
                y ="+"+(mDelta.Item2 / 100f).ToString("F2");
            }else if (mDelta.Item2 < 0)
            {
                y = (mDelta.Item2 / 100f).ToString("F2");
            }
            else
            {
                y = "0.00";
            }
            transform.Find("bg/X").GetComponent<Text>().text =  x;
            transform.Find("bg/Y").GetComponent<Text>().text =  y;

        }

        /// <summary>
        /// Zeroes the offset and redraws; nothing reaches the robot until OnOK.
        /// </summary>
        public void OnReset()
        {
            mDelta.Item1 = 0;
            mDelta.Item2 = 0;
            UpdateTextLabelAndPos();
        }

        public void SetReticleType(int i)
        {
            // Type 1 uses ui_target3; every other value, including 0, uses ui_target1.
            if (mReticleImage != null)
            {
                if (i == 0)
                {
                    mReticleImage.sprite = Resources.Load<Sprite>("UI/Common/FPV/reticle/ui_target1");
                }else if (i == 1)
                {
                    mReticleImage.sprite = Resources.Load<Sprite>("UI/Common/FPV/reticle/ui_target3");
                }
                else
                {
                    mReticleImage.sprite = Resources.Load<Sprite>("UI/Common/FPV/reticle/ui_target1");
                }
            }
        }

        public void OnOK()
        {
            Debug.Log("x ===========>" + mDelta.Item1 + " y==================>" + mDelta.Item2);
            // Divides by twice the zoom, reversing the scaling in UpdateRobotSightBeadPosition.
            var vector2 = new Vector2((float) mDelta.Item1 / (float) (2 * mZoom), (float) mDelta.Item2 / (float) (2 * mZoom));
            mControl.SendSightRect(vector2);
        }

        Vector2 mPreDelta;
        public void OnPressW()
        {
            mDelta.Item2++;
            Debug.Log("Press W");
            // A press is undone when either axis would exceed 50 in magnitude, which keeps key
            // adjustments within ±0.50.
            if (!CheckDeltaLegal())
            {
                mDelta.Item2--;
                return;
            }
            UpdateTextLabelAndPos();
        }

        public void OnPressS()
        {
            mDelta.Item2--;
            Debug.Log("Press S");
                
            if (!CheckDeltaLegal())
            {
                mDelta.Item2++;
                return;
            }
            UpdateTextLabelAndPos();
        }

        public void OnPressA()
        {
            mDelta.Item1--;
            Debug.Log("Press A");
            if (!CheckDeltaLegal())
            {
                mDelta.Item1++;
                return;
            }
            UpdateTextLabelAndPos();
        }

        public void OnPressD()
        {
            mDelta.Item1++;
            Debug.Log("Press D");
            if (!CheckDeltaLegal())
            {
                mDelta.Item1--;
                return;
            }
            UpdateTextLabelAndPos();
        }

        bool CheckDeltaLegal()
        {
            if (Mathf.Abs (mDelta.Item1) > (100 * 0.5f) || Mathf.Abs (mDelta.Item2) > (100 * 0.5f)) 
                return false;
            
            return true;
        }

        public void OnReturnToZero()
        {
            mDelta.Item1 = 0;
            mDelta.Item2 = 0;
            UpdateTextLabelAndPos();
        }
    }

}
