/*
 * Drives the lab's code page: it shows the project title, keeps the on-screen virtual controls
 * shown or hidden as other views open over the page, and turns one Run-on-car button into a
 * run/stop toggle for the current project. Clicking moves a small state machine (None/Complete →
 * Uploading → Running → Stopping → Complete), and each state repaints the button. Start and
 * Complete events sent back through EventMachine move the state forward. Timeout clocks send
 * Uploading or Stopping back to Complete if no event arrives. Event handlers are registered in
 * OnEnable and removed in OnDisable, so they are live only while the page is enabled.
 */
using Base.TOOL;
using COMMON;
using Module.LAB.Virtual;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Module.LAB.View
{
    public class CodePage : MonoBehaviour
    {
        // Based on timecost result of cap, making a timout to let UI be not unavailable.
        private string mUploadingTimeoutKey = "labUplodingTimeoutKey";
        /// <summary>
        /// Key for the clock that ends a stop that never reports back. Both keys also tell
        /// TimeoutUnavailableState which wait time and which state check to use.
        /// </summary>
        private string mStoppingTimeoutKey = "labStoppingTimeoutKey";
        
        private Text TittleText;

        private Button BackButton;
        private Button SimulatorButton;
        private Button RunOnCarButton;

        /// <summary>
        /// Set while the simulator page covers this one, so closing the settings panel does not
        /// bring the virtual controls back over it.
        /// </summary>
        private bool isSimulatorShow;
        /// <summary>
        /// Set while the FPV tool is open. It plays the same role as isSimulatorShow when the
        /// settings panel closes.
        /// </summary>
        private bool isFPVToolShow;

        /// <summary>
        /// Holds the project's GuidNum from the moment an upload starts. It is cleared on
        /// completion, on stop and on timeout.
        /// </summary>
        private string needRunKey;

        Color stopButtonColor = Color.red;
        Color uploadButtonColor = Color.gray;
        Color stoppingButtonColor = Color.gray;

        string stopButtonString = "Stop";
        string uploadButtonString = "Uploading";
        string stoppingButtonString = "Stoping";

        /// <summary>
        /// The button's own colour and label, read from the scene in InitUI. The None and Complete
        /// states restore them.
        /// </summary>
        Color runButtonColor;
        string runButtonString;

        LABScriptState state = LABScriptState.None;

        enum LABScriptState
        {
            None, Uploading, Running, Stopping, Complete
        }


        void Awake()
        {
            // The margin scales as 100 px per 1920 px of screen width, and the +0.5 rounds to
            // nearest on the int cast. A width of 1920 gives 100.5 → 100, and 1280 gives 67.17 →
            // 67.
            int num = (int)((1f / 1920f) * 100 * UnityEngine.Screen.width + 0.5);

            U3DSingleton<VirtualControlManager>.Instance.SetMargins(0, num, 0, 0);

            // Button lookups and the Back listener are set up once here, not in OnEnable, so
            // enabling the page again never adds a second click listener.
            InitUI();
        }

        void OnEnable()
        {
            // Handlers are registered before the connection query is sent, so the reply reaches
            // OnIsConnectChange and sets the Run button's visibility.
            RegisterEvent();

            EventMachine.SendEvent(CommonEventID.Event_GetRobotIsConnect);

            if(BRIRERELLabManager.Instance.CurrentEditingProject != null)
            {
                TittleText.text = BRIRERELLabManager.Instance.CurrentEditingProject.Title;
                string temp = BRIRERELLabManager.Instance.CurrentEditingProject.ScratchDescription;
            }
            else
            {
                DateTime dateTime = global::System.DateTime.Now;
                // Builds the fallback title from year, month and day with no separators or zero
                // padding, so its length varies with the date.
                TittleText.text = dateTime.Year.ToString() + dateTime.Month.ToString() + dateTime.Day.ToString();
            }


            U3DSingleton<VirtualControlManager>.Instance.SetVisibility(true);
        }


        void OnDisable()
        {
            U3DSingleton<VirtualControlManager>.Instance.SetVisibility(false);
            UnRegisterEvent();
        }

        void OnDestroy()
        {

        }

        /// <summary>
        /// Only changes to a new state repaint the button, because an equal state returns early.
        /// Each branch sets both the button Image colour and the child Text label.
        /// </summary>
        private void UpdateState(LABScriptState state)
        {
            if (this.state == state) return;
            this.state = state;
            switch (this.state)
            {
                case LABScriptState.None:
                // None and Complete share the original look captured in InitUI, so a finished or
                // reset run shows the normal run button again.
                case LABScriptState.Complete:
                    {
                        Image image = RunOnCarButton.GetComponent<Image>();
                        image.color = runButtonColor;
                        Text text = RunOnCarButton.GetComponentInChildren<Text>();
                        text.text = runButtonString;
                    }
                    break;
                case LABScriptState.Running:
                    {
                        Image image = RunOnCarButton.GetComponent<Image>();
                        image.color = stopButtonColor;
                        Text text = RunOnCarButton.GetComponentInChildren<Text>();
                        text.text = stopButtonString;
                    }
                    break;
                case LABScriptState.Uploading:
                    {
                        Image image = RunOnCarButton.GetComponent<Image>();
                        image.color = uploadButtonColor;
                        Text text = RunOnCarButton.GetComponentInChildren<Text>();
                        text.text = uploadButtonString;
                    }
                    break;
                case LABScriptState.Stopping:
                    {
                        Image image = RunOnCarButton.GetComponent<Image>();
                        image.color = stoppingButtonColor;
                        Text text = RunOnCarButton.GetComponentInChildren<Text>();
                        text.text = stoppingButtonString;
                    }
                    break;
            }
        }

        private void InitUI()
        {
            // The paths are relative to this object. If a child is missing or renamed, Find
            // returns null and the GetComponent call throws before the page can work.
            TittleText = transform.Find("TopBar/TittleText").GetComponent<Text>();
            BackButton = transform.Find("TopBar/BackButton").GetComponent<Button>();
            RunOnCarButton = transform.Find("TopBar/TopButtons/RunOnCarButton").GetComponent<Button>();

            BackButton.onClick.AddListener(OnBackButtonClick);

            runButtonColor = RunOnCarButton.GetComponent<Image>().color;
            runButtonString = RunOnCarButton.GetComponentInChildren<Text>().text;
        }

        private void RegisterEvent()
        {
            EventMachine.Register(CommonEventID.Event_RobotIsConnect, OnIsConnectChange);
            EventMachine.Register(LABEventID.Event_UICloseSimulatorPage, OnSimulatorBack);
            EventMachine.Register(VirtualRealControlEvent.Complete, OnVisualCompleteControl);
            EventMachine.Register(VirtualRealControlEvent.Start, OnVisualStartControl);
            EventMachine.Register(CommonEventID.Event_UIView_Close, OnCloseRMSettingpanel);
            // Two handlers listen to the same close event. Each one checks the ModuleType in
            // args[0] and acts only on its own module.
            EventMachine.Register(CommonEventID.Event_UIView_Close, OnFPVBack);
            EventMachine.Register(CommonEventID.Event_Logic_WebViewHide, OnWebviewHide);
        }

        private void UnRegisterEvent()
        {
            EventMachine.Unregister(CommonEventID.Event_RobotIsConnect, OnIsConnectChange);
            EventMachine.Unregister(LABEventID.Event_UICloseSimulatorPage, OnSimulatorBack);
            EventMachine.Unregister(VirtualRealControlEvent.Complete, OnVisualCompleteControl);
            EventMachine.Unregister(VirtualRealControlEvent.Start, OnVisualStartControl);
            EventMachine.Unregister(CommonEventID.Event_UIView_Close, OnCloseRMSettingpanel);
            EventMachine.Unregister(CommonEventID.Event_UIView_Close, OnFPVBack);
            EventMachine.Unregister(CommonEventID.Event_Logic_WebViewHide, OnWebviewHide);
        }

        /// <summary>
        /// With start true, a clock named by the key is created: 5 s for an upload, 10 s for a
        /// stop. When it fires, it resets to Complete only if the page is still in the matching
        /// waiting state. With start false, the clock with that key is destroyed.
        /// </summary>
        private void TimeoutUnavailableState(bool start, string key)
        {
            if (start)
            {
                float time = 5;
                if (key == mUploadingTimeoutKey)
                {
                    time = 5;
                }
                else if (key == mStoppingTimeoutKey)
                {
                    time = 10;
                }
                // The callback checks the state again when it fires, so a clock that fires after
                // the Start or Complete event has already moved the state leaves the button alone.
                Base.TOOL.Singleton<ClockMachine>.It.CreateLoopClock(key, time, () =>
                {
                    if (key == mUploadingTimeoutKey && state == LABScriptState.Uploading)
                    {
                        needRunKey = null;
                        UpdateState(LABScriptState.Complete);
                    }
                    else if (key == mStoppingTimeoutKey && state == LABScriptState.Stopping)
                    {
                        needRunKey = null;
                        UpdateState(LABScriptState.Complete);
                    }
                });
            }
            else
            {
                Base.TOOL.Singleton<ClockMachine>.It.DestroyClock(key);
            }
        }

        #region UIButton

        /// <summary>
        /// 当点击fpv按钮退出后回到此页面
        /// </summary>
        public void OnFPVButtonClick()
        {
            isFPVToolShow = true;
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_FPVTool);
            U3DSingleton<VirtualControlManager>.Instance.SetVisibility(false);
        }

        private void OnFPVBack(params object[] args)
        {
            // args[0] is cast without a length check, so this close event must always carry the
            // module type.
            if ((ModuleType)args[0] == ModuleType.MT_FPVTool)
            {
                isFPVToolShow = false;
                U3DSingleton<VirtualControlManager>.Instance.SetVisibility(true);
            }

        }

        public void OnBackButtonClick()
        {
            EventMachine.SendEvent(LABEventID.Event_UICloseCodePage);
            // Only the button look is reset here. The close event itself is handled outside this
            // class.
            UpdateState(LABScriptState.None);
        }

        private void OnSimulatorButtonClick()
        {
            isSimulatorShow = true;
            EventMachine.SendEvent(LABEventID.Event_UIOpenSimulatorPage);
            U3DSingleton<VirtualControlManager>.Instance.SetVisibility(false);
        }

        private void OnSimulatorBack(params object[] args)
        {
            isSimulatorShow = false;
            U3DSingleton<VirtualControlManager>.Instance.SetVisibility(true);
        }

        private void OnIsConnectChange(params object[] args)
        {
            bool isRobotConnect = (bool)args[0];
            // The Run button is hidden while no robot is connected, so the run/stop toggle can be
            // clicked only with a robot present.
            RunOnCarButton.gameObject.SetActive(isRobotConnect);
        }


        /// <summary>
        /// 下载代码到机器人上同时运行
        /// </summary>
        public void OnRunOnCarToggleClick()
        {
            // Clicks during Uploading or Stopping are ignored until the robot answers or the
            // timeout fires, so only one request is in flight at a time.
            if (state == LABScriptState.Uploading ||
                state == LABScriptState.Stopping) return;

            // From None or Complete a click uploads and runs the project. From Running it stops
            // the project. Both branches dereference CurrentEditingProject, which must not be null
            // here.
            if (state == LABScriptState.Complete || state == LABScriptState.None)
            {
                UnityEngine.Debug.Log("RUN the code on real car");
                // The program opened from the list, or the one the page last saved.
                needRunKey = BRIRERELLabManager.Instance.CurrentEditingProject.GuidNum;
                UpdateState(LABScriptState.Uploading);
                U3DSingleton<VirtualControlManager>.Instance.UploadAndRun(needRunKey);
                // The timeout clock starts after UploadAndRun. If no Start event comes within 5 s,
                // the button goes back to the run look.
                TimeoutUnavailableState(true, mUploadingTimeoutKey);
            }
            else
            {
                UnityEngine.Debug.Log("STOP the code on real car");
                needRunKey = null;
                UpdateState(LABScriptState.Stopping);
                // The stop request sends the project's GuidNum and Sign, and passes null as the
                // third argument.
                U3DSingleton<VirtualControlManager>.Instance.StopCode(BRIRERELLabManager.Instance.CurrentEditingProject.GuidNum, BRIRERELLabManager.Instance.CurrentEditingProject.Sign, null);
                TimeoutUnavailableState(true, mStoppingTimeoutKey);
            }
        }

        private void OnVisualCompleteControl(params object[] args)
        {
            UnityEngine.Debug.Log("Complete the code");
            needRunKey = null;
            UpdateState(LABScriptState.Complete);

            // Only the stopping clock is cancelled here, because a Complete event ends the
            // Stopping wait.
            TimeoutUnavailableState(false, mStoppingTimeoutKey);
        }

        private void OnVisualStartControl(params object[] args)
        {
            UnityEngine.Debug.Log("Complete the code");
            UpdateState(LABScriptState.Running);

            // The robot has started running, so the upload timeout is cancelled to keep it from
            // pushing the state back to Complete.
            TimeoutUnavailableState(false, mUploadingTimeoutKey);
        }


        public void OnClickRMConnectionButton()
        {
            U3DSingleton<VirtualControlManager>.Instance.SetVisibility(false);
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Setting);
        }

        private void OnCloseRMSettingpanel(params object[] args)
        {
            if (args.Length == 1 &&
                (ModuleType)args[0] == ModuleType.MT_Setting)
            {
                // The virtual controls return only if no simulator or FPV view is still covering
                // the page. This ties in with the flags set by their open and back handlers.
                if (!isSimulatorShow && !isFPVToolShow)
                {
                    U3DSingleton<VirtualControlManager>.Instance.SetVisibility(true);
                }
            }
        }

        /// <summary>
        /// 响应webview打开关闭的事件
        /// </summary>
        /// <param name="args"></param>
        private void OnWebviewHide(params object[] args)
        {
            // A false argument hides the virtual controls and true shows them. Calls with any
            // other argument count are ignored.
            if (args.Length == 1)
            {
                if ((bool)args[0] == false)
                {
                    U3DSingleton<VirtualControlManager>.Instance.SetVisibility(false);
                }
                else
                {
                    U3DSingleton<VirtualControlManager>.Instance.SetVisibility(true);
                }
            }
        }
        #endregion
        public void SetTittleText(string tittleStr)
        {
            // Overwrites whatever title OnEnable set. A later OnEnable writes the title again.
            TittleText.text = tittleStr;
        }
    }

}
