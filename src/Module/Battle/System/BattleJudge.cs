using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using COMMON;
using LOGIC;
using UnityEngine;
using UnityEngine.Networking;

namespace Module.Battle.System
{
    /// <summary>
    /// Base of the match judges (one per mode, spawned by the server in the battle scene). It
    /// readies every player's robot - the judge table, then the players' battle info - announces
    /// the match stages to the players and gives the modes their players.
    /// </summary>
    public abstract class BattleJudge : NetworkBehaviour
    {
        public enum state
        {
            Init = 0,
            Ready,
            Start,
            Playing,
            Pause,
            GameEnd
        }

        /// <summary>
        /// How often a table or info no player has confirmed yet is sent again.
        /// </summary>
        private const float ResendInterval = 1f;

        protected state mState = state.Init;

        private bool mIsServerRunning = false;

        /// <summary>
        /// Server side. Entering Ready, Playing, Pause or GameEnd is announced to the players as
        /// the matching JudgeStage; Start turns into Playing on the next frame.
        /// </summary>
        public state State
        {
            get { return mState; }
            set
            {
                if (mState == value)
                {
                    return;
                }
                mState = value;
                switch (value)
                {
                    case state.Ready:
                        RpcJudgeStateChange(JudgeStage.BattleInfoInjected);
                        break;
                    case state.Playing:
                        RpcJudgeStateChange(JudgeStage.AdjustBattle);
                        break;
                    case state.Pause:
                    case state.GameEnd:
                        RpcJudgeStateChange(JudgeStage.GermBreak);
                        break;
                }
            }
        }

        public static GameObject GetPlayerPrefab(string mode)
        {
            return Resources.Load<GameObject>("BattleJudge/Battle" + mode + "/BattlePlayer" + mode);
        }

        /// <summary>
        /// Server side: spawns the judge of the mode, which then runs the match.
        /// </summary>
        public static void CreateJudge(string mode)
        {
            GameObject judge = (GameObject)Instantiate(Resources.Load("BattleJudge/Battle" + mode + "/BattleJudge" + mode));
            NetworkServer.Spawn(judge);
        }

        public override void OnStartServer()
        {
            base.OnStartServer();
            mIsServerRunning = true;
            ServerStart();
        }

        public virtual void ServerStart()
        {
        }

        public virtual void ServerStop()
        {
        }

        void Update()
        {
            if (mIsServerRunning && mState == state.Start)
            {
                State = state.Playing;
            }
        }

        /// <summary>
        /// The judge stops when it leaves the network (scene change, shutdown), before the
        /// players that go with it are destroyed.
        /// </summary>
        public override void OnNetworkDestroy()
        {
            base.OnNetworkDestroy();
            StopServer();
        }

        void OnDestroy()
        {
            StopServer();
        }

        void StopServer()
        {
            if (mIsServerRunning)
            {
                mIsServerRunning = false;
                StopAllCoroutines();
                ServerStop();
            }
        }

        /// <summary>
        /// Every player of the match (the judge seat included).
        /// </summary>
        protected T[] GetAllPlayers<T>() where T : BattlePlayer
        {
            return FindObjectsOfType<T>();
        }

        protected T GetPlayer<T>(int id) where T : BattlePlayer
        {
            foreach (T player in GetAllPlayers<T>())
            {
                if (player.ID == id)
                {
                    return player;
                }
            }
            return null;
        }

        /// <summary>
        /// The players that drive a robot: all but the judge seat.
        /// </summary>
        List<BattlePlayer> GetRobotPlayers()
        {
            List<BattlePlayer> players = new List<BattlePlayer>();
            foreach (BattlePlayer player in GetAllPlayers<BattlePlayer>())
            {
                if (player.TeamID != (int)ETeamType.EJudge)
                {
                    players.Add(player);
                }
            }
            return players;
        }

        /// <summary>
        /// Readies the match: waits for every robot player's client, sends the judge table until
        /// each robot took it, then the players' battle info (id and skills) likewise, announces
        /// the injected info, starts the robots' game and goes to Start.
        /// </summary>
        protected IEnumerator JudgeReady()
        {
            State = state.Init;
            yield return StartCoroutine(WaitPlayers(BattlePlayer.state.ClientReady, null));

            string table = ConfigurationManager.GetConfigurationTable(ConfigurationType.MultiPlayer);
            yield return StartCoroutine(WaitPlayers(BattlePlayer.state.ConfigReady, () => RpcSyncConfiguration(table)));

            yield return StartCoroutine(WaitPlayers(BattlePlayer.state.BattleInfoReady, () => RpcSyncBattleInfo(GetBattleInfo())));

            State = state.Ready;
            yield return new WaitForSeconds(1f);

            RpcJudgeStateChange(JudgeStage.BattleStart);
            yield return new WaitForSeconds(1f);

            State = state.Start;
        }

        IEnumerator WaitPlayers(BattlePlayer.state target, Action send)
        {
            float lastSend = float.MinValue;
            while (true)
            {
                List<BattlePlayer> players = GetRobotPlayers();
                bool ready = players.Count > 0;
                foreach (BattlePlayer player in players)
                {
                    if (player.State < target)
                    {
                        ready = false;
                        break;
                    }
                }
                if (ready)
                {
                    yield break;
                }
                if (send != null && Time.time - lastSend >= ResendInterval)
                {
                    lastSend = Time.time;
                    send();
                }
                yield return null;
            }
        }

        /// <summary>
        /// The robot players' ids and skills for the robots' judge systems: the count, then
        /// id,skillA,skillB for each, every value followed by a comma.
        /// </summary>
        string GetBattleInfo()
        {
            List<BattlePlayer> players = GetRobotPlayers();
            StringBuilder sb = new StringBuilder();
            sb.Append(players.Count + ",");
            foreach (BattlePlayer player in players)
            {
                sb.Append(player.ID + "," + player.SkillAID + "," + player.SkillBID + ",");
            }
            return sb.ToString();
        }

        [ClientRpc]
        void RpcSyncConfiguration(string table)
        {
            EventMachine.SendEvent(BattleEventID.EventID_RobotSyncConfiguration, table);
        }

        [ClientRpc]
        void RpcSyncBattleInfo(string info)
        {
            EventMachine.SendEvent(BattleEventID.EventID_RobotSyncBattleInfo, info);
        }

        [ClientRpc]
        void RpcJudgeStateChange(int stage)
        {
            EventMachine.SendEvent(BattleEventID.EventID_JudgeStateChange, stage);
        }
    }
}
