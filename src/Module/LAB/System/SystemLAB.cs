/*
 * Runs the LAB module while it is active. start opens the LAB view, reports the Lab/Coding page to
 * a controller picked for simulator or real mode, initialises virtual controls, forces 60 fps and
 * hooks network reachability; stop reverses the view, frame rate and reachability steps. A
 * two-state machine stays in Initialize, handling close-lab and delete-scratch events, until close
 * moves it to End, whose Enter sends the app back to the menu. start must run before update or
 * stop, since both rely on fields it sets.
 */
using Base.TOOL;
using Base.CONTROL;
using Base.AppService;
using COMMON;
using UnityEngine;
using BRIREREL;
using UnityEngine.UI;


namespace Module.LAB.System
{
    public class SystemLAB : LOGIC.ISystem
    {
        enum State
        {
            Initialize = 0,
            End,
        }

        /// <summary>
        /// Handlers are registered in Enter and removed in Exit, so close and delete events are
        /// acted on only while this state is active.
        /// </summary>
        class StateInitialize : State<SystemLAB>
        {
            SystemLAB mRoot;
            public override void Enter(SystemLAB root)
            {
                mRoot = root;
                EventMachine.Register(LABEventID.Event_UICloseLab, OnEnd);
                EventMachine.Register(LABEventID.Event_DeleteScratch, OnDeleteScratch);
            }

            public override void Execute(SystemLAB root)
            {

            }

            public override void Exit(SystemLAB root)
            {
                EventMachine.Unregister(LABEventID.Event_UICloseLab, OnEnd);
                EventMachine.Unregister(LABEventID.Event_DeleteScratch, OnDeleteScratch);
            }

            void OnEnd(params object[] args)
            {
                mRoot.mStateMachine.ChangeState(State.End);
            }
            /// <summary>
            /// args[0] must be the scratch guid and args[1] its sign, both strings; fewer args or
            /// other types throw before any delete command is sent.
            /// </summary>
            void OnDeleteScratch(params object[] args)
            {
                BRIRERELControlScratchParamValue value = new BRIRERELControlScratchParamValue();
                value.type = BRIRERELControlScratchType.Delete;
                value.guid = (string)args[0];
                value.sign = (string)args[1];
                BRIRERELCommandController.Instance().performAction(BRIRERELKeys.BRIRERELRobomasterSystemControlScratch, value, null);
            }
        }

        class StateEnd : State<SystemLAB>
        {
            public override void Enter(SystemLAB root)
            {
                EventMachine.SendEvent(CommonEventID.Event_Logic_EnterMenu);
            }
        }

        protected StateMachine<SystemLAB> mStateMachine;
        public void start()
        {
            Loading.SetTipInfo(ModuleType.MT_LAB);

            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_LAB);

            mController = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);
            mController.SendCurrState(BRIRERELAppPage.Lab, BRIRERELAppScene.Coding);

            U3DSingleton<Virtual.VirtualControlManager>.Instance.Init();

            // The machine must exist before RegisterStates, which adds states to it, and before
            // update, which would otherwise dereference null.
            mStateMachine = new StateMachine<SystemLAB>(this);
            RegisterStates();

            // Saved so stop can put back whatever rate was in force before LAB opened.
            _framerate = Application.targetFrameRate;
            Application.targetFrameRate = 60;

            BRIRERELNetworkManager.DefaultManager().OnReachabilityChanged += OnReachabilityChanged;
            // Called once directly so the token check also runs at start when the network is
            // already reachable, not only on later changes.
            OnReachabilityChanged(BRIRERELNetworkManager.DefaultManager().InternetReachable);
        }

        public void update()
        {
            mStateMachine.Update();
        }

        public void stop()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_LAB);

            Application.targetFrameRate = _framerate;

            BRIRERELNetworkManager.DefaultManager().OnReachabilityChanged -= OnReachabilityChanged;
        }

        private void OnReachabilityChanged(bool reachable)
        {
            if (reachable)
            {
                Singleton<AccountManager>.Instance.CheckIsTokenInvalid(null);
            }
        }

        /// <summary>
        /// Virtual so a subclass can register other states; an override still has to set a current
        /// state, because update drives whichever state is current.
        /// </summary>
        protected virtual void RegisterStates()
        {
            mStateMachine.Add(State.Initialize, new StateInitialize());
            mStateMachine.Add(State.End, new StateEnd());
            mStateMachine.SetCurrentState(State.Initialize);
        }

        private int _framerate;

        private IControl mController;
    }
}
