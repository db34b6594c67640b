/*
 * Runs the lobby-to-battle flow on top of Unity's NetworkLobbyManager. On host or client start it
 * reads the mode and player limit from DataPool's BattleData/HostInfo, loads that mode's prefabs,
 * and hooks EventMachine events and Wi-Fi SSID changes. A true room-ready event, or a client
 * leaving the lobby, leads to ChangeToBattle. That method checks that every child AutoLobbyPlayer
 * is ready, caps maxPlayers at the current count and assigns per-team player IDs. It then starts a
 * three-second countdown that switches to playScene only if everyone is still ready. A
 * DeviceConnectListener component is added on entering battle and removed on entering the lobby or
 * a room.
 */
using COMMON;
using LOGIC;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.SceneManagement;

namespace Module.Battle.System
{
    public class AutoNetworkManager : NetworkLobbyManager
    {
        /// <summary>
        /// Holds the last SSID seen. The "none" start value means the first SSID reported is only
        /// stored and raises no change event.
        /// </summary>
        string mWifiName = "none";
        /// <summary>
        /// Unregisters exactly the handlers and SSID callback added in OnStartClient, so the same
        /// method groups must be used in both places.
        /// </summary>
        void OnDestroy()
        {
            EventMachine.Unregister(BattleEventID.EventID_RPCRoomReadySuccess, OnRoomReadySuccess);
            EventMachine.Unregister(BattleEventID.EventID_EnterLobby, OnDestroyDeviceConnectListener);
            EventMachine.Unregister(BattleEventID.EventID_EnterRoom, OnDestroyDeviceConnectListener);
            EventMachine.Unregister(BattleEventID.EventID_EnterBattle, OnCreateDeviceConnectListener);

            BRIRERELNetworkManager.DefaultManager().OnSSIDChanged -= OnWifiSSIDChange;
        }

        public override void OnStartHost()
        {
            Debug.Log("OnStartHost");
            // The host takes its player cap from HostInfo/MaxNum, and minPlayers is zeroed so no
            // minimum count applies.
            maxPlayers = DataPool.FindChild("BattleData", "HostInfo", "MaxNum").GetValue<int>();
            minPlayers = 0;

            string strMode = DataPool.FindChild("BattleData", "HostInfo", "Mode").GetValue<string>();

            // Prefabs are chosen by mode string before the base call, so they are set when the
            // lobby starts. For example, mode "Team" loads
            // "BattleJudge/BattleTeam/LobbyPlayerTeam".
            gamePlayerPrefab = BattleJudge.GetPlayerPrefab(strMode);
            lobbyPlayerPrefab = Resources.Load<NetworkLobbyPlayer>("BattleJudge/Battle" + strMode + "/LobbyPlayer" + strMode);

            base.OnStartHost();   

            // Creates the net heartbeat through a ClockMachine clock with a delay argument of 1,
            // not inline during host start.
            Base.TOOL.Singleton<Base.TOOL.ClockMachine>.It.CreateClock(1, () => {
                NetHeartbetTest.CreateNetHeartbet();
            });
        }

        /// <summary>
        /// Resolves the same mode prefabs as the host, so both ends spawn matching lobby and game
        /// player objects.
        /// </summary>
        public override void OnStartClient(NetworkClient lobbyClient)
        {
            Debug.Log("OnStartClient");
            string strMode = DataPool.FindChild("BattleData", "HostInfo", "Mode").GetValue<string>();

            gamePlayerPrefab = BattleJudge.GetPlayerPrefab(strMode);
            lobbyPlayerPrefab = Resources.Load<NetworkLobbyPlayer>("BattleJudge/Battle" + strMode + "/LobbyPlayer" + strMode);

            base.OnStartClient(lobbyClient);                   

            // These handlers stay registered until OnDestroy.
            EventMachine.Register(BattleEventID.EventID_RPCRoomReadySuccess, OnRoomReadySuccess);
            EventMachine.Register(BattleEventID.EventID_EnterLobby, OnDestroyDeviceConnectListener);
            EventMachine.Register(BattleEventID.EventID_EnterRoom, OnDestroyDeviceConnectListener);
            EventMachine.Register(BattleEventID.EventID_EnterBattle, OnCreateDeviceConnectListener);

            BRIRERELNetworkManager.DefaultManager().OnSSIDChanged += OnWifiSSIDChange;
            // Called once with the current SSID so mWifiName is seeded. Because it still holds
            // "none", this first call sends no event.
            OnWifiSSIDChange(BRIRERELNetworkManager.DefaultManager().SSID);

        }

