/*
 * Runs the human auto-follow session for as long as its GameObject exists. Open creates one if
 * none exists, and Close destroys every instance. Start enables human-tracking detection, locks HP
 * through an event and registers for tracking, detection and connection updates. Destruction
 * undoes these, turns detection off, and unlocks HP only when the single-player BloodCalcEnable
 * value is 1. Tracking and detection reports are merged into one rect list for the UI, and each
 * tracking status change moves a three-state machine whose states broadcast 1, 2 or 3.
 */
using UnityEngine;
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using System.Collections.Generic;
using BRIREREL;
using LOGIC;
using UnityEngine.UI;

namespace Module.SinglePlayer.System
{
    public class VisionFollow : MonoBehaviour
    {
        /// <summary>
        /// The numbers match the values each state's Enter broadcasts.
        /// </summary>
        enum State
        {
            Search = 1,
            Lock = 2,
            Follow = 3
        }

        protected IControl mController;
        /// <summary>
        /// Latest detection rects. Each report replaces the list, and SendVisionRect2UI then
        /// removes entries from it in place.
        /// </summary>
        List<BRIRERELVisionRect> mDetectionRect = new List<BRIRERELVisionRect>();
        List<BRIRERELVisionRect> mTrackingRect = new List<BRIRERELVisionRect>();
        /// <summary>
        /// Reused buffer sent to the UI: the tracking rect first, then the remaining detection
        /// rects.
        /// </summary>
        List<BRIRERELVisionRect> mVisionRects = new List<BRIRERELVisionRect>();

        void Start()
        {
            mController = ControllerFactory.GetControl(GlobeValue.IsSimulator?ConnectMode.UnReal:ConnectMode.Real);
            mController.SendDetectionEnable(BRIRERELDetectionType.HumanTracking);

            EventMachine.SendEvent(CommonEventID.Event_RobotLockHP, true);
            
            // The state machine is built before the listeners are added, because the tracking
            // handler changes its state.
            RegisterStates();
            EventMachine.Register(CommonEventID.Event_UIView_Pointrect, OnConfirmAutoFollow);
            mController.AddListener(BRIRERELKeys.BRIRERELVisionTrackingRunningStatus, OnVisionTrackingRunningStatus, this);
            mController.AddListener(BRIRERELKeys.BRIRERELVisionHumanDetectionRunningStatus, OnVisionHumanDetectionRunningStatu, this);
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobotIsConnect, this);
        }

        void OnDestroy()
        {
            EventMachine.Unregister(CommonEventID.Event_UIView_Pointrect, OnConfirmAutoFollow);
            mController.RemoveListener(BRIRERELKeys.BRIRERELVisionTrackingRunningStatus, OnVisionTrackingRunningStatus, this);
            mController.RemoveListener(BRIRERELKeys.BRIRERELVisionHumanDetectionRunningStatus, OnVisionHumanDetectionRunningStatu, this);
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobotIsConnect, this);
            
            if(ConfigurationManager.GetValue<int>("SinglePlayerConfigurationData", "JudgeConfiguration","BloodCalcEnable","value") == 1)
                EventMachine.SendEvent(CommonEventID.Event_RobotLockHP,false);
            
