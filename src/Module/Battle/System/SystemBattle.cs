/*
 * Runs the multiplayer battle module as a state machine with Lobby, Room, Battle and Exit states.
 * start builds a coroutine host, the "BattleData" data node and four module-wide event handlers,
 * then forces 60 fps; stop undoes each of these. Each state registers its own event handlers in
 * Enter and removes them in Exit. Lobby rebuilds the networking stack and turns create or join
 * requests into a "HostInfo" record. Room reads that record to start a host or client, and Battle
 * reports the mode and pushes judge settings. The states share mCoroutineTool, the HostInfo data
 * and mLastState, which each Exit writes so Room can tell where it came from.
 */
using Base.TOOL;
using COMMON;
using BRIREREL;
using LOGIC;
using System;
using System.Collections;
using Base.CONTROL;
using UnityEngine;
using NetworkManager = UnityEngine.Networking.NetworkManager;
using NetworkLobbyManager = UnityEngine.Networking.NetworkLobbyManager;
using NetworkTransport = UnityEngine.Networking.NetworkTransport;

namespace Module.Battle.System
{
    using InfoShow = COMMON.InfoShow;
    /// <summary>
    /// Implements ISystem through start, update and stop; update is empty, so all progress comes
    /// from events and coroutines started on mCoroutineTool.
    /// </summary>
    public class SystemBattle : ISystem
    {
        /// <summary>
        /// Created in start and deleted in stop; every state starts its coroutines here, so it must
        /// exist before InitState puts the machine into Lobby.
        /// </summary>
        protected CoroutineTool mCoroutineTool;

        /// <summary>
        /// Built by InitState; event handlers in this class and in the nested states drive every
        /// transition through ChangeState.
        /// </summary>
        private StateMachine<SystemBattle> mStateMachine;

        /// <summary>
        /// Holds the frame rate in force before start so stop can put it back.
        /// </summary>
        private int _frameRate;
        /// <summary>
        /// Written by each state's Exit and read by StateRoom.Enter. An unassigned enum field is 0,
        /// which is Lobby, so before any Exit has run it already reads as Lobby.
        /// </summary>
        private State mLastState;

        #region 系统

        public void start()
        {
            // Sets the loading tip for the battle module before the module's objects are built.
            Loading.SetTipInfo(ModuleType.MT_Battle);

            // The coroutine host is parented under LogicRoot, so it lives in the logic object
            // hierarchy.
            mCoroutineTool = CoroutineTool.CreateCoroutineTool("SystemBattleObj");
            mCoroutineTool.transform.parent = LogicRoot.Instance.transform;

            // HostInfo and JudgeData are later created under this node; stop deletes it, which
            // also removes them.
            DataPool.CreateChildData("BattleData", "BattleData");

            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Battle);

            // These handlers stay registered in every state, unlike the per-state handlers, so a
            // disconnect or background switch is handled wherever the module is.
            EventMachine.Register(BattleEventID.EventID_Disconnect, OnDisconnect);
            EventMachine.Register(CommonEventID.EventID_InBackground, OnBackground);
            EventMachine.Register(CommonEventID.EventID_WifiSSIDChange, OnWifiSSIDChange);
            EventMachine.Register(BattleEventID.EventID_UI2ClearJudgeData, OnClearJudgeData);
            // Runs after mCoroutineTool exists, because Lobby starts its network-reset coroutine
            // on it.
            InitState();

            // The previous target is saved before being overwritten with 60, and stop restores it.
            _frameRate = Application.targetFrameRate;
            Application.targetFrameRate = 60;
        }

        public void update()
        {
        }

        public void stop()
        {
            // Removes exactly the four handlers that start registered, so none of them fires after
            // the module stops.
            EventMachine.Unregister(BattleEventID.EventID_Disconnect, OnDisconnect);
            EventMachine.Unregister(CommonEventID.EventID_InBackground, OnBackground);
            EventMachine.Unregister(CommonEventID.EventID_WifiSSIDChange, OnWifiSSIDChange);
            EventMachine.Unregister(BattleEventID.EventID_UI2ClearJudgeData, OnClearJudgeData);

            // BattleData is deleted before ExitState runs, so any state Exit that reads HostInfo
            // has to tolerate it being missing.
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Battle);
            DataPool.DeleteChild("BattleData");