        public override void OnStopClient()
        {
            base.OnStopClient();            
            // Leaving as a client sends EnterLobby, which among other things removes any
            // DeviceConnectListener through the handler registered above.
            EventMachine.SendEvent(BattleEventID.EventID_EnterLobby);   
        }

        public override void OnLobbyClientDisconnect(NetworkConnection conn)
        {
            EventMachine.SendEvent(BattleEventID.EventID_Disconnect);            
        }

        public override void OnLobbyClientAddPlayerFailed()
        {
            EventMachine.SendEvent(BattleEventID.EventID_AddRoomFailed);
            
        }

        /// <summary>
        /// Left empty so the base class, which by default changes to the play scene when all
        /// players are ready, does not switch scenes itself. The switch happens in Start2Battle
        /// after the countdown.
        /// </summary>
        public override void OnLobbyServerPlayersReady()
        {

        }

        /// <summary>
        /// Ignored once in the play scene. In the lobby, readiness is rechecked on a 0.5 clock, by
        /// which time the disconnected player's object can be gone.
        /// </summary>
        public override void OnLobbyServerDisconnect(NetworkConnection conn)
        {
            if (SceneManager.GetActiveScene().name == playScene)
            {
                return;
            }  
            Base.TOOL.Singleton<Base.TOOL.ClockMachine>.It.CreateClock(0.5f, () => {
                if (IsAllPlayersReady())
                {
                    OnLobbyServerPlayersReady();
                }
            }); 
        }

        /// <summary>
        /// In the lobby, a delayed ChangeToBattle tries to start the battle with the players who
        /// remain. It does nothing unless all of them are ready.
        /// </summary>
        public override void OnLobbyClientExit()
        {
            base.OnLobbyClientExit();
            if(SceneManager.GetActiveScene().name == playScene)
            {
                return;
            }
            Base.TOOL.Singleton<Base.TOOL.ClockMachine>.It.CreateClock(0.5f, () => {
                ChangeToBattle();
            });  
        }

        /// <summary>
        /// Entering RoomScene restores maxPlayers from config, undoing the cap ChangeToBattle sets.
        /// Entering BattleScene creates the judge for the configured mode.
        /// </summary>
        public override void OnLobbyServerSceneChanged(string sceneName)
        {            
            base.OnLobbyServerSceneChanged(sceneName);
            if(sceneName == "RoomScene")
            {
                maxPlayers = DataPool.FindChild("BattleData", "HostInfo", "MaxNum").GetValue<int>();
            }else if(sceneName == "BattleScene")
            {
               BattleJudge.CreateJudge(DataPool.FindChild("BattleData", "HostInfo", "Mode").GetValue<string>()) ;                
            }

        }

        /// <summary>
        /// Sends RoomAllReady with the 3-second duration, then subtracts frame time once per frame.
        /// At 60 fps that is about 180 frames. Any player becoming unready ends the wait early; the
        /// check afterwards then fails and maxPlayers is reset so others can join again.
        /// </summary>
        IEnumerator Start2Battle()
        {
            float clock = 3f;
            EventMachine.SendEvent(BattleEventID.EventID_RoomAllReady, clock);
            while (clock >= 0)
            {
                if (!IsAllPlayersReady())
                {
                    break;
                }
                clock -= Time.deltaTime;
                yield return null;
            }
            if (IsAllPlayersReady())
            {               
                ServerChangeScene(playScene);
            }
            else
            {
                maxPlayers = DataPool.FindChild("BattleData", "HostInfo", "MaxNum").GetValue<int>();
            }
        }

        /// <summary>
        /// Returns true when there are no AutoLobbyPlayer children. Otherwise it stops at the first
        /// unready player and logs that player's name.
        /// </summary>
        bool IsAllPlayersReady()
        {
            bool isReady = true;
            AutoLobbyPlayer[] playerArray = GetComponentsInChildren<AutoLobbyPlayer>();

            foreach (var value in playerArray)
            {
                if (!value.IsReady)
                {
                    Debug.Log("IsAllPlayersReady:" + value.PlayerName);
                    isReady = false;
                    break;
                }
            }

            return isReady;
        }