            mController.SendDetectionEnable(BRIRERELDetectionType.Off);
        }

        /// <summary>
        /// At most one logic object is created, and the new GameObject with this component runs
        /// Start itself.
        /// </summary>
        public static void Open()
        {
            //if has open ,return
            if (FindObjectOfType<VisionFollow>() != null) return;
            new GameObject("VisionFollowLogic", typeof(VisionFollow));
        }

        public static void Close()
        {
            //if havent open ,return
            if (FindObjectOfType<VisionFollow>() == null) return;

            VisionFollow[] vis = FindObjectsOfType<VisionFollow>();

            for (int i = vis.Length - 1; i >= 0; i--)
            {
                Destroy(vis[i].gameObject);
            }
        }

        void OnConfirmAutoFollow(params object[] args)
        {
            // args[1] is an action code: 1 sends the point in args[0] as the tracking target, 2
            // confirms the human target and 3 rejects it. 0 and any other value do nothing.
            switch ((int)args[1])
            {
                case 0:
                    break;
                case 1:
                    mController.SendAutoFollowTracking((Vector2)args[0]);
                    break;
                case 2:
                    mController.SendUserConfirmAutoAim(BRIRERELDetectionType.HumanTracking, true);
                    break;
                case 3:
                    mController.SendUserConfirmAutoAim(BRIRERELDetectionType.HumanTracking, false);
                    break;
            }
        }

        void OnVisionTrackingRunningStatus(params object[] args)
        {
            mTrackingRect = (List<BRIRERELVisionRect>) args[0];
            // Rects are forwarded on every report, before the early return for an unchanged
            // status.
            SendVisionRect2UI();

            // mCurrState starts at the enum's default value, so a first report with that status
            // also returns here.
            if ((BRIRERELVisionRunningStatus)args[1] == mCurrState) return;
            mCurrState = (BRIRERELVisionRunningStatus)args[1];
            
            // A nonzero args[2] reports a failure and returns to Search. The switch below can
            // still move the state again, so Running with an error ends in Follow.
            if((int)args[2] != 0)
            {
                EventMachine.SendEvent(SPEventID.Event_RobotPickUpTrackingTargetFaile);
                mStateMachine.ChangeState(State.Search);
            }

            // Statuses other than these three leave the state machine as it is.
            switch (mCurrState)
            {
                case BRIRERELVisionRunningStatus.Initializing:
                    mStateMachine.ChangeState(State.Search);
                    break;
                case BRIRERELVisionRunningStatus.WaitingConfirm:
                    mStateMachine.ChangeState(State.Lock);
                    break;
                case BRIRERELVisionRunningStatus.Running:
                    mStateMachine.ChangeState(State.Follow);
                    break;
            }
        }

        void OnVisionHumanDetectionRunningStatu(params object[] args)
        {
            mDetectionRect = (List<BRIRERELVisionRect>) args[0];
            SendVisionRect2UI();
        }

        void SendVisionRect2UI()
        {
            // An empty tracking list gets one default rect so that index 0 exists.
            if (mTrackingRect.Count == 0)
            {
                mTrackingRect.Add(new BRIRERELVisionRect());
            }
            
            float trackArea = mTrackingRect[0].Height * mTrackingRect[0].Width;
            for (int i = mDetectionRect.Count - 1; i >= 0; i--)
            {
                // Detection rects covering at least half the tracking area are dropped, so a
                // tracked person is not drawn twice. For example, a 0.4 by 0.4 tracking rect
                // centred at 0.5,0.5 and a same-size detection rect centred at 0.6,0.5 overlap by
                // 0.3 * 0.4 = 0.12. That is above 0.08, so the detection rect is removed.
                if (IntersectionRegionArea(mTrackingRect[0], mDetectionRect[i]) >= trackArea * 0.5f)
                {
                    mDetectionRect.Remove(mDetectionRect[i]);
                }
            }

            mVisionRects.Clear();
            mVisionRects.AddRange(mTrackingRect);
            mVisionRects.AddRange(mDetectionRect);
            EventMachine.SendEvent(CommonEventID.Event_UIView_Drawrect, mVisionRects);
        }

        /// <summary>
        /// Rects are centred at X, Y. The overlap box runs from the larger left and top edges to
        /// the smaller right and bottom edges. When that box is empty the result is zero or
        /// negative, so it never passes a positive threshold.
        /// </summary>
        float IntersectionRegionArea(BRIRERELVisionRect rectA, BRIRERELVisionRect rectB)
        {
            Vector2 lt;
            lt.x = Mathf.Max(rectA.X - rectA.Width * 0.5f,rectB.X - rectB.Width * 0.5f);
            lt.y = Mathf.Max(rectA.Y - rectA.Height * 0.5f,rectB.Y - rectB.Height * 0.5f);

            Vector2 rb;
            rb.x = Mathf.Min(rectA.X + rectA.Width * 0.5f,rectB.X + rectB.Width * 0.5f);
            rb.y = Mathf.Min(rectA.Y + rectA.Height * 0.5f,rectB.Y + rectB.Height * 0.5f);

            if (lt.x < rb.x && lt.y < rb.y)
            {
                return (rb.x - lt.x) * (rb.y - lt.y);
            }
            else
            {
                return -Mathf.Abs((rb.x - lt.x) * (rb.y - lt.y));
            }
        }

        private void OnRobotIsConnect(params object[] args)
        {
            // Any connection-status event asks for auto-follow to be closed.
            EventMachine.SendEvent(SPEventID.Event_CloseAutoFollow);
        }

        #region FSM

            protected StateMachine<VisionFollow> mStateMachine;
    
            class StateSearch : State<VisionFollow>
            {
                public override void Enter(VisionFollow root)
                {
                    EventMachine.SendEvent(SPEventID.Event_RobotAutoFollowStateChange, 1);
                }
            }
    
            class StateLock : State<VisionFollow>
            {
                public override void Enter(VisionFollow root)
                {
                    EventMachine.SendEvent(SPEventID.Event_RobotAutoFollowStateChange, 2);
                }
            }
    
            class StateFollow : State<VisionFollow>
            {
                public override void Enter(VisionFollow root)
                {
                    EventMachine.SendEvent(SPEventID.Event_RobotAutoFollowStateChange, 3);
                    // Clearing here means the next tracking report draws only the tracking rect,
                    // unless a detection report arrives first.
                    root.mDetectionRect.Clear();
                }
            }
    
            BRIRERELVisionRunningStatus mCurrState;
    
            /// <summary>
            /// Registers one state instance per State value and makes Search current.
            /// </summary>
            protected virtual void RegisterStates()
            {
                mStateMachine = new StateMachine<VisionFollow>(this);
                mStateMachine.Add(State.Search, new StateSearch());
                mStateMachine.Add(State.Lock, new StateLock());
                mStateMachine.Add(State.Follow, new StateFollow());
                mStateMachine.SetCurrentState(State.Search);
            }

        #endregion
    }
}
