/*
 * Runs a single-player session as a state machine on top of a robot controller. start opens the
 * module's UI view and registers five state objects, beginning at Initialize. update drives the
 * machine, and stop switches to None, closes the view and deletes the module's cache data.
 * Initialize obtains and connects the controller, Ready pushes configuration and reports the
 * connection state, and Play wires UI events, robot listeners and setting listeners together. In
 * Play, robot data is relayed to the UI as events and UI commands are relayed to the controller
 * until the UI end event moves the machine to End.
 */
using Base.CONTROL;
using Base.TOOL;
using System;
using System.Collections.Generic;
using COMMON;
using BRIREREL;
using LOGIC;
using UnityEngine;

namespace Module.SinglePlayer.System
{
    using InfoShow = COMMON.InfoShow;
    /// <summary>
    /// The owner must call start before update or stop, because mStateMachine is only created in
    /// start and both of those methods use it.
    /// </summary>
    public class SystemSinglePlayer : ISystem
    {
        // 枚举状态
        private enum State
        {
            /// <summary>
            /// Keys for the state objects added in RegisterStates, one object per value.
            /// </summary>
            Initialize,
            Ready,
            Play,
            End,
            /// <summary>
            /// None maps to a state with no overrides and is used by stop as the resting state.
            /// </summary>
            None
        }

        /// <summary>
        /// Fixed at construction: UnReal when GlobeValue.IsSimulator is true, Real otherwise.
        /// StateInitialize hands it to ControllerFactory to pick the controller.
        /// </summary>
        private ConnectMode mode = GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real;

        // 维护的状态机
        protected StateMachine<SystemSinglePlayer> mStateMachine;

        // 数据管理类
        private Data mCacheData = DataPool.CreateChildData("SinglePlayerModul", 0);

        // 控制系统
        protected IControl mController;

        // 系统初始化方法
        public void start()
        {
            // 设置提示内容ID
            Loading.SetTipInfo(ModuleType.MT_SinglePlayer);



            // 开启单机玩法模块
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_SinglePlayer);

            // 注册状态机
            mStateMachine = new StateMachine<SystemSinglePlayer>(this);

            // 注册各个状态
            RegisterStates();
        }

        // 系统更新方法
        public void update()
        {
            // 更新状态机
            mStateMachine.Update();
        }

        // 系统结束方法
        public void stop()
        {
            // 设置状态机为结束状态
            mStateMachine.ChangeState(State.None);

            // 关闭单机玩法模块
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_SinglePlayer);