        /// <summary>
        /// Gives each player id = 16 / teamCount * teamID + its index within the team, with integer
        /// division. For teamCount 2, team 0 gets 0, 1, … and team 1 gets 8, 9, …; for teamCount 3,
        /// team 2 starts at 10. Index order follows GetComponentsInChildren, and teamCount must be
        /// nonzero.
        /// </summary>
        void ConfigurationPlayerID()
        {
            int teamCount = DataPool.FindChild("BattleData", "HostInfo", "TeamCount").GetValue<int>();
            AutoLobbyPlayer[] playerArray = GetComponentsInChildren<AutoLobbyPlayer>();
            Dictionary<int, int> teams = new Dictionary<int, int>();
            for (int i = 0; i < playerArray.Length; i++)
            {
                int teamID = playerArray[i].TeamID;
                if (!teams.ContainsKey(teamID))
                {
                    teams[teamID] = 0;
                }
                int id = 16 / teamCount * teamID + teams[teamID];
                teams[teamID]+= 1;
                playerArray[i].CallCmdChangeID(id);
                playerArray[i].CallCmdChangeTeamCount(teamCount);
                playerArray[i].CallCmdSetSimulator();

                Debug.LogWarning("battle----->ConfigurationPlayerID: teamID" + teamID);
                Debug.LogWarning("battle----->ConfigurationPlayerID: id" + id);
                Debug.LogWarning("battle----->ConfigurationPlayerID: teamCount" + teamCount);
                Debug.LogWarning("battle----->ConfigurationPlayerID: teams[teamID]" + teams[teamID]);
                
            }
        }

        /// <summary>
        /// args[0] must be a bool; only true starts the battle attempt.
        /// </summary>
        void OnRoomReadySuccess(params object[] args)
        {
            bool isReady = (bool)args[0];
            Debug.Log("OnRoomReadySuccess------------>" + isReady);
            if (isReady)
            {
                ChangeToBattle();
            }

        }

        /// <summary>
        /// Players whose local TeamID is -1 get no listener, and an existing listener is never
        /// duplicated.
        /// </summary>
        void OnCreateDeviceConnectListener(params object[] args)
        {
            if(DataPool.FindChild("BattleData", "LocalPlayerData", "TeamID").GetValue<int>() == -1)
            {
                return;
            }
            if(gameObject.GetComponent<DeviceConnectListener>() == null)
                gameObject.AddComponent<DeviceConnectListener>();
        }

        void OnDestroyDeviceConnectListener(params object[] args)
        {
            if(gameObject.GetComponent<DeviceConnectListener>() != null)
            Destroy(GetComponent<DeviceConnectListener>());
        }

        /// <summary>
        /// Caps maxPlayers at the current player count so no one joins during the countdown,
        /// assigns IDs, then starts Start2Battle. The single-player branch takes those same steps
        /// and returns early.
        /// </summary>
        void ChangeToBattle()
        {
            AutoLobbyPlayer[] playerArray = GetComponentsInChildren<AutoLobbyPlayer>();
            Debug.Log("OnLobbyServerPlayersReady:" + playerArray.Length);
            if (!IsAllPlayersReady())
            {
                return;
            }
            Debug.Log("OnLobbyServerPlayersReady2:" + playerArray.Length);
            if (playerArray.Length == 1)
            {
                maxPlayers = playerArray.Length;
                ConfigurationPlayerID();
                StartCoroutine(Start2Battle());
                return;
            }

            string strMode = DataPool.FindChild("BattleData", "HostInfo", "Mode").GetValue<string>();
            if (string.Equals(strMode, "Team"))
            {
                int count0 = 0;
                int count1 = 0;
                for (int i = 0; i < playerArray.Length; i++)
                {
                    AutoLobbyPlayer value = playerArray[i];
                    if (value.TeamID == 0)
                    {
                        count0 += 1;
                    }
                    else if (value.TeamID == 1)
                    {
                        count1 += 1;
                    }

                }
            }

            maxPlayers = playerArray.Length;

            ConfigurationPlayerID();
            StartCoroutine(Start2Battle());
        }

        /// <summary>
        /// Sends WifiSSIDChange only when the SSID differs from the stored one and a real value was
        /// stored before.
        /// </summary>
        void OnWifiSSIDChange(string wifiName)
        {
            if (mWifiName != wifiName)
            {
                if (mWifiName != "none")
                    EventMachine.SendEvent(COMMON.CommonEventID.EventID_WifiSSIDChange, wifiName);
                mWifiName = wifiName;
            }
        }
        
    }
}
