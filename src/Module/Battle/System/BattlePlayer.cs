/*
 * Ties one robot player in a networked battle to its robot controller, a physical robot or a
 * simulated one, and to the game's event bus and the Unity network sync. The owning client starts
 * it through OnStartLocalPlayer and PlayerStart. These read the local player's data, push identity
 * and HP to the server through Commands, create the controller, and in simulator mode load a
 * virtual scene and have the server spawn a virtual robot. ConfigurationRobot then waits for the
 * connection, resets the robot and wires robot callbacks and UI events. Those callbacks turn into
 * events or into Commands whose SyncVar hooks and RPCs rebroadcast player info on every client.
 * Judge-stage events move mState forward, and PlayerStop on destroy undoes the wiring for the
 * local player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using COMMON;
using Base.CONTROL;
using Base.TOOL;
using BRIREREL;
using LOGIC;

namespace Module.Battle.System
{
    /// <summary>
    /// Channel 0 is used for this behaviour's traffic, and dirty SyncVars are sent at most every
    /// 0.033 seconds, roughly thirty updates a second.
    /// </summary>
    [NetworkSettings(channel = 0, sendInterval = 0.033f)]
    public abstract class BattlePlayer : NetworkBehaviour
    {
        /// <summary>
        /// Kept in the synced int mState. This class moves it forward through CmdSetState in this
        /// order: ClientReady once the controller exists, ConfigReady when the judge configuration
        /// is accepted, BattleInfoReady when battle info is accepted, and Playing at the
        /// AdjustBattle judge stage.
        /// </summary>
        public enum state
        {
            Init = 0,
            ClientReady,
            ConfigReady,
            BattleInfoReady,
            Playing,
            Dead
        }
        /// <summary>
        /// One armor hit that waits for the HP report that follows it. OnSendArmorUnderAttack
        /// queues it, and OnRobomasterSystemCurrentHP takes it first-in first-out to credit the
        /// attacker.
        /// </summary>
        private class Attack
        {
            /// <summary>
            /// Stored and logged, but not read when damage is credited.
            /// </summary>
            public int mArmorID;
            /// <summary>
            /// Holds the negated amount the robot reported, so a reported 10 becomes -10.
            /// </summary>
            public int mValue;
            /// <summary>
            /// The attacking player's ID. It is combined with mTeamCount to find the attacker's
            /// team.
            /// </summary>
            public int mRoleID;

            public Attack(int armor, int value, int role)
            {
                mArmorID = armor;
                mValue = value;
                mRoleID = role;
            }
        }

        /// <summary>
        /// Set once in PlayerStart from mConnectMode. Every robot command and listener goes through
        /// it, so handlers assume PlayerStart has reached ControllerFactory.
        /// </summary>
        protected IControl mController;
        /// <summary>
        /// Copied from isLocalPlayer in OnStartLocalPlayer. It stays false on remote copies, so
        /// PlayerStop skips robot teardown for them.
        /// </summary>
        protected bool mIsLocal = false;

        /// <summary>
        /// Chosen once when the object is created. UnReal also makes PlayerStart load the virtual
        /// scene and spawn a simulated robot.
        /// </summary>
        private ConnectMode mConnectMode = GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real;
        
        /// <summary>
        /// Hits waiting for an HP change. Each HP change removes at most one entry, so hits that
        /// bring no HP change stay queued and pair with later changes.
        /// </summary>
        private Queue<Attack> mAttacks = new Queue<Attack>();

        /// <summary>
        /// Set on the server by CmdSetID. Clients receive it through the SetID hook, which also
        /// renames the GameObject. It stays -1 until the owner sends its ID.
        /// </summary>
        [SyncVar(hook = "SetID")]
        private int mID = -1;
        /// <summary>
        /// Combined with mID by IControl.GetTeamID to give TeamID. CreateRobot also uses it to pick
        /// a Red or Blue start point.
        /// </summary>
        [SyncVar]
        private int mTeamCount = -1;
        [SyncVar]
        private int mTeamNum = -1;
        /// <summary>
        /// Read by OnRobotInfraredRay for skill index 0. No code in this class assigns it.
        /// </summary>
        [SyncVar]
        private int mSkillAID = 1101;
        /// <summary>
        /// Read by OnRobotInfraredRay for skill index 1. No code in this class assigns it.
        /// </summary>
        [SyncVar]
        private int mSkillBID = 1102;
        /// <summary>
        /// Written by CmdSetHP on the server. The SetHP hook applies it on clients and rebroadcasts
        /// the player info.
        /// </summary>
        [SyncVar(hook = "SetHP")]
        private float mHP = -1;
        /// <summary>
        /// Starts as the configured MaxHP from PlayerStart and is later replaced by the robot's own
        /// total HP report.
        /// </summary>
        [SyncVar(hook = "SetMaxHP")]
        private float mMaxHP = -1;
        [SyncVar(hook = "SetName")]
        private string mName;
        [SyncVar(hook = "SetAvatarID")]
        private int mAvatarID = -1;
        /// <summary>
        /// Held as an int so it can be a SyncVar. Read it through the State property.
        /// </summary>
        [SyncVar]
        private int mState = (int)state.Init;

        /// <summary>
        /// Rebuilt from every BattlePlayer in the scene each time a public-screen RPC arrives, so
        /// players who joined later are found by ID.
        /// </summary>
        private List<BattlePlayer> players;

        /// <summary>
        /// Starts true, so only a change from false to true turns marker detection back on, and a
        /// first report of true does nothing extra.
        /// </summary>
        protected bool mIsConnect = true;

        /// <summary>
        /// Follows the blindness buff's active flag in OnRobotBuffActive.
        /// </summary>
        protected bool isBlind = false;

        /// <summary>
        /// Lazily loaded blindness buff ID. Zero means it has not been read from configuration yet.
        /// </summary>
        private int mBuffIDBlindness;

        //自稳云台偏移,判断自瞄中是否拨动摇杆
        private Vector2 mMouseOffset;
        /// <summary>
        /// Set when the UI switches aimbot. Cleared when stick movement builds up past 1 in
        /// OnRobotControl. It also picks the draw mode for aimbot rectangles.
        /// </summary>
        private bool mIsAutoAimed;

        /// <summary>
        /// Last HP the robot reported, used to drop repeated reports. The first report passes the
        /// check unless it equals this initial value.
        /// </summary>
        private float mOldHp = 12345;

        /// <summary>
        /// Last zoom the UI asked for. It starts at 100, the same value ConfigurationRobot and
        /// PlayerStop send to reset the camera.
        /// </summary>
        protected int mZoom = 100;

        /// <summary>
        /// Runs only on the owning client's copy of its player, so each machine sets up and drives
        /// only its own robot.
        /// </summary>
        public override void OnStartLocalPlayer()
        {
            base.OnStartLocalPlayer();
            mIsLocal = isLocalPlayer;
            EventMachine.SendEvent(BattleEventID.EventID_EnterBattle, NetworkManager.singleton.numPlayers);
            PlayerStart();
            
        }

        void Awake()
        {
            // Keeps the player alive when scenes change, so OnDestroy teardown runs only when the
            // object itself is destroyed.
            DontDestroyOnLoad(gameObject);
        }

        void OnDestroy()
        {
            // Robot teardown inside PlayerStop happens only for the local copy.
            PlayerStop();
        }

        /// <summary>
        /// The public-screen handler is registered before the data check, so it stays registered
        /// even when no LocalPlayerData exists. Every Cmd call needs the authority of the local
        /// player. MaxHP and HP both get the configured maximum, so the player starts at full HP
        /// until the robot reports its own values.
        /// </summary>
        public virtual void PlayerStart()
        {
            EventMachine.Register(BattleEventID.EventID_UI2PublicScreenInfo, OnUI2PublicScreenInfo);
            Data local = DataPool.FindChild("BattleData", "LocalPlayerData");
            if (local == null)
            {
                return;
            }

            //初始化玩家机器人数据
            CmdSetID(local.FindChild("ID").GetValue<int>());
            CmdSetTeamCount(local.FindChild("TeamCount").GetValue<int>());
            CmdSetTeamNum(local.FindChild("TeamNum").GetValue<int>());
            CmdSetName(local.FindChild("Name").GetValue<string>());
            CmdSetAvatarID(local.FindChild("AvatarID").GetValue<int>());
            CmdSetMaxHP(ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "JudgeConfiguration", "MaxHP", "value"));
            CmdSetHP(ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "JudgeConfiguration", "MaxHP", "value"));
            // Built from the same ID sent to the server. For ID 3 it gives "Robot-3", which is
            // used both as the connection name and as the virtual camera's search name.
            string robotName = "Robot-" + local.FindChild("ID").GetValue<int>();


            // The scene load runs as a coroutine, so the controller is created straight away
            // without waiting for it.
            if (mConnectMode == ConnectMode.UnReal)
            {
                //虚拟模式场景
                StartCoroutine(CreateVirtualScene(robotName));
            }

            mController = ControllerFactory.GetControl(mConnectMode);

            mController.CreateConnect(robotName, "none");

            //可连接
            CmdSetState((int)state.ClientReady);

            // The rest of the setup waits in this coroutine until the controller reports a
            // connection.
            StartCoroutine(ConfigurationRobot());
        }

        /// <summary>
        /// Polls IsConnect every 0.1 seconds with no timeout. Robot listeners and UI event handlers
        /// are registered only after the connection, so UI events sent before then are not handled
        /// here.
        /// </summary>
        private IEnumerator ConfigurationRobot()
        {
            while (!mController.IsConnect())
            {
                yield return new WaitForSeconds(0.1f);
            }

            Data local = DataPool.FindChild("BattleData", "LocalPlayerData");

            // The robot is revived and the gun unlocked, but movement stays locked until the
            // AdjustBattle judge stage sets ControlLock to false.
            mController.SetRobotState(RobotState.Revive);

            //重置摄像头镜头
            mController.SendCameraDigitalZoom(100L);
            //解除开火锁定
            mController.GunLock = false;
            //禁止控制
            mController.ControlLock = true;
            //不限制发射
            mController.SendSystemSafeMode(BRIRERELSystemSafeMode.ShootNoRestriction);
            //获取机器人血量等数值
            mController.GetAvailableValue(BRIRERELKeys.BRIRERELRobomasterSystemCurrentHP, OnRobomasterSystemCurrentHP);
            // The current and total HP are fetched once, so HP is right before any change event
            // arrives. A repeat of the same current HP is then dropped by the mOldHp check.
            mController.GetAvailableValue(BRIRERELKeys.BRIRERELRobomasterSystemTotalHP, OnRobomasterSystemTotalHP);

            // Each listener is registered with this object as owner. PlayerStop removes each one
            // with the same key, handler and owner.
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobomasterSystemConnection, this);  //机器人连接状态
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemCurrentHP, OnRobomasterSystemCurrentHP, this);  //当前血量
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemTotalHP, OnRobomasterSystemTotalHP, this);  //满血量
            mController.AddListener(BRIRERELKeys.BRIRERELArmorUnderAttack, OnSendArmorUnderAttack, this);  //盔甲打击
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemUnderAbilitiesAttack, OnRobotInfraredRayHited, this);  //技能攻击矫正命中
            mController.AddListener(BRIRERELKeys.BRIRERELCameraDigitalZoomFactor, OnRobotCameraDigitalZoomChange, this);  //镜头缩放
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemBuffs, OnRobotBuffActive, this);  //收到技能状态改变
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterWaterGunShootFrequency, OnGunFire, this);  //开火
            mController.AddListener(BRIRERELKeys.BRIRERELVisionAimbotRunningStatus, OnVisionAimbotRunningStatus, this);//发现轮廓
            mController.AddListener(BRIRERELKeys.BRIRERELVisionMarkerRunningStatus, OnVisionMarkerRunningStatus, this);//识别标志
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemScratchState, OnCustomSkillStateUpdate, this);//自定义技能状态
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemSkillStatus, OnSkillStatus, this);//技能冷却状态

            // Every event registered here has a matching Unregister in PlayerStop, so add any new
            // handler to both lists.
            EventMachine.Register(BattleEventID.EventID_UI2Control, OnRobotControl);  //控制信息下发
            EventMachine.Register(BattleEventID.EventID_UI2RobotCustomSkill, OnRobotCustomSkill);  //自定义技能发送
            EventMachine.Register(BattleEventID.EventID_MarkerEnable, OnMarkerEnable);  //标志物检测使能
            EventMachine.Register(BattleEventID.EventID_UI2RobotInfraredRay, OnRobotInfraredRay);  //技能发送
            EventMachine.Register(BattleEventID.EventID_UI2RobotCameraDigitalZoom, OnRobotCameraDigitalZoom);  //镜头缩放发送
            EventMachine.Register(BattleEventID.EventID_UI2RobotAutoAimed, OnRobotEnableAimbot);  //自动锁定打开
            EventMachine.Register(BattleEventID.EventID_UI2Pause, OnBattlePause);  //暂停
            EventMachine.Register(BattleEventID.EventID_BattleEnd, OnBattleEnd);  //对战结束
            EventMachine.Register(BattleEventID.EventID_RobotSyncConfiguration, OnRobotConfiguration);  //同步裁判系统配置(测试模式)

            EventMachine.Register(BattleEventID.EventID_RobotSyncBattleInfo, OnRobotSyncBattleInfo);  //同步对战信息(各种比赛模式)
            EventMachine.Register(BattleEventID.EventID_JudgeStateChange, OnJudgeStateChange);  //裁判系统状态改变

            // Sent last, once every listener and handler is in place to react to the result.
            EventMachine.SendEvent(CommonEventID.Event_GetRobotIsConnect);
        }

        /// <summary>
        /// Raises the destroy event with the player's ID for every copy. Only the local copy then
        /// resets the robot: it stops the custom skill, revives the robot, locks control and gun,
        /// forbids shooting, turns detection off, resets zoom, reports battle end, and removes all
        /// listeners and handlers.
        /// </summary>
        public virtual void PlayerStop()
        {
            EventMachine.SendEvent(BattleEventID.EventID_DestroyBattlePlayer, ID);
            if (!mIsLocal)
            {
                return;
            }
            mController.StopCustomSkill();
            mController.SetRobotState(RobotState.Revive);
            mController.ControlLock = true;
            mController.GunLock = true;
            mController.SendSystemSafeMode(BRIRERELSystemSafeMode.ShootForbidden);
            mController.SendDetectionEnable(BRIRERELDetectionType.Off);
            mController.SendCameraDigitalZoom(100L);
            mController.SendBattleEnd(0);
            EventMachine.Unregister(BattleEventID.EventID_UI2Control, OnRobotControl);  //控制信息下发
            EventMachine.Unregister(BattleEventID.EventID_UI2RobotCustomSkill, OnRobotCustomSkill);  //自定义技能发送
            EventMachine.Unregister(BattleEventID.EventID_MarkerEnable, OnMarkerEnable);  //标志物检测使能
            EventMachine.Unregister(BattleEventID.EventID_UI2RobotInfraredRay, OnRobotInfraredRay);  //技能发送
            EventMachine.Unregister(BattleEventID.EventID_UI2RobotCameraDigitalZoom, OnRobotCameraDigitalZoom);  //镜头缩放发送
            EventMachine.Unregister(BattleEventID.EventID_UI2RobotAutoAimed, OnRobotEnableAimbot);  //自动锁定打开
            EventMachine.Unregister(BattleEventID.EventID_UI2Pause, OnBattlePause);  //暂停
            EventMachine.Unregister(BattleEventID.EventID_BattleEnd, OnBattleEnd);  //对战结束
            EventMachine.Unregister(BattleEventID.EventID_RobotSyncConfiguration, OnRobotConfiguration);  //同步裁判系统配置

            EventMachine.Unregister(BattleEventID.EventID_RobotSyncBattleInfo, OnRobotSyncBattleInfo);  //同步对战信息(各种比赛模式)
            EventMachine.Unregister(BattleEventID.EventID_JudgeStateChange, OnJudgeStateChange);  //裁判系统状态改变

            EventMachine.Unregister(BattleEventID.EventID_UI2PublicScreenInfo, OnUI2PublicScreenInfo);  //发送公共信息

            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemConnection, OnRobomasterSystemConnection, this);
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemCurrentHP, OnRobomasterSystemCurrentHP, this);  //当前血量
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemTotalHP, OnRobomasterSystemTotalHP, this);  //满血量
            mController.RemoveListener(BRIRERELKeys.BRIRERELArmorUnderAttack, OnSendArmorUnderAttack, this);  //盔甲打击
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemUnderAbilitiesAttack, OnRobotInfraredRayHited, this);  //技能攻击矫正命中
            mController.RemoveListener(BRIRERELKeys.BRIRERELCameraDigitalZoomFactor, OnRobotCameraDigitalZoomChange, this);  //镜头缩放
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemBuffs, OnRobotBuffActive, this);  //收到技能状态改变
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterWaterGunShootFrequency, OnGunFire, this);  //开火
            mController.RemoveListener(BRIRERELKeys.BRIRERELVisionAimbotRunningStatus, OnVisionAimbotRunningStatus, this);//发现轮廓
            mController.RemoveListener(BRIRERELKeys.BRIRERELVisionMarkerRunningStatus, OnVisionMarkerRunningStatus, this);//识别标志
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemScratchState, OnCustomSkillStateUpdate, this);//自定义技能状态
            mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemSkillStatus, OnSkillStatus, this);//技能冷却状态
        }

        #region 机器人载入虚拟场景

        /// <summary>
        /// Loads the virtual scene additively and polls its progress every 0.1 seconds until it
        /// reaches 1. Only then does it ask the server to spawn the simulated robot and hand the
        /// robot name to the VirtualCamera singleton.
        /// </summary>
        private IEnumerator CreateVirtualScene(string robotName)
        {
            //自定义多机协议 场景准备
            AsyncOperation asyn = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Net Unreal Tournament", UnityEngine.SceneManagement.LoadSceneMode.Additive);

            while (asyn.progress < 1)
            {
                yield return new WaitForSeconds(0.1f);
            }
            CmdSpawnRobot();
            U3DSingleton<VirtualCamera>.Instance.SearchName = robotName;
        }

        /// <summary>
        /// Runs on the server, started from CmdSpawnRobot. It waits until the owning client is
        /// ready and a start position exists. It then keeps drawing start positions until it finds
        /// one of this player's team colour not yet marked "-used".
        /// </summary>
        private IEnumerator CreateRobot()
        {
            //服务器等待客户端准备完毕入场
            while (!connectionToClient.isReady)
            {
                yield return new WaitForSeconds(0.1f);
            }

            Transform born = NetworkManager.singleton.GetStartPosition();

            while (born == null)
            {
                yield return new WaitForSeconds(0.25f);
                born = NetworkManager.singleton.GetStartPosition();
            }
        

            // Team 0 looks for a name containing "Red", and any other team for "Blue". Drawing
            // again one frame later repeats until a free point of that colour comes up.
            while (born.name.Contains("-used") || !born.name.Contains(IControl.GetTeamID(mTeamCount, mID) == 0 ? "Red" : "Blue"))
            {
                yield return null;
                born = NetworkManager.singleton.GetStartPosition();
            }

            // Renaming the point marks it as taken, so a later player cannot spawn on the same
            // point.
            born.name += "-used";
            GameObject go = Instantiate(Resources.Load<GameObject>("Simulitor/NetworkVirtualRobot"), born.position, born.rotation) as GameObject;

            // Spawns the robot on all clients and gives the owning client authority over it, so
            // that client can drive it.
            NetworkServer.SpawnWithClientAuthority(go, connectionToClient);

            go.GetComponent<NetworkVirtualRobot>().NetworkmID = mID;
            go.GetComponent<NetworkVirtualRobot>().NetworkmTeamNum = mTeamCount;
        }

        /// <summary>
        /// Executes on the server copy of this player, so connectionToClient inside CreateRobot is
        /// the owner's connection.
        /// </summary>
        [Command]
        private void CmdSpawnRobot()
        {
            //自定义多机协议 部分角色在server端先实例出来
            StartCoroutine(CreateRobot());
        }
        #endregion

        #region command

        #region 初始化        
        /// <summary>
        /// Each setter in this region runs on the server and writes a SyncVar. The new value then
        /// reaches every client, where the matching hook, if any, fires.
        /// </summary>
        [Command]
        private void CmdSetID(int id)
        {
            mID = id;
        }

        [Command]
        private void CmdSetTeamCount(int count)
        {
            mTeamCount = count;
        }

        [Command]
        private void CmdSetTeamNum(int num)
        {
            mTeamNum = num;
        }

        [Command]
        private void CmdSetHP(float value)
        {
            mHP = value;
        }

        [Command]
        private void CmdSetMaxHP(float value)
        {
            mMaxHP = value;
        }

        [Command]
        private void CmdSetName(string value)
        {
            mName = value;
        }
        [Command]
        private void CmdSetAvatarID(int value)
        {
            mAvatarID = value;
        }
        #endregion
        /// <summary>
        /// Raised on the server with attacker ID, victim ID and damage. The last argument uses the
        /// server's HP, set by the CmdSetHP that OnRobomasterSystemCurrentHP sends just before.
        /// </summary>
        [Command]
        private void CmdSetDamageDone(int attackid, float value)
        {                      
            EventMachine.SendEvent(BattleEventID.EventID_RobotDamageDone, attackid, ID, value, HP <= 0);
        }

        /// <summary>
        /// Relays the buff change to every client through RpcSetBuff.
        /// </summary>
        [Command]
        private void CmdSetBuff(int buffID, bool isAdd, int senderID)
        {
            RpcSetBuff(buffID, isAdd, senderID);
        }
        [Command]
        private void CmdSetState(int value)
        {
            mState = value;
        }

        /// <summary>
        /// Relays the current player info to every client through RpcSycnRobotInfo.
        /// </summary>
        [Command]
        private void CmdSycnRobotInfo()
        {
            mID = mID;//刷新ID
            RpcSycnRobotInfo();
        }

        /// <summary>
        /// Relay for a one-player public-screen message.
        /// </summary>
        [Command]
        private void CmdSycnPublicScreenInfo_One(BattlePublicScreenInfoType infoType, int playerID)
        {
            RpcSycnPublicScreenInfo_One(infoType, playerID);
        }

        /// <summary>
        /// Relay for a two-player public-screen message.
        /// </summary>
        [Command]
        private void CmdSycnPublicScreenInfo_Two(BattlePublicScreenInfoType infoType, int playerAID, int playerBID)
        {
            RpcSycnPublicScreenInfo_Two(infoType, playerAID, playerBID);
        }

        #endregion

        #region rpc
        /// <summary>
        /// Runs on each client's copy of this player, so ID and TeamID are the buffed player's own.
        /// </summary>
        [ClientRpc]
        private void RpcSetBuff(int buffID, bool isAdd, int senderID)
        {
            EventMachine.SendEvent(BattleEventID.EventID_RobotBuff, buffID, isAdd, ID, TeamID, senderID);
        }

        /// <summary>
        /// Sends the same fields in the same order as the SetHP, SetMaxHP, SetName and SetAvatarID
        /// hooks.
        /// </summary>
        [ClientRpc]
        private void RpcSycnRobotInfo()
        {
            EventMachine.SendEvent(BattleEventID.EventID_SycnRobotInfo, mID, TeamID, mHP, mMaxHP,mName,mAvatarID, mTeamNum);
        }

        /// <summary>
        /// Finds the player by ID among all BattlePlayers in the scene. If several match, the last
        /// one wins. If none matches, the name stays empty and nothing is sent. The colour defaults
        /// to index 0 and uses the team index when it passes the range check. In "Team" mode, team
        /// 0 takes colour 8 and any other team colour 9.
        /// </summary>
        [ClientRpc]
        private void RpcSycnPublicScreenInfo_One(BattlePublicScreenInfoType infoType, int playerID)
        {
            players = new List<BattlePlayer>(FindObjectsOfType<BattlePlayer>());

            int tid = 0;
            string pName = "";
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i] != null)
                {
                    if (players[i].ID == playerID)
                    {
                        pName = players[i].Name;
                        tid = players[i].TeamID;
                    }
                }
            }

            if (!String.IsNullOrEmpty(pName))
            {
                Color idColor = GlobeValue.CommonPlayerUIColors[0];
                if (tid >= 0 && tid < GlobeValue.CommonRobotColors.Length)
                {
                    idColor = GlobeValue.CommonPlayerUIColors[tid];
                }

                if (DataPool.FindChild("BattleData", "HostInfo", "Mode").GetValue<string>() == "Team")
                 {
                     idColor = tid == 0 ? GlobeValue.CommonRobotColors[8] : GlobeValue.CommonRobotColors[9];
                 }

                EventMachine.SendEvent(BattleEventID.EventID_PublicScreenInfo,
                    infoType,
                    pName,
                    idColor);
            }
        }

        /// <summary>
        /// Looks up both players the same way as the one-player version. The message is sent only
        /// when both names are found. Team mode replaces each colour, colour 8 for team 0 and
        /// colour 9 otherwise.
        /// </summary>
        [ClientRpc]
        private void RpcSycnPublicScreenInfo_Two(BattlePublicScreenInfoType infoType, int playerAID, int playerBID)
        {
            players = new List<BattlePlayer>(FindObjectsOfType<BattlePlayer>());

            int tidA = 0;
            string tNameA = "";
            int tidB = 0;
            string tNameB = "";
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i] != null)
                {
                    if (players[i].ID == playerAID)
                    {
                        tNameA = players[i].Name;
                        tidA = players[i].TeamID;
                    }

                    if (players[i] != null)
                    {
                        if (players[i].ID == playerBID)
                        {
                            tNameB = players[i].Name;
                            tidB = players[i].TeamID;
                        }
                    }
                }
            }

            // A team ID of -1 ends the call without any message.
            if (tidA == -1 || tidB == -1)
            {
                return;
            }

            if (!String.IsNullOrEmpty(tNameA) &&
                !String.IsNullOrEmpty(tNameB))
            {
                Color idColorA = GlobeValue.CommonPlayerUIColors[0];
                Color idColorB = GlobeValue.CommonPlayerUIColors[0];

                if (tidA < GlobeValue.CommonPlayerUIColors.Length)
                {
                    idColorA = GlobeValue.CommonPlayerUIColors[tidA];
                }

                if (tidB < GlobeValue.CommonPlayerUIColors.Length)
                {
                    idColorB = GlobeValue.CommonPlayerUIColors[tidB];
                }

                if (DataPool.FindChild("BattleData", "HostInfo", "Mode").GetValue<string>() == "Team")
                 {
                     idColorA = tidA == 0 ? GlobeValue.CommonRobotColors[8] : GlobeValue.CommonRobotColors[9];
                     idColorB = tidB == 0 ? GlobeValue.CommonRobotColors[8] : GlobeValue.CommonRobotColors[9];
                 }

                EventMachine.SendEvent(BattleEventID.EventID_PublicScreenInfo,
                    infoType,
                    tNameA,
                    idColorA,
                    tNameB,
                    idColorB);
            }
        }

        #endregion

        #region hook
        /// <summary>
        /// The hook must store the value itself. For id 5 it also renames the GameObject to
        /// "Player-5".
        /// </summary>
        private void SetID(int id)
        {
            mID = id;
            name = "Player-"+ id;
        }
        public int ID
        {
            get { return mID; }
        }

        public int TeamCount
        {
            get { return mTeamCount; }
        }

        /// <summary>
        /// Worked out on each read from mTeamCount and mID through IControl.GetTeamID. Callers
        /// treat -1 as no known team.
        /// </summary>
        public int TeamID
        {
            get { return IControl.GetTeamID(mTeamCount, mID); }
        }

        public int TeamNum
        {
            get { return mTeamNum; }
        }

        public int SkillAID
        {
            get { return mSkillAID; }
        }

        public int SkillBID
        {
            get { return mSkillBID; }
        }
        /// <summary>
        /// Stores the new HP, then runs ChangeHP for the local player only. It broadcasts the full
        /// player info, and for the local player also raises the HP-change event with HP and MaxHP.
        /// </summary>
        private void SetHP(float hp)
        {
            mHP = hp;
            if (isLocalPlayer)
            {
                ChangeHP(hp);
            }
            EventMachine.SendEvent(BattleEventID.EventID_SycnRobotInfo, mID, TeamID, mHP, mMaxHP, mName, mAvatarID, mTeamNum);
            if (isLocalPlayer)
                EventMachine.SendEvent(CommonEventID.Event_RobotHPChange, mHP, mMaxHP);
        }

        public float HP
        {
            get { return mHP; }
        }

        /// <summary>
        /// Only logs here. Derived classes can override it to react to their own player's HP, since
        /// SetHP calls it only for the local player.
        /// </summary>
        public virtual void ChangeHP(float hp)
        { 
           Debug.Log("base changehp");
        }

        /// <summary>
        /// Broadcasts the full player info and, for the local player, the HP-change event with the
        /// new maximum.
        /// </summary>
        private void SetMaxHP(float maxhp)
        {
            mMaxHP = maxhp;
            EventMachine.SendEvent(BattleEventID.EventID_SycnRobotInfo, mID, TeamID, mHP, mMaxHP,mName,mAvatarID, mTeamNum);
            if (isLocalPlayer)
                EventMachine.SendEvent(CommonEventID.Event_RobotHPChange, mHP, mMaxHP);
        }

        public float MaxHP
        {
            get { return mMaxHP; }
        }

        /// <summary>
        /// Broadcasts the full player info with the new name.
        /// </summary>
        private void SetName(string str)
        {
            mName = str;
            EventMachine.SendEvent(BattleEventID.EventID_SycnRobotInfo, mID, TeamID, mHP, mMaxHP, mName,mAvatarID, mTeamNum);
        }

        public string Name
        {
            get { return mName; }
        }
        /// <summary>
        /// Broadcasts the full player info with the new avatar ID.
        /// </summary>
        private void SetAvatarID(int id)
        {
            mAvatarID = id;
            EventMachine.SendEvent(BattleEventID.EventID_SycnRobotInfo, mID, TeamID, mHP, mMaxHP,mName,mAvatarID, mTeamNum);
        }

        public int AvaterID
        {
            get { return mAvatarID; }
        }
        /// <summary>
        /// Casts the synced int back to the enum.
        /// </summary>
        public state State
        {
            get { return (state)mState; }
        }
        #endregion

        #region 回调处理

        /// <summary>
        /// 连接状态
        /// </summary>
        /// <param name="args"></param>
        private void OnRobomasterSystemConnection(params object[] args)
        {
            // args[0] is the new connection flag. When it goes from false to true, marker
            // detection is turned back on through OnMarkerEnable with a null callback.
            bool isConnect = (bool)args[0];
            if (!mIsConnect)
            {
                if (isConnect)
                {
                   EventMachine.SendEvent(BattleEventID.EventID_MarkerEnable, true, null);
                }
            }
            mIsConnect = isConnect;
            //查看状态是否正常
            Debug.Log("battle-----> OnRobomasterSystemConnection: mIsConnect:" + mIsConnect);
        }

        /// <summary>
        /// 血量变化
        /// </summary>
        /// <param name="args"></param>
        private void OnRobomasterSystemCurrentHP(params object[] args)
        {
            // A report within 0.001 of the last one is dropped. Otherwise the new HP goes to the
            // server and is stored locally at once, and the oldest queued hit, if any, is paired
            // with this change. Damage is credited only when the attacker's team is known and
            // differs from ours. Example: HP drops from 100 to 90 with a queued hit from an enemy,
            // so CmdSetDamageDone gets that enemy's ID and the hit's stored value.
            float value  = (float)args[0];
            if (Math.Abs(value - mOldHp) < 0.001f)
            {
                 return;
            }

            CmdSetHP(value);
            mHP = value;
            Debug.Log("battle-----> OnRobomasterSystemCurrentHP: hp:" + value+",mAttacks.Count:"+mAttacks.Count);
            if (mAttacks.Count > 0)
            {
                Attack attack = mAttacks.Dequeue();
                int selfTeam = IControl.GetTeamID(mTeamCount, mID);
                int enemyTeam = IControl.GetTeamID(mTeamCount, attack.mRoleID);
                //不扣除友军攻击/敌军
                if (selfTeam != enemyTeam && enemyTeam != -1)
                {                    
                    CmdSetDamageDone(attack.mRoleID, attack.mValue);
                }
            }

            
            mOldHp = value;
        }

        /// <summary>
        /// 满血量
        /// </summary>
        /// <param name="args"></param>
        private void OnRobomasterSystemTotalHP(params object[] args)
        {
            // args[0] must already be a float, or the cast throws.
            CmdSetMaxHP((float)args[0]);
        }

        /// <summary>
        /// 同步被攻击信息
        /// </summary>
        /// <param name="args"></param>
        private void OnSendArmorUnderAttack(params object[] args)
        {
            // Arguments are armor ID, hit amount and attacker ID. The amount is negated before it
            // is queued and sent in the hit event.
            int armor = (int)args[0];
            int value = -(int)args[1];
            int roleID = (int)args[2];
            mAttacks.Enqueue(new Attack(armor,value,roleID));
            EventMachine.SendEvent(CommonEventID.Event_RobotBeHited, armor,value);
            Debug.Log("battle-----> OnSendArmorUnderAttack: armorID:" + armor + ",value:" + value+",roleID:"+roleID);
        }

        /// <summary>
        /// 技能被命中
        /// </summary>
        /// <param name="args"></param>
        private void OnRobotInfraredRayHited(params object[] args)
        {
            // Arguments are sender ID, skill ID and device ID. The skill ID is compared with the
            // four configured skill IDs, read again on each hit, to pick the message type. Unknown
            // IDs are logged and dropped, so the starting GetSkillA type is never sent. The
            // message names the sender and this player and goes through OnUI2PublicScreenInfo to
            // all clients.
            int senderID = (int) args[0];
            int skillID = (int)args[1];
            int deviceID = (int)args[2];
            Debug.Log("battle-----> OnRobotInfraredRayHited: senderID:" + senderID + ",skillID:" + skillID+",deviceID:"+deviceID + "selfID:"+ID);

            BattlePublicScreenInfoType infoType = BattlePublicScreenInfoType.GetSkillA;
            if (skillID == ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "SkillConfiguration", "Vertigo"))
            { 
                infoType = BattlePublicScreenInfoType.SkillAHit;
            }            
            else if (skillID == ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "SkillConfiguration", "Blindness"))
            {
                infoType = BattlePublicScreenInfoType.SkillBHit;
            }
            else if (skillID == ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "SkillConfiguration", "SpeedUp"))
            {
                infoType = BattlePublicScreenInfoType.SkillCHit;
            }
            else if (skillID == ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "SkillConfiguration", "Invincible"))
            {
                infoType = BattlePublicScreenInfoType.SkillDHit;
            }
            else
            {
                //test skill
                Debug.Log("battle----->OnRobotInfraredRayHited: more skillID:" + skillID);
                return;
            }

            EventMachine.SendEvent(BattleEventID.EventID_UI2PublicScreenInfo, infoType, senderID, ID);
        }

        /// <summary>
        /// 镜头缩放
        /// </summary>
        /// <param name="args"></param>
        private void OnRobotCameraDigitalZoomChange(params object[] args)
        {
            // args[0] must be an int zoom factor.
            EventMachine.SendEvent(CommonEventID.Event_RobotCameraDigitalZoom, (int)args[0]);
        }

        /// <summary>
        /// 收到buff
        /// </summary>
        /// <param name="args"></param>
        private void OnRobotBuffActive(params object[] args)
        {
            // Arguments are sender ID, buff ID, source skill ID and active flag. Every accepted
            // buff is relayed to all clients first. Then the blindness buff alone also updates
            // isBlind and raises the interference event.
            int senderID = (int)args[0];
            int buffID = (int)args[1];
            int fromSkillID = (int)args[2];
            bool isActive = (bool)args[3];
            Debug.Log("battle-----> OnRobotBuffActive: senderID:" + senderID + ",buffID:" + buffID + ",fromSkill:" + fromSkillID + ",isActive:" + isActive + ",selfID:" + ID);

            if (fromSkillID == 1190) //99禁用buff
            {
                return;
            }


            CmdSetBuff(buffID, isActive, senderID);

            // The configured ID is read on the first buff that gets this far and then reused.
            if (mBuffIDBlindness == 0)
            {
                mBuffIDBlindness = ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "buffConfiguration", "Blindness");
            }

            if (buffID == mBuffIDBlindness)
            {
                isBlind = isActive;
                EventMachine.SendEvent(CommonEventID.Event_RobotInterference, isActive);
            }
        }

        /// <summary>
        /// 开火
        /// </summary>
        /// <param name="args"></param>
        public void OnGunFire(params object[] args)
        {
            // Passes the shot frequency from args[0] on as an int.
            EventMachine.SendEvent(CommonEventID.Event_RobotFire, (int)args[0]);
        }

        /// <summary>
        /// aimbot进入的制导信息
        /// </summary>
        /// <param name="args"></param>
        private void OnVisionAimbotRunningStatus(params object[] args)
        {
            // The rectangles are drawn with mode 3 while auto-aim is on and mode 2 otherwise.
            List<BRIRERELVisionRect> rects = (List<BRIRERELVisionRect>)args[0];

            EventMachine.SendEvent(CommonEventID.Event_UIView_Drawrect, rects,mIsAutoAimed ? 3 : 2);
        }

        /// <summary>
        /// 识别到的标志物信息
        /// </summary>
        /// <param name="args"></param>
        private void OnVisionMarkerRunningStatus(params object[] args)
        {
            List<BRIRERELVisionRect> rects = (List<BRIRERELVisionRect>)args[0];

            EventMachine.SendEvent(CommonEventID.Event_RobotCatchMarker, rects);
        }

        /// <summary>
        /// Each marker the robot read (Event_RobotCatchMarker) is reported by its id.
        /// </summary>
        protected void OnRobotCatchMarker(params object[] args)
        {
            // Raises one marker event for each rectangle's ID. No code in this class registers
            // this handler.
            foreach (BRIRERELVisionRect rect in (List<BRIRERELVisionRect>)args[0])
            {
                EventMachine.SendEvent(BattleTeamEventID.EventID_GetStrongholdMarker, rect.ID);
            }
        }

        /// <summary>
        /// 收到自定义技能状态数据
        /// </summary>
        private void OnCustomSkillStateUpdate(params object[] args)
        {
            // Arguments are skill state, skill name and a string passed along unchanged.
            BRIRERELScratchState state = (BRIRERELScratchState)args[0];
            string skillName = (string)args[1];
            string securityCrl = (string)args[2];
            EventMachine.SendEvent(CommonEventID.Event_RobotCustomSkill, state, skillName, securityCrl);
        }

        #endregion

        #region test方法

        /// <summary>
        /// args[0] is the fire flag. args[1] to args[4] are pose floats and args[5] and args[6] are
        /// pose flags. args[3] and args[4] also serve as stick offsets. While auto-aim is on,
        /// non-zero offsets add up, and once their length passes 1 detection goes back to markers
        /// and auto-aim ends. Example: 0.6 then 0.6 on x gives 1.2, which releases it. Any frame
        /// with zero offset, or with auto-aim off, resets the sum.
        /// </summary>
        private void OnRobotControl(params object[] args)
        {
            mController.SendPose((float)args[1], (float)args[2], (float)args[3], (float)args[4], (bool)args[5], (bool)args[6]);
            bool fire = (bool)args[0];
            mController.SendFire(fire ? 1 : 0);

            //判断是否拨动摇杆解除自瞄
            float offX = (float)args[3];
            float offY = (float)args[4];
            if (mIsAutoAimed && (offX != 0 || offY != 0))
            {
                mMouseOffset.x += offX;
                mMouseOffset.y += offY;
                if (mMouseOffset.magnitude > 1)
                {
                    mController.SendDetectionEnable(BRIRERELDetectionType.Marker);
                    mIsAutoAimed = false;
                }
            }
            else
            {
                mMouseOffset = Vector2.zero;
            }
        }
        /// <summary>
        /// The flag is set true whichever way args[0] points. true turns on Aimbot detection and
        /// false turns on Marker detection.
        /// </summary>
        private void OnRobotEnableAimbot(params object[] args)
        {
            mIsAutoAimed = true;
            if ((bool) args[0])
            {
                mController.SendDetectionEnable(BRIRERELDetectionType.Aimbot);
            }
            else
            {
                mController.SendDetectionEnable(BRIRERELDetectionType.Marker);
            }

        }

        /// <summary>
        /// args[0] picks start or stop, and args[1] is the callback handed to the controller.
        /// </summary>
        private void OnRobotCustomSkill(params object[] args)
        {
            bool start = (bool)args[0];
            Action<bool> callback = (Action<bool>)args[1];
            if (start)
            {
                mController.SendCustomSkill(callback);
            }
            else
            {
                mController.StopCustomSkill(callback);
            }
        }

        /// <summary>
        /// The callback may be null, as when OnRobomasterSystemConnection triggers this after a
        /// reconnect.
        /// </summary>
        private void OnMarkerEnable(params object[] args)
        {
            bool enable = (bool) args[0];
            Action<bool> callback = (Action<bool>) args[1];
            Debug.Log("battle----->OnMarkerEnable:"+enable);
            if (enable)
            {
                mController.SendDetectionEnable(BRIRERELDetectionType.Marker, callback);
            }
            else
            {
                mController.SendDetectionEnable(BRIRERELDetectionType.Off, callback);
            }
        }

        /// <summary>
        /// Skill index 0 sends SkillAID and 1 sends SkillBID. Any other index is ignored.
        /// </summary>
        private void OnRobotInfraredRay(params object[] args)
        {
            int skill = (int)args[0];
            switch (skill)
            {
                case 0:
                    mController.SendInfraredRay(SkillAID);
                    break;
                case 1:
                    mController.SendInfraredRay(SkillBID);
                    break;
            }
        }

        /// <summary>
        /// An optional second argument sets animation, and the default is animated. The marker lock
        /// is restarted by name, so each new zoom request starts a fresh one-second window.
        /// </summary>
        private void OnRobotCameraDigitalZoom(params object[] args)
        {
            mZoom = (int)args[0];

            if (args.Length == 2)
            {
                bool animate = (bool)args[1];
                mController.SendCameraDigitalZoom(mZoom, animate);
            }
            else
            {
                mController.SendCameraDigitalZoom(mZoom, true);
            }
            StopCoroutine("MarkerLock");
            StartCoroutine("MarkerLock");
        }

        /// <summary>
        /// True for one second after the latest zoom request.
        /// </summary>
        protected bool mIsMarkerLock = false;
        IEnumerator MarkerLock()
        {
            mIsMarkerLock = true;
            yield return new WaitForSeconds(1);
            mIsMarkerLock = false;
        }

        /// <summary>
        /// 战斗开始/结束 锁定机器人控制权
        /// </summary>
        /// <param name="args"></param>
        private void OnBattlePause(params object[] args)
        {
            // args[0] decides whether robot control is locked.
            mController.ControlLock = (bool)args[0];
        }

        /// <summary>
        /// 技能CD状态
        /// </summary>
        /// <param name="args"></param>
        private void OnSkillStatus(params object[] args)
        {
            // Forwards the skill ID and its cooldown time.
            int skillID = (int)args[0];
            float cdTime = (float)args[1];
            EventMachine.SendEvent(CommonEventID.Event_RobotInfraredRaySkillCD, skillID, cdTime);
        }

        /// <summary>
        /// 对战结束
        /// </summary>
        /// <param name="args"></param>
        protected virtual void OnBattleEnd(params object[] args)
        {

        }

        /// <summary>
        /// 配置裁判系统(测试模式)
        /// </summary>
        private void OnRobotConfiguration(params object[] args)
        {
            // The state moves to ConfigReady only when the controller reports success. A failure
            // leaves the state unchanged.
            mController.SendJudgeConfiguration((string)args[0], (value) =>
            {
                //状态变化
                if (value)
                {
                    CmdSetState((int)state.ConfigReady);
                }
            });
        }

        /// <summary>
        /// 同步对战信息
        /// </summary>
        /// <param name="args"></param>
        private void OnRobotSyncBattleInfo(params object[] args)
        {
            // Once the state is BattleInfoReady, repeated sync events are ignored instead of being
            // sent to the robot again.
            if (State == state.BattleInfoReady)
            {
                return;
            }
            mController.SendBattleInfo((string)args[0], (value) =>
            {
                if (value)
                {
                    //状态变化
                    CmdSetState((int)state.BattleInfoReady);
                }
            });
        }

        /// <summary>
        /// 裁判系统状态变化
        /// </summary>
        /// <param name="args"></param>
        private void OnJudgeStateChange(params object[] args)
        {

            // BattleInfoInjected has the server send this player's info to all clients.
            // BattleStart has the local player send the begin order using team count and ID from
            // its data. AdjustBattle unlocks control and sets Playing. GermBreak locks control
            // again.
            int stage = (int)args[0];
            switch (stage)
            {
                //下发比赛信息
                case JudgeStage.BattleInfoInjected:
                    //向所有玩家发送同步请求
                    CmdSycnRobotInfo();
                    break;
                case JudgeStage.BattleStart:
                    //机器人发送开始指示
                    if (isLocalPlayer)
                    {
                        Data local = DataPool.FindChild("BattleData", "LocalPlayerData");
                        if (local == null)
                        {
                            // Without local data no begin order is sent to the robot.
                            return;
                        }
                        mController.SendBattleBegin(local.FindChild("TeamCount").GetValue<int>(), local.FindChild("ID").GetValue<int>());
                    }
                    break;
                case JudgeStage.AdjustBattle:
                    mController.ControlLock = false;
                    CmdSetState((int)state.Playing);
                    break;
                case JudgeStage.GermBreak:
                    mController.ControlLock = true;
                    break;
                default:
                    break;
            }
        }

        private void OnUI2PublicScreenInfo(params object[] args)
        {
            // Message types up to ArtificeDead name one player in args[1]. Later types name two
            // players in args[1] and args[2], so the enum's order decides which path a type takes.
            BattlePublicScreenInfoType infoType = (BattlePublicScreenInfoType)args[0];
            if (infoType <= BattlePublicScreenInfoType.ArtificeDead)
            {
                CmdSycnPublicScreenInfo_One(infoType, (int)args[1]);
            }
            else
            {
                CmdSycnPublicScreenInfo_Two(infoType, (int)args[1], (int)args[2]);
            }
        }
        #endregion
    }
}