            //删除数据
            DataPool.DeleteChild(mCacheData);
        }

        // 注册状态
        protected virtual void RegisterStates()
        {
            // Each state object is created once here and stored by the machine, so fields such as
            // StatePlay's HP values persist if a state is entered again.
            mStateMachine.Add(State.Initialize, new StateInitialize());
            mStateMachine.Add(State.Ready, new StateReady());
            mStateMachine.Add(State.Play, new StatePlay());
            mStateMachine.Add(State.End, new StateEnd());
            mStateMachine.Add(State.None, new StateNone());
            // The machine starts at Initialize, which creates the controller that every later
            // state reads through root.mController.
            mStateMachine.SetCurrentState(State.Initialize);
        }

        /********************************************************************************************************************/

        // 初始化状态
        private class StateInitialize : State<SystemSinglePlayer>
        {
            /// <summary>
            /// The progress bar is set to 1 and the controller is created before anything else can
            /// touch it.
            /// </summary>
            public override void Enter(SystemSinglePlayer root)
            {
                // 设置进度条
                Loading.SetValue(1);
                // mController is assigned only here, so Ready and Play depend on Initialize having
                // run first.
                root.mController = ControllerFactory.GetControl(root.mode);

                // The connection is requested but not awaited; Ready later checks IsConnect to
                // decide which statistic and prompt to use.
                root.mController.CreateConnect("VirtualRobot", "Unreal Tournament");
            }

            /// <summary>
            /// Initialize does no waiting and hands over to Ready on its first Execute.
            /// </summary>
            public override void Execute(SystemSinglePlayer root)
            {
                // 切换到准备阶段
                root.mStateMachine.ChangeState(State.Ready);
            }
        }

        // 准备阶段
        private class StateReady : State<SystemSinglePlayer>
        {
            // 倒计时数据管理类
            private Data mTimmerData;
            /// <summary>
            /// Broadcasts the Ready event, pushes initial judge and display settings to the UI,
            /// then sends configuration to the robot.
            /// </summary>
            public override void Enter(SystemSinglePlayer root)
            {
                // Creates a child data entry named ReadyTimmer under the module cache with an
                // initial value of 2f.
                mTimmerData = root.mCacheData.CreatChildData("ReadyTimmer", 2f);
                EventMachine.SendEvent(SPEventID.Event_StateReady);

                // BloodCalcEnable is read as an int from the judge configuration and forwarded
                // unchanged; Play relays later changes through OnBloodEnable.
                int valueBool = ConfigurationManager.GetValue<int>("SinglePlayerConfigurationData", "JudgeConfiguration", "BloodCalcEnable", "value");
                EventMachine.SendEvent(SPEventID.Event_BloodEnable, valueBool);

                // The AssistedDriving display setting gets the same treatment, with
                // OnAssistedDrivingEnable relaying later changes in Play.
                bool assisted = SettingManager.GetValue<bool>("Display", "AssistedDriving");
                EventMachine.SendEvent(SPEventID.Event_AssistedDrivingEnable, assisted);

                // The connection result only selects a statistic and whether to show a prompt;
                // Ready moves on to Play either way.
                if(root.mController.IsConnect())
                {
                    StatisticManager.Count(StatisticType.SinglePlayerConnected);
                }
                else
                {
                    // The prompt joins two localized strings with a newline, and its action opens
                    // the robot connection view so the user can connect.
                    InfoShow.ShowSelectPrompt(Languages.GetTextByKey("single_device_not_connect") + "\n" + Languages.GetTextByKey("setting_connect_desc"), () =>
                    {
                        EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_RMConnection);
                    }, actionText: Languages.GetTextByKey("common_popup_normal"), title: "");
                    // Counted after the prompt is shown, mirroring the connected branch's count.
                    StatisticManager.Count(StatisticType.SinglePlayerNotConnected);
                }

                //发送裁判系统配置文件
                Debug.Log("下发配置表");
                // The whole single-player configuration table is sent, and the callback ignores
                // whether the robot accepted it.
                root.mController.SendJudgeConfiguration(ConfigurationManager.GetConfigurationTable(ConfigurationType.SinglePlayer),value => {/*不管是否成功我都过*/ });
                // Tells the controller the app is on the single-player page in the gaming scene.
                root.mController.SendCurrState(BRIRERELAppPage.SinglePlayer, BRIRERELAppScene.Gaming);
            }

            /// <summary>
            /// Ready also hands over immediately, switching to Play on its first Execute.
            /// </summary>
            public override void Execute(SystemSinglePlayer root)
            {
                // 切换到单机阶段
                root.mStateMachine.ChangeState(State.Play);
            }
        }

        // 单机阶段
        private class StatePlay : State<SystemSinglePlayer>
        {
            /// <summary>
            /// Both HP values start at 1200 until the robot reports real values through the HP
            /// listeners or the requests made in Enter.
            /// </summary>
            private int mLive = 1200;
            private int mMaxLive = 1200;

            /// <summary>
            /// Cached in Enter because the event and listener callbacks receive only args, not the
            /// root system.
            /// </summary>
            private SystemSinglePlayer mRoot;
            // 是否开镜
            private Data mCameraDigitalZoomData;
            // 是否开火
            bool mIsFire = false;

            /// <summary>
            /// Enter and Exit are paired: every UI event, controller listener and setting listener
            /// registered here is removed in Exit with the same handler, so re-entering Play does
            /// not subscribe twice.
            /// </summary>
            public override void Enter(SystemSinglePlayer root)
            {
                mRoot = root;

                EventMachine.SendEvent(SPEventID.Event_StatePlay);

                // Runs the connect handler once with the current state, so an already connected
                // robot is unlocked and configured without waiting for a connection event.
                OnRobotConnect(root.mController.IsConnect());

                // 监听UI事件
                EventMachine.Register(SPEventID.Event_UIControl, OnControl);
                // These UI events carry their values in args and are cast in the handlers, so
                // senders must pass the types cast there.
                EventMachine.Register(SPEventID.Event_UIVisionDistance, OnVisionDistance);
                EventMachine.Register(SPEventID.Event_UIEnd, OnEnd);
                // A revive event from the UI is answered by putting the robot into the
                // ReviveWithWudi state.
                EventMachine.Register(SPEventID.Event_RobotRevied, OnRobotRevied);

                EventMachine.Register(SPEventID.Event_UI2RobotCameraDigitalZoom, OnRobotCameraDigitalZoom);
                EventMachine.Register(SPEventID.Event_UI2RobotCameraMode, OnSetCameraMode);

                EventMachine.Register(SPEventID.Event_UI2RobotCustomSkill, OnCustomSkill);

                EventMachine.Register(SPEventID.Event_UI2RobotControlClaw, OnControlClaw);
                EventMachine.Register(SPEventID.Event_UI2Pause, OnPause);

                EventMachine.Register(SPEventID.Event_UI2AutoFollow, OnAutoFollow);

                // 监听机器人事件
                root.mController.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobotConnect, this);
                // Controller listeners are registered with this state as owner, and Exit removes
                // them with the same key, handler and owner.
                root.mController.AddListener(BRIRERELKeys.BRIRERELArmorUnderAttack, OnSendArmorUnderAttack, this);
                root.mController.AddListener(BRIRERELKeys.BRIRERELRobomasterWaterGunShootFrequency, OnGunFire, this);

                //注册红外线检测，以击打装甲板触发，红外线模拟
                root.mController.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemUnderAbilitiesAttack, OnRobotInfraredRayHited, this);
            
                //血量监听
                root.mController.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemCurrentHP, OnRobomasterSystemCurrentHP, this);
                // Total HP feeds MaxLive, which re-sends the HP change event with the current
                // values.
                root.mController.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemTotalHP, OnRobomasterSystemTotalHP, this);
                root.mController.AddListener(BRIRERELKeys.BRIRERELCameraDigitalZoomFactor,OnRobotCameraDigitalZoomChange,this);

                //激光坐标
                root.mController.AddListener(BRIRERELKeys.BRIRERELVisionLaserPosition, OnRobotLaserPositionUpdate, this);

                // 监听自定义技能状态更新
                root.mController.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemScratchState, OnCustomSkillStateUpdate, this);
                
                // Claw connection changes are re-broadcast as a common event for the UI.
                root.mController.AddListener(BRIRERELKeys.BRIRERELRobomasterClawConnection, OnRobomasterClawConnection, this);
            
                //监听视觉识别框数据
                root.mController.AddListener(BRIRERELKeys.BRIRERELVisionMarkerRunningStatus, OnVisionMarkerRunningStatus, this);

                //监听增益效果
                root.mController.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemBuffs, OnRobotBuffActive, this);

                //请求血量
                root.mController.GetAvailableValue(BRIRERELKeys.BRIRERELRobomasterSystemCurrentHP, OnRobomasterSystemCurrentHP);
                // Both HP values are requested immediately with the same handlers as the
                // listeners, so the UI shows real HP before any change arrives.
                root.mController.GetAvailableValue(BRIRERELKeys.BRIRERELRobomasterSystemTotalHP, OnRobomasterSystemTotalHP);

                // 云台设定
                root.mController.GimbalControlMode = SettingManager.GetValue<int>("Control", "Controller");

                // 默认数字变焦
                root.mController.SendCameraDigitalZoom(100, false);

                // 解锁控制
                root.mController.ControlLock = false;
                // Control and gun are unlocked here and locked again in Exit, so input reaches the
                // robot only while Play is current.
                root.mController.GunLock = false;
                //云台状态解锁
                root.mController.SendSystemSafeMode(BRIRERELSystemSafeMode.ShootNoRestriction);

                //初始状态不开启任何视觉算法
                root.mController.SendDetectionEnable(BRIRERELDetectionType.Off);

                //监听枪口类型
                ConfigurationManager.GetSettingData("SinglePlayerConfigurationData", "JudgeConfiguration", "Gun", "value").StartListener(OnControlGunype);
                
                //监听扣血模式
                ConfigurationManager.GetSettingData("SinglePlayerConfigurationData", "JudgeConfiguration", "BloodCalcEnable", "value").StartListener(OnBloodEnable);

                //监听热量增益倍数
                ConfigurationManager.GetSettingData("SinglePlayerConfigurationData", "JudgeConfiguration", "OverheatIncrease", "value").StartListener(OnOverheatIncrease);

                //监听控制方式
                SettingManager.GetSettingData("Control", "Controller").StartListener(OnControlGimbalTypeChange);

                //监听机器人颜色修改
                SettingManager.GetSettingData("Display", "RobotColor").StartListener(OnLightColorChange);

                //开启制导
                SettingManager.GetSettingData("Display", "AssistedDriving").StartListener(OnAssistedDrivingEnable);

                // The frame rate is set to 60 while in Play; Exit does not change it.
                Application.targetFrameRate = 60;

            }

            /// <summary>
            /// Undoes Enter in the same groups and then returns the robot to a locked, zoom-reset,
            /// detection-off state.
            /// </summary>
            public override void Exit(SystemSinglePlayer root)
            {
                // 取消监听UI事件
                EventMachine.Unregister(SPEventID.Event_UIControl, OnControl);
                EventMachine.Unregister(SPEventID.Event_UIVisionDistance, OnVisionDistance);
                EventMachine.Unregister(SPEventID.Event_UIEnd, OnEnd);
                EventMachine.Unregister(SPEventID.Event_RobotRevied, OnRobotRevied);

                EventMachine.Unregister(SPEventID.Event_UI2RobotCameraDigitalZoom, OnRobotCameraDigitalZoom);
                EventMachine.Unregister(SPEventID.Event_UI2RobotCameraMode, OnSetCameraMode);
                EventMachine.Unregister(SPEventID.Event_UI2RobotCustomSkill, OnCustomSkill);

                EventMachine.Unregister(SPEventID.Event_UI2RobotControlClaw, OnControlClaw);
                EventMachine.Unregister(SPEventID.Event_UI2Pause, OnPause);
                EventMachine.Unregister(SPEventID.Event_UI2AutoFollow, OnAutoFollow);

                // 取消监听机器人事件
                root.mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobotConnect, this);
                root.mController.RemoveListener(BRIRERELKeys.BRIRERELArmorUnderAttack, OnSendArmorUnderAttack, this);
                root.mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterWaterGunShootFrequency, OnGunFire, this);

                //注销红外线检测
                root.mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemUnderAbilitiesAttack, OnRobotInfraredRayHited, this);
            
                //取消血量监听
                root.mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemCurrentHP, OnRobomasterSystemCurrentHP, this);
                root.mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemTotalHP, OnRobomasterSystemTotalHP, this);
                root.mController.RemoveListener(BRIRERELKeys.BRIRERELCameraDigitalZoomFactor,OnRobotCameraDigitalZoomChange,this);
            
                //激光坐标
                root.mController.RemoveListener(BRIRERELKeys.BRIRERELVisionLaserPosition, OnRobotLaserPositionUpdate, this);

                // 取消监听自定义技能状态更新
                root.mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemScratchState, OnCustomSkillStateUpdate, this);
                root.mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterClawConnection, OnRobomasterClawConnection, this);
            
                //取消监听视觉识别框数据
                root.mController.RemoveListener(BRIRERELKeys.BRIRERELVisionMarkerRunningStatus, OnVisionMarkerRunningStatus, this);
            
                //取消监听增益效果
                root.mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemBuffs, OnRobotBuffActive, this);
            
                // 还原默认镜头
                root.mController.SendCameraDigitalZoom(100, false);

                // 上锁控制镜头和炮台
                root.mController.ControlLock = true;
                // With both locks set and ShootForbidden sent, the robot stays inert after leaving
                // Play.
                root.mController.GunLock = true;
                
                //云台状态上锁
                root.mController.SendSystemSafeMode(BRIRERELSystemSafeMode.ShootForbidden);
                
                //关闭所有视觉算法
                root.mController.SendDetectionEnable(BRIRERELDetectionType.Off);
                
                
                // Setting listeners are stopped with the same handlers passed to StartListener in
                // Enter.
                ConfigurationManager.GetSettingData("SinglePlayerConfigurationData", "JudgeConfiguration", "Gun", "value").StopListener(OnControlGunype);
                ConfigurationManager.GetSettingData("SinglePlayerConfigurationData", "JudgeConfiguration", "BloodCalcEnable", "value").StopListener(OnBloodEnable);
                ConfigurationManager.GetSettingData("SinglePlayerConfigurationData", "JudgeConfiguration", "OverheatIncrease", "value").StopListener(OnOverheatIncrease);
                SettingManager.GetSettingData("Control", "Controller").StopListener(OnControlGimbalTypeChange);
                SettingManager.GetSettingData("Display", "RobotColor").StopListener(OnLightColorChange);
                SettingManager.GetSettingData("Display", "AssistedDriving").StopListener(OnAssistedDrivingEnable);
            }

            /// <summary>
            /// The setting value is unboxed as an int and becomes the controller's gimbal control
            /// mode.
            /// </summary>
            private void OnControlGimbalTypeChange(object type)
            {
                mRoot.mController.GimbalControlMode = (int)type;
            }

            /// <summary>
            /// The setting stores the colour as a string, which MathHelpers.String2Color converts
            /// before sending.
            /// </summary>
            private void OnLightColorChange(object colstr)
            {
                mRoot.mController.SendRobotColor(MathHelpers.String2Color((string)colstr));
            }
            
            /// <summary>
            /// The gun value itself is ignored: the whole configuration table is read again and
            /// re-sent, followed by the page and scene state.
            /// </summary>
            private void OnControlGunype(object type)
            {
                mRoot.mController.SendJudgeConfiguration(ConfigurationManager.GetConfigurationTable(ConfigurationType.SinglePlayer),
                    value => {/*不管是否成功我都过*/});
                mRoot.mController.SendCurrState(BRIRERELAppPage.SinglePlayer, BRIRERELAppScene.Gaming);
            }

            /// <summary>
            /// Forwards the new BloodCalcEnable value to the UI, the same event Ready sent with the
            /// initial value.
            /// </summary>
            private void OnBloodEnable(object type)
            {
                EventMachine.SendEvent(SPEventID.Event_BloodEnable, type);
            }

            /// <summary>
            /// Re-sends the full configuration table so the new heat multiplier takes effect,
            /// without re-sending the page state.
            /// </summary>
            private void OnOverheatIncrease(object type)
            {
                Debug.Log("OverheatIncrease");
                mRoot.mController.SendJudgeConfiguration(ConfigurationManager.GetConfigurationTable(ConfigurationType.SinglePlayer),
                    value => {/*不管是否成功我都过*/});
            }

            /// <summary>
            /// Relays the new AssistedDriving value to the UI with the event Ready used initially.
            /// </summary>
            private void OnAssistedDrivingEnable(object type)
            {
                Debug.Log("OnAssistedDrivingEnable");
                EventMachine.SendEvent(SPEventID.Event_AssistedDrivingEnable, type);
            }

            // 接收游戏UI发送的事件
            private void OnControl(params object[] args)
            {
                // The state is kept in mIsFire; true sends 1 and false sends 0 as the first fire
                // argument, with 0 as the second.
                mIsFire = (bool)args[0];
                // 发送开火指令
                mRoot.mController.SendFire(mIsFire ? 1 : 0, 0);
            }

            // 接收游戏UI发送的事件
            private void OnVisionDistance(params object[] args)
            {
                // 发送视觉跟踪距离
                mRoot.mController.SendVisionTrackingDistance((float)args[0]);
            }


            // 接收游戏UI发送的事件
            private void OnEnd(params object[] args)
            {
                // 进入结束阶段
                mRoot.mStateMachine.ChangeState(State.End);
            }

            // 接收游戏UI发送的事件
            private void OnSetCameraMode(params object[] args)
            {
                // The UI sends the camera mode as an int, which is cast to CameraMode and applied
                // to the VirtualCamera singleton.
                int mode = (int)args[0];
                VirtualCamera.Instance.Mode = (CameraMode)mode;
            }

            // 接收游戏UI发送的事件
            private void OnCustomSkill(params object[] args)
            {
                // args[0] chooses between starting and stopping the custom skill, and args[1] is
                // the callback passed through to the controller.
                bool skill = (bool)args[0];
                // The cast fails unless the UI passes an Action<bool> as the second argument.
                Action<bool> cb = (Action<bool>) args[1];
                if (skill)  mRoot.mController.SendCustomSkill(cb); else
                    mRoot.mController.StopCustomSkill(cb);
            }

            // 接收游戏UI发送的事件
            private void OnControlClaw(params object[] args)
            {
                // Both claw arguments must be boxed floats, in the order the controller expects.
                mRoot.mController.SendControlClaw((float)args[0], (float)args[1]);
            }

            // 接收游戏UI发送的事件
            private void OnPause(params object[] args)
            {
                // 暂停解锁
                mRoot.mController.ControlLock = (bool)args[0];
            }

            //接收机器人发送的增益效果
            private void OnRobotBuffActive(params object[] args)
            {
                // The robot sends sender, buff, skill source and active flag, in that order.
                int senderID = (int) args[0];
                int buffID = (int) args[1];
                int fromSkill = (int) args[2];
                bool isActive = (bool) args[3];
                Debug.LogWarning("single -----> OnRobotBuffActive: senderID:"+senderID+",buffID:"+buffID+",fromSkill:"+fromSkill+",isActive:"+isActive);
                
                // The event order is buff, active flag, sender; fromSkill is only logged.
                EventMachine.SendEvent(SPEventID.Event_RobotBuff, buffID, isActive, senderID);
            }
            
            // 游戏机器人机械爪连接改变后发送的事件
            private void OnRobomasterClawConnection(params object[] args)
            {
                // Only the connected flag is forwarded.
                bool isConnected = (bool) args[0];
                EventMachine.SendEvent(CommonEventID.Event_RobotClawConnect, isConnected);
            }

            /// <summary>
            /// 开启视觉跟随
            /// </summary>
            /// <param name="args"></param>
            private void OnAutoFollow(params object[] args)
            {
                // True opens vision follow and false closes it.
                bool followAction = (bool) args[0];
                if (followAction)
                {
                    // 开启视觉跟随
                    VisionFollow.Open();
                }
                else
                {
                    // 关闭视觉跟随
                    VisionFollow.Close();
                }
            }

            /// <summary>
            /// 设置数字变焦
            /// </summary>
            /// <param name="args"></param>
            public void OnRobotCameraDigitalZoom(params object[] args)
            {
                // Zoom from the UI is sent with true as the second argument, while Enter and Exit
                // reset to 100 with false.
                int value = (int)args[0];
                mRoot.mController.SendCameraDigitalZoom(value, true);
            }

            #region Game_Message
            // 接收游戏机器人发送的事件
            private void OnRobotConnect(params object[] args)
            {

                // Only a true value triggers unlock, config resend, page state and revive; a
                // disconnect does nothing here.
                bool isConnect = (bool) args[0];
                if(isConnect)//连接成功
                {
                    //解锁
                    mRoot.mController.SendSystemSafeMode(BRIRERELSystemSafeMode.ShootNoRestriction);
                    mRoot.mController.SendJudgeConfiguration(ConfigurationManager.GetConfigurationTable(ConfigurationType.SinglePlayer),
                        value => {/*不管是否成功我都过*/});
                    mRoot.mController.SendCurrState(BRIRERELAppPage.SinglePlayer, BRIRERELAppScene.Gaming);

                    // Revive is sent last, after the robot has been unlocked and configured.
                    mRoot.mController.SetRobotState(RobotState.Revive);
                }
                
            }

            // 接收游戏机器人发送的事件
            private void OnSendArmorUnderAttack(params object[] args)
            {
                // The robot sends armor, state and hp, but only armor and state are forwarded in
                // the hit event.
                int armor = (int)args[0];
                int state = (int)args[1];
                int hp = (int)args[2];

                EventMachine.SendEvent(CommonEventID.Event_RobotBeHited, armor, state);
            }

            //红外线检测接口，发送到客户端，触发击打装甲板
            public void OnRobotInfraredRayHited(params object[] args)
            {
                // All three values, including hp, are forwarded for infrared hits.
                int armor = (int) args[0];
                int state = (int) args[1];
                int hp = (int) args[2];
                
                EventMachine.SendEvent(CommonEventID.Event_RobotInfraredRayHited,armor, state, hp);
            }

            //血量监测
            public void OnRobomasterSystemCurrentHP(params object[] args)
            {
                // The value arrives as a boxed float, so it is unboxed as float and truncated:
                // 850.7f becomes 850. The Live setter then caps it at mMaxLive.
                Live = (int)(float)args[0];
                Debug.Log("设置血量:" + Live);
            }
            //血量上限监测
            public void OnRobomasterSystemTotalHP(params object[] args)
            {
                // Truncated the same way. Unlike Live, this setter does not cap mLive, so both
                // values are re-sent as they stand.
                MaxLive = (int)(float)args[0];
                
            }

            private void OnRobotCameraDigitalZoomChange(params object[] args)
            {
                // The zoom factor must be a boxed int, which is forwarded for the UI.
                EventMachine.SendEvent(CommonEventID.Event_RobotCameraDigitalZoom, (int) args[0]);
            }

            private void OnRobotLaserPositionUpdate(params object[] args)
            {
                // The laser position arrives as a Vector2 and is forwarded unchanged.
                EventMachine.SendEvent(CommonEventID.Event_RobotLaserPosition, (Vector2) args[0]);
            }

            // 接收游戏机器人发送的事件
            public void OnGunFire(params object[] args)
            {
                // The shot frequency value from the robot is forwarded as the fire event.
                EventMachine.SendEvent(CommonEventID.Event_RobotFire, (int) args[0]);
            }
            
            // 接收游戏机器人发送的事件
            public void OnRobotRevied(params object[] args)
            {                
                //复活无敌 
                mRoot.mController.SetRobotState(RobotState.ReviveWithWudi);
            }
            
            // 自定义技能状态更新
            private void OnCustomSkillStateUpdate(params object[] args)
            {
                // The scratch state and two strings are forwarded in the same order they arrive.
                BRIRERELScratchState state = (BRIRERELScratchState) args[0];
                String currentSD = (String) args[1];
                String currentBuf = (String) args[2];
                EventMachine.SendEvent(CommonEventID.Event_RobotCustomSkill, state, currentSD, currentBuf);
            }
            #endregion

            /// <summary>
            /// The same rectangle list is sent to both the debug view and the marker drawing view.
            /// </summary>
            private void OnVisionMarkerRunningStatus(params object[] args)
            {
                // 发送视觉识别框事件
                var rectlist = (List<BRIRERELVisionRect>)args[0];
                EventMachine.SendEvent(CommonEventID.Event_UIView_MarkerDebugrect, rectlist);
                EventMachine.SendEvent(CommonEventID.Event_UIView_DrawMarkerRect, rectlist);
            }
            /// <summary>
            /// Every write sends the HP change event as floats, so UI listeners read floats, not
            /// ints.
            /// </summary>
            private int Live
            {
                get => mLive;
                set
                {
                    // Values above the maximum are capped: with mMaxLive 1200, a value of 1500
                    // stores 1200, while 300 stores 300.
                    mLive = Mathf.Min(value, mMaxLive);
                    // 发送血量的事件
                    EventMachine.SendEvent(CommonEventID.Event_RobotHPChange, (float) mLive, (float) mMaxLive);
                }
            }

            /// <summary>
            /// Setting the maximum re-sends the HP event so the UI can recompute the ratio.
            /// </summary>
            private int MaxLive
            {
                get => mMaxLive;

                set
                {
                    // Stored without capping or checking against the current HP.
                    mMaxLive = value;
                    EventMachine.SendEvent(CommonEventID.Event_RobotHPChange, (float) mLive, (float) mMaxLive);
                }
            }
        }

        // 结束阶段
        private class StateEnd : State<SystemSinglePlayer>
        {
            /// <summary>
            /// End only announces a return to the menu and has no Execute, so the machine stays in
            /// End until something else changes the state.
            /// </summary>
            public override void Enter(SystemSinglePlayer root)
            {
                EventMachine.SendEvent(CommonEventID.Event_Logic_EnterMenu);
            }
        }

        // none阶段
        private class StateNone : State<SystemSinglePlayer>
        {
        }
    }
}