            // StateExit defines no overrides, so switching to it serves only to leave the active
            // state and let that state's Exit unregister its handlers.
            ExitState();

            // Deleted after ExitState, so the state being left can still reach mCoroutineTool
            // while it exits.
            CoroutineTool.DeleteCoroutineTool(mCoroutineTool);

            // Puts back the frame rate saved in start.
            Application.targetFrameRate = _frameRate;
        }

        #endregion

        // 创建房间时使用
        void CreateHostInfoData(string name, string mode, int time, int hpMax, int max, int teamCount, string ip, string guid, int battleVersion)
        {
            // An existing HostInfo is deleted first so the record is rebuilt from scratch rather
            // than created twice.
            if (DataPool.FindChild("BattleData", "HostInfo") != null)
            {
                DataPool.FindChild("BattleData").DeleteChildData("HostInfo");
            }

            // IPAddress is "localhost" only when the room was created on this device, and
            // StateRoom.IsHost depends on that. A joined room stores the host's address instead.
            Data data = DataPool.FindChild("BattleData").CreatChildData("HostInfo", "HostInfo");
            data.CreatChildData("Name", name);
            data.CreatChildData("Mode", mode);
            data.CreatChildData("Time", time);
            data.CreatChildData("HPMax", hpMax);
            data.CreatChildData("MaxNum", max);
            data.CreatChildData("TeamCount", teamCount);
            data.CreatChildData("IPAddress", ip);
            data.CreatChildData("Guid", guid);
            data.CreatChildData("BattleVersion", battleVersion);
        }

        #region 事件

        void OnBackground(params object[] args)
        {
            // args[0] is a bool; true sends the module back to Lobby, false is ignored.
            if ((bool)args[0] == true)
            {
                mStateMachine.ChangeState(State.Lobby);
            }
        }

        /// <summary>
        /// 侦测到网路SSID改浙少, 联机断线, 返回大厅, 弹窗提示
        /// </summary>
        void OnWifiSSIDChange(params object[] args)
        {
            // Any open prompt is closed first so this one replaces it; the return to Lobby happens
            // only in the confirm callback, not when the prompt appears.
            InfoShow.ClosePrompt();
            InfoShow.ShowPrompt(Languages.GetTextByKey("battle_can_not_change_network_desc"), () =>
            {
                mStateMachine.ChangeState(State.Lobby);
            }, Languages.GetTextByKey("common_popup_warning"));
        }

        void OnClearJudgeData(params object[] args)
        {
            // Deletes JudgeData only if it exists, so repeated clear events do nothing.
            if (DataPool.FindChild("BattleData", "JudgeData") != null)
            {
                DataPool.FindChild("BattleData").DeleteChildData("JudgeData");
            }
        }

        void OnDisconnect(params object[] args)
        {
            // Any disconnect returns to Lobby, whose Enter restarts the network stack.
            mStateMachine.ChangeState(State.Lobby);
        }

        #endregion

        #region State

        /// <summary>
        /// Lobby is first, so its value 0 is also the default value of mLastState.
        /// </summary>
        private enum State
        {
            Lobby,
            Room,
            Battle,
            Exit
        }

        void InitState()
        {
            // The machine is given this instance, which each state receives as root in Enter and
            // Exit.
            mStateMachine = new StateMachine<SystemBattle>(this);
            mStateMachine.Add(State.Lobby, new StateLobby());
            mStateMachine.Add(State.Room, new StateRoom());
            mStateMachine.Add(State.Battle, new StateBattle());
            mStateMachine.Add(State.Exit, new StateExit());

            // Lobby is the starting state.
            mStateMachine.SetCurrentState(State.Lobby);
        }

        void ExitState()
        {
            // Called from stop after the module-wide handlers are gone.
            mStateMachine.ChangeState(State.Exit);
        }

        /// <summary>
        /// Handles the lobby: it resets networking on entry, validates room requests into HostInfo
        /// and returns to the menu on request.
        /// </summary>
        class StateLobby : State<SystemBattle>
        {
            private SystemBattle mRoot;
            /// <summary>
            /// Stops a second InitNat from running while one is still in progress, for example when
            /// Lobby is re-entered quickly. It is set at the start of InitNat and cleared at its
            /// end.
            /// </summary>
            private bool mIsNatReStartLock = false;

            public override void Enter(SystemBattle root)
            {
                mRoot = root;

                // The network stack is torn down and rebuilt on every entry to Lobby, including
                // returns from Room or Battle.
                mRoot.mCoroutineTool.StartCoroutine(InitNat());

                var page = BRIRERELAppPage.MultiPlayerLobby;
                // Reports the lobby page to the controller, choosing the UnReal connection mode in
                // the simulator and Real otherwise.
                ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real).SendCurrState(page, BRIRERELAppScene.Normal);

                EventMachine.Register(BattleEventID.EventID_UI2CreateRoom, OnCreateRoom);
                EventMachine.Register(BattleEventID.EventID_UI2EnterRoom, OnEnterRoom);
                EventMachine.Register(BattleEventID.EventID_UI2BackToMenu, OnBackToMenu);
                EventMachine.Register(BattleEventID.EventID_UIConfigurationDone, OnConfigurationDone);
                EventMachine.Register(BattleEventID.EventID_UIConfigurationRestore, OnConfigurationRestore);
            }

            public override void Exit(SystemBattle root)
            {
                EventMachine.Unregister(BattleEventID.EventID_UI2CreateRoom, OnCreateRoom);
                EventMachine.Unregister(BattleEventID.EventID_UI2EnterRoom, OnEnterRoom);
                EventMachine.Unregister(BattleEventID.EventID_UI2BackToMenu, OnBackToMenu);
                EventMachine.Unregister(BattleEventID.EventID_UIConfigurationDone, OnConfigurationDone);
                EventMachine.Unregister(BattleEventID.EventID_UIConfigurationRestore, OnConfigurationRestore);

                // Lets StateRoom.Enter know it is being entered from the lobby and must start
                // networking.
                mRoot.mLastState = State.Lobby;
            }

            void OnCreateRoom(params object[] args)
            {
                // Argument layout: 0 name, 1 mode, 2 time, 3 hpMax, 4 max players, 5 team count,
                // and optionally 6 guid and 7 version. The creator's address is always
                // "localhost", which marks it as host. An empty name becomes "Default Room".
                string ip = "localhost";                          // 房间 Ip Address
                string name = (string)args[0];                    // 房间名称
                name = name == "" ? "Default Room" : name;
                string mode = (string)args[1];                    // 房间模式
                int time = (int)args[2];                          // 有限时间
                int hpMax = (int)args[3];                         // 生命值
                int max = (int)args[4];                           // 最大玩家数量
                int teamCount = (int)args[5];                     // 队伍数量
                string guid = "xxx";                              // 房间 Guid
                int battleVersion = 0;                            // Battle的版本号
                // When more than six arguments arrive, both index 6 and index 7 are read, so a
                // caller that passes a guid must also pass a version. Otherwise the defaults "xxx"
                // and 0 stay.
                if (args.Length > 6)
                {
                    guid = (string)args[6];
                    battleVersion = (int)args[7];
                }
                mRoot.CreateHostInfoData(name, mode, time, hpMax, max, teamCount, ip, guid, battleVersion);
                // Room will start a host because the stored address is "localhost".
                mRoot.mStateMachine.ChangeState(State.Room);
            }

            void OnEnterRoom(params object[] args)
            {
                // Layout is shifted against OnCreateRoom because the room address comes first: 0
                // ip through 6 team count, 7 isOpen, and optionally 8 guid and 9 version.
                string ip = (string)args[0];                      // 房间 Ip Address
                string name = (string)args[1];                    // 房间名称
                string mode = (string)args[2];                    // 房间模式
                int time = (int)args[3];                          // 有限时间
                int hpMax = (int)args[4];                         // 生命值
                int max = (int)args[5];                           // 最大玩家数量
                int teamCount = (int)args[6];                     // 队伍数量
                bool isOpen = (bool)args[7];                      // 公开私密房间
                string guid = "xxx";                              // 房间 Guid
                int battleVersion = 0;                            // Battle的版本号
                if (args.Length > 8)
                {
                    guid = (string)args[8];
                    battleVersion = (int)args[9];
                }

                // Only an exact version match gets through. With a local version of 3, a room at 4
                // shows the "lower" prompt and a room at 2 the "higher" prompt; both stay in
                // Lobby. A room without version arguments counts as 0.
                if (battleVersion > GlobeValue.BattleVersion)
                {
                    // 房间的版本高于本机Battle的版本号
                    InfoShow.ShowPrompt(Languages.GetTextByKey("battle_lobby_version_mismatch_lower"), null, Languages.GetTextByKey("common_popup_normal"));
                    return;
                }

                if (battleVersion < GlobeValue.BattleVersion)
                {
                    // 房间的版本低于本机Battle的版本号
                    InfoShow.ShowPrompt(Languages.GetTextByKey("battle_lobby_version_mismatch_higher"), null, Languages.GetTextByKey("common_popup_normal"));
                    return;
                }

                // On a match the record is stored with the room's address, so Room will start a
                // client.
                mRoot.CreateHostInfoData(name, mode, time, hpMax, max, teamCount, ip, guid, battleVersion);
                mRoot.mStateMachine.ChangeState(State.Room);
            }

            void OnBackToMenu(params object[] args)
            {
                // Runs as a coroutine because the shutdown waits for the network manager before
                // the menu event is sent.
                mRoot.mCoroutineTool.StartCoroutine(ShutdownNetwork());
            }

            void OnConfigurationDone(params object[] args)
            {
                // Stores the current settings; the restore handler below resets them instead.
                ConfigurationManager.SaveSettingToXml();
            }

            void OnConfigurationRestore(params object[] args)
            {
                ConfigurationManager.ResetAllConfiguration();
            }

            /// <summary>
            /// Order matters: close discovery, shut down the network manager, restart the
            /// transport, destroy the old discovery object, create a new manager and start
            /// listening, and only then announce the lobby.
            /// </summary>
            IEnumerator InitNat()
            {
                // A second call during a restart ends at once and leaves the running restart in
                // control.
                if (mIsNatReStartLock)
                {
                    yield break;
                }

                mIsNatReStartLock = true;

                // The waiting indicator stays up until EnterLobby is sent at the end.
                Waitting.ShowWaitting(Languages.GetTextByKey("battle_init_net"));

                // close last nat discovery
                if (NatDiscovery.Instance != null)
                {
                    NatDiscovery.Instance.CloseDiscovery();
                }

                // close old networkManager
                if (NetworkManager.singleton != null)
                {
                    // NetworkManager.Shutdown is static and clears the singleton.
                    NetworkManager.Shutdown();
                }

                // Each such check waits a single 0.25 s and then continues whether or not the
                // condition has cleared; none of them loops.
                if (NetworkManager.singleton != null)
                {
                    yield return new WaitForSeconds(0.25f);
                }

                // The transport is shut down and then initialised again, so the new manager starts
                // on a fresh transport.
                NetworkTransport.Shutdown();
                if (NetworkTransport.IsStarted)
                {
                    yield return new WaitForSeconds(0.25f);
                }
                NetworkTransport.Init();

                if (NatDiscovery.Instance != null)
                {
                    // Unity destroys objects at the end of the frame, so the old discovery object
                    // can still be found right after this call; the next check waits once for
                    // that.
                    UnityEngine.Object.Destroy(NatDiscovery.Instance.gameObject);
                }
                if (UnityEngine.Object.FindObjectOfType<NatDiscovery>() != null)
                {
                    yield return new WaitForSeconds(0.25f);
                }

                // start new networkManager
                GameObject networkObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("BattleNetworkManager"));
                // NatDiscovery.Instance.StartListener is called below, so this loaded prefab has
                // to supply the new discovery object.
                networkObj.name = "AutoNetworkManager";

                if (!NetworkTransport.IsStarted)
                {
                    yield return new WaitForSeconds(0.25f);
                }

                // Listening for room broadcasts starts here; if discovery is not yet running, the
                // code waits once.
                NatDiscovery.Instance.StartListener();
                if (!NetworkTransport.IsBroadcastDiscoveryRunning())
                {
                    yield return new WaitForSeconds(0.25f);
                }

                // Announces the lobby only after the network stack has been rebuilt.
                EventMachine.SendEvent(BattleEventID.EventID_EnterLobby);

                Waitting.CloseWitting();

                // Released only at the very end, so any restart requested in between was skipped.
                mIsNatReStartLock = false;
            }

            /// <summary>
            /// Closes discovery and the network manager, waits one second once if the manager still
            /// exists, destroys the discovery object, then sends the menu event.
            /// </summary>
            IEnumerator ShutdownNetwork()
            {
                Waitting.ShowWaitting(Languages.GetTextByKey("battle_close_net"));

                NatDiscovery.Instance.CloseDiscovery();
                NetworkManager.Shutdown();

                if (NetworkManager.singleton != null)
                {
                    yield return new WaitForSeconds(1);
                }

                UnityEngine.Object.Destroy(NatDiscovery.Instance.gameObject);

                EventMachine.SendEvent(CommonEventID.Event_Logic_EnterMenu);

                Waitting.CloseWitting();
            }
        }

        /// <summary>
        /// Handles the room: it starts the host or client when coming from Lobby, reports the room
        /// page for the mode and moves on to Battle or back to Lobby.
        /// </summary>
        class StateRoom : State<SystemBattle>
        {
            private SystemBattle mRoot;

            /// <summary>
            /// Set by the EnterRoom event and polled by StartClient as proof that the join
            /// finished.
            /// </summary>
            private bool _isEnterRoom;

            /// <summary>
            /// 是否为主机
            /// </summary>
            private bool IsHost
            {
                get
                {
                    // Only OnCreateRoom stores "localhost", so this is true just for the device
                    // that created the room.
                    return DataPool.FindChild("BattleData", "HostInfo", "IPAddress").GetValue<string>() == "localhost";
                }
            }

            public override void Enter(SystemBattle root)
            {
                mRoot = root;

                // Cleared on each entry so a confirmation from an earlier room cannot count for
                // this one.
                _isEnterRoom = false;

                // Networking starts only when coming from Lobby; returning from Battle keeps the
                // existing connection and only reports the room page.
                if (mRoot.mLastState.Equals(State.Lobby))
                {
                    if (IsHost)
                    {
                        mRoot.mCoroutineTool.StartCoroutine(StartHost());
                    }
                    else
                    {
                        mRoot.mCoroutineTool.StartCoroutine(StartClient());
                    }
                }

                string mode = DataPool.FindChild("BattleData", "HostInfo", "Mode").GetValue<string>();
                // Race, Arena and Team each map to their own room page; any other mode is only
                // logged and no page is sent.
                if (mode.Equals("Race"))
                {
                    ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real).SendCurrState(BRIRERELAppPage.MultiPlayerRoomRace, BRIRERELAppScene.Gaming);
                }
                else if (mode.Equals("Arena"))
                {
                    ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real).SendCurrState(BRIRERELAppPage.MultiPlayerRoomArena, BRIRERELAppScene.Gaming);
                }
                else if (mode.Equals("Team"))
                {
                    ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real).SendCurrState(BRIRERELAppPage.MultiPlayerRoomTeam, BRIRERELAppScene.Gaming);
                }
                else
                {
                    Debug.LogError("----->:unknown mode:" + mode);
                }

                EventMachine.Register(BattleEventID.EventID_UI2EnterLobby, OnBackToLobby);
                // A failed join and a UI request both lead back to Lobby through the same handler.
                EventMachine.Register(BattleEventID.EventID_AddRoomFailed, OnBackToLobby);
                EventMachine.Register(BattleEventID.EventID_EnterBattle, OnEnterBattle);
                EventMachine.Register(BattleEventID.EventID_EnterRoom, OnEnterRoom);
            }

            public override void Exit(SystemBattle root)
            {
                EventMachine.Unregister(BattleEventID.EventID_UI2EnterLobby, OnBackToLobby);
                EventMachine.Unregister(BattleEventID.EventID_AddRoomFailed, OnBackToLobby);
                EventMachine.Unregister(BattleEventID.EventID_EnterBattle, OnEnterBattle);
                EventMachine.Unregister(BattleEventID.EventID_EnterRoom, OnEnterRoom);

                // Lets the next state know it was entered from Room.
                mRoot.mLastState = State.Room;
            }

            void OnBackToLobby(params object[] args)
            {
                mRoot.mStateMachine.ChangeState(State.Lobby);
            }

            void OnEnterBattle(params object[] args)
            {
                mRoot.mStateMachine.ChangeState(State.Battle);
            }

            void OnEnterRoom(params object[] args)
            {
                _isEnterRoom = true;
            }

            /// <summary>
            /// Loads RoomScene and polls it each frame until done, then starts the host. A failed
            /// start returns to Lobby; otherwise room broadcasting begins and the code waits each
            /// frame until the network is active.
            /// </summary>
            IEnumerator StartHost()
            {
                Waitting.ShowWaitting(Languages.GetTextByKey("battle_creating_room"));

                // load room scene
                AsyncOperation asyn = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("RoomScene");
                while (!asyn.isDone)
                {
                    yield return null;
                }

                // start host
                if (NetworkManager.singleton.StartHost() == null)
                {
                    // StartHost returned null, meaning hosting failed, so the indicator is closed
                    // and the module returns to Lobby.
                    Waitting.CloseWitting();
                    mRoot.mStateMachine.ChangeState(State.Lobby);
                    yield break;
                }
                // Broadcasting starts only after the host is running, so discovered rooms can
                // already be joined.
                NatDiscovery.Instance.StartBroadcast();

                while (!NetworkManager.singleton.isNetworkActive)
                {
                    yield return null;
                }

                Waitting.CloseWitting();
            }

            /// <summary>
            /// Joins the host at the stored address and decides success within a shared budget of
            /// four half-second ticks across three waits.
            /// </summary>
            IEnumerator StartClient()
            {
                Waitting.ShowWaitting(Languages.GetTextByKey("battle_joining_room"));

                if (DataPool.FindChild("BattleData", "HostInfo", "IPAddress") == null)
                {
                    // With no stored address the coroutine ends at once.
                    yield break;
                }

                string ip = DataPool.FindChild("BattleData", "HostInfo", "IPAddress").GetValue<string>();

                // Listening stops before connecting, so this client no longer reacts to room
                // broadcasts.
                NatDiscovery.Instance.StopListener();

                NetworkManager.singleton.networkAddress = ip;
                NetworkManager.singleton.StartClient();

                // Worked budget: if the manager exists and is connected at once, the first two
                // loops use no ticks and EnterRoom gets up to 4 × 0.5 = 2 s. If connecting takes
                // three ticks, only 0.5 s remains for EnterRoom.
                int clock = 4;
                while (NetworkManager.singleton == null && clock > 0)
                {
                    clock--;
                    yield return new WaitForSeconds(0.5f);
                }

                // Polls the connection each tick and breaks as soon as the client reports
                // connected.
                while (clock > 0)
                {
                    if (NetworkManager.singleton == null)
                    {
                        yield return new WaitForSeconds(1.5f);

                        Waitting.CloseWitting();

                        yield break;
                    }

                    // A missing manager or client ends the attempt after a 1.5 s pause, with only
                    // the indicator closed.
                    if (NetworkManager.singleton.client == null)
                    {
                        yield return new WaitForSeconds(1.5f);

                        Waitting.CloseWitting();

                        yield break;
                    }

                    if (NetworkManager.singleton.client.isConnected)
                    {
                        break;
                    }

                    clock--;
                    yield return new WaitForSeconds(0.5f);
                }

                // Waits for the EnterRoom event with whatever ticks the connection loop left.
                while (!_isEnterRoom && clock > 0)
                {
                    clock--;
                    yield return new WaitForSeconds(0.5f);
                }

                // Not having entered here means either no connection or no EventID_EnterRoom within
                // the shared budget.
                if (!_isEnterRoom)
                {
                    InfoShow.ShowPrompt(Languages.GetTextByKey("battle_join_room_failed_net"), null, Languages.GetTextByKey("common_popup_normal"));
                    // 房间主机失败,自动回到大厅
                    mRoot.mStateMachine.ChangeState(State.Lobby);
                }

                // A short pause before the indicator closes, in both the success and the failure
                // path.
                yield return new WaitForSeconds(0.25f);

                Waitting.CloseWitting();
            }
        }

        /// <summary>
        /// Handles the running battle: it marks the server as playing, reports the page and
        /// analytics for the mode, pushes judge settings and returns to Room or Lobby.
        /// </summary>
        class StateBattle : State<SystemBattle>
        {
            private SystemBattle mRoot;

            public override void Enter(SystemBattle root)
            {
                mRoot = root;

                // Only the server flags play as started; Exit clears the same flag.
                if (NatDiscovery.Instance.isServer)
                {
                    NatDiscovery.Instance.IsPlaying = true;
                }

                string mode = DataPool.FindChild("BattleData", "HostInfo", "Mode").GetValue<string>();
                if (mode.Equals("Race"))
                {
                    ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real).SendCurrState(BRIRERELAppPage.MultiPlayerPlayingRace, BRIRERELAppScene.Gaming);
                    // Each mode sends the stay-duration analytic with true here, and Exit sends
                    // the same key with false.
                    EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_function_stay_duration", "battle_race", true);
                }
                else if (mode.Equals("Arena"))
                {
                    ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real).SendCurrState(BRIRERELAppPage.MultiPlayerPlayingArena, BRIRERELAppScene.Gaming);
                    EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_function_stay_duration", "battle_arena", true);
                }
                else if (mode.Equals("Team"))
                {
                    ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real).SendCurrState(BRIRERELAppPage.MultiPlayerPlayingTeam, BRIRERELAppScene.Gaming);
                    EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_function_stay_duration", "battle_team", true);
                }
                else
                {
                    Debug.LogError("----->:unknown mode:" + mode);
                }

                // Three judge switches are set to 0 before the multiplayer configuration table is
                // sent; the send callback ignores its result.
                ConfigurationManager.SetValue(0, "MultiPlayerConfigurationData", "JudgeConfiguration", "ArmorEnable", "value");
                ConfigurationManager.SetValue(0, "MultiPlayerConfigurationData", "JudgeConfiguration", "BloodCalcEnable", "value");
                ConfigurationManager.SetValue(0, "MultiPlayerConfigurationData", "JudgeConfiguration", "StickEnable", "value");
                ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real).SendJudgeConfiguration(ConfigurationManager.GetConfigurationTable(ConfigurationType.MultiPlayer), (value) => { });

                EventMachine.Register(BattleEventID.EventID_UI2EnterLobby, OnBackToLobby);
                EventMachine.Register(BattleEventID.EventID_ReturnToRoom, OnBackToRoom);
            }

            public override void Exit(SystemBattle root)
            {
                if (NatDiscovery.Instance.isServer)
                {
                    NatDiscovery.Instance.IsPlaying = false;
                }

                // Runs on every exit from Battle, whether to Room or to Lobby, and needs a
                // NetworkLobbyManager on the network manager's object.
                NetworkManager.singleton.GetComponent<NetworkLobbyManager>().ServerReturnToLobby();

                EventMachine.Unregister(BattleEventID.EventID_UI2EnterLobby, OnBackToLobby);
                EventMachine.Unregister(BattleEventID.EventID_ReturnToRoom, OnBackToRoom);

                // Guarded because stop deletes BattleData before ExitState, so HostInfo can be
                // gone when Battle exits.
                if (DataPool.FindChild("BattleData", "HostInfo", "Mode") != null)
                {
                    string mode = DataPool.FindChild("BattleData", "HostInfo", "Mode").GetValue<string>();
                    if (mode.Equals("Race"))
                    {
                        EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_function_stay_duration", "battle_race", false);
                    }
                    else if (mode.Equals("Arena"))
                    {
                        EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_function_stay_duration", "battle_arena", false);
                    }
                    else if (mode.Equals("Team"))
                    {
                        EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_function_stay_duration", "battle_team", false);
                    }
                    else
                    {
                        Debug.LogError("----->:unknown mode:" + mode);
                    }
                }

                mRoot.mLastState = State.Battle;
            }

            void OnBackToLobby(params object[] args)
            {
                // BattleEnd is sent with 0 before leaving, and only when Lobby is chosen from the
                // battle.
                EventMachine.SendEvent(BattleEventID.EventID_BattleEnd, 0);
                mRoot.mStateMachine.ChangeState(State.Lobby);
            }

            void OnBackToRoom(params object[] args)
            {
                // Room.Enter will see mLastState as Battle and so will not start a new host or
                // client.
                mRoot.mStateMachine.ChangeState(State.Room);
            }
        }

        /// <summary>
        /// Has no overrides, so entering it adds no behaviour of its own; it exists only as the
        /// final target for ExitState.
        /// </summary>
        class StateExit : State<SystemBattle>
        {

        }

        #endregion
    }
}
