/*
 * Tracks one team-match player's credit on the server and moves its robot through the states
 * alive, dead, injured and revived. Hit and kill events are subscribed in OnStartServer and marker
 * events in PlayerStart; PlayerStop removes all four. Each instance keeps only the events naming
 * its own ID and raises EventID_UpdateScore with that ID so the judge can recount. ChangeHP moves
 * ENormal to EDead once. If revival is allowed, Injured moves the player to BadInjured after the
 * wait, and only a revive-point marker read in that state calls Revive.
 */
using System.Collections;
using System.Runtime.InteropServices;
using COMMON;
using LOGIC;
using UnityEngine;
using UnityEngine.Networking;

namespace Module.Battle.System
{
    /// <summary>
    /// A player of the team match (blue against red, the judge seat on team -1). The server keeps
    /// its kills, deaths, damage and hold credit, from which the judge scores it. The local
    /// player reports the markers its robot reads (EventID_GetStrongholdMarker): a stronghold
    /// while alive, the revive point while injured. A killed robot stays out unless the room
    /// allows revival: then it is injured after DeadToInjured seconds and revives, invincible for
    /// ReviveGodTime seconds, at the revive point.
    /// </summary>
    public class BattlePlayerTeam : BattlePlayer
    {
        [SyncVar]
        public int mScore = 0;
        /// <summary>
        /// Nothing in this class adds to it; it is written through NetworkmHoldCount.
        /// </summary>
        [SyncVar]
        public float mHoldCount = 0;
        [SyncVar]
        public int mKillCount = 0;
        [SyncVar]
        public int mDeadCount = 0;
        [SyncVar]
        public float mDamageDone = 0;

        /// <summary>
        /// Not a SyncVar, so it changes only where ChangeHP, Injured and Revive run for this
        /// instance.
        /// </summary>
        private PlayerStateInBattle mLifeState = PlayerStateInBattle.ENormal;

        public PlayerStateInBattle LifeState
        {
            get { return mLifeState; }
        }

        public override void OnStartServer()
        {
            base.OnStartServer();
            EventMachine.Register(BattleEventID.EventID_RobotAttackSuccess, OnAttackSuccess);
            EventMachine.Register(BattleEventID.EventID_RobotKillSuccess, OnKillSuccess);
        }

        public override void PlayerStart()
        {
            base.PlayerStart();
            EventMachine.Register(BattleTeamEventID.EventID_GetStrongholdMarker, OnGetStrongholdMarker);
            EventMachine.Register(CommonEventID.Event_RobotCatchMarker, OnRobotCatchMarker);
        }

        public override void PlayerStop()
        {
            EventMachine.Unregister(BattleEventID.EventID_RobotAttackSuccess, OnAttackSuccess);
            EventMachine.Unregister(BattleEventID.EventID_RobotKillSuccess, OnKillSuccess);
            EventMachine.Unregister(BattleTeamEventID.EventID_GetStrongholdMarker, OnGetStrongholdMarker);
            EventMachine.Unregister(CommonEventID.Event_RobotCatchMarker, OnRobotCatchMarker);
            base.PlayerStop();
        }

        void OnAttackSuccess(params object[] args)
        {
            // args[0] is the attacker's ID and args[1] the damage as a boxed float; hits by other
            // players are skipped.
            if ((int)args[0] != ID)
            {
                return;
            }
            mDamageDone += (float)args[1];
            // Damage adds no score here; the event carries the ID so the score can be worked out
            // from the synced counters.
            EventMachine.SendEvent(BattleTeamEventID.EventID_UpdateScore, ID);
        }

        void OnKillSuccess(params object[] args)
        {
            if ((int)args[0] == ID)
            {
                mKillCount++;
                // EventID_KillSuccess goes out before the score update, and only for the killer.
                EventMachine.SendEvent(BattleTeamEventID.EventID_KillSuccess, ID);
                EventMachine.SendEvent(BattleTeamEventID.EventID_UpdateScore, ID);
            }
            // This check is independent of the killer check, so a player named as both is counted
            // twice and raises two score updates.
            if ((int)args[1] == ID)
            {
                mDeadCount++;
                EventMachine.SendEvent(BattleTeamEventID.EventID_UpdateScore, ID);
            }
        }

        /// <summary>
        /// args[0] is the marker's EMarkerId value.
        /// </summary>
        void OnGetStrongholdMarker(params object[] args)
        {
            int markerID = (int)args[0];
            // The revive point is handled first and always returns, so it never reaches the server
            // as a stronghold, whatever the life state.
            if (markerID == (int)EMarkerId.EMarkerId_Reviver)
            {
                if (mLifeState == PlayerStateInBattle.BadInjured)
                {
                    Revive();
                }
                return;
            }
            // A robot that is dead or injured sends nothing, and neither does a marker read
            // outside Playing.
            if (mLifeState == PlayerStateInBattle.ENormal && State == state.Playing)
            {
                CmdCatchStrongholdMarker(markerID);
            }
        }

        /// <summary>
        /// Runs on the server's copy of this player and raises the capture there with this player's
        /// ID and the marker.
        /// </summary>
        [Command]
        void CmdCatchStrongholdMarker(int markerID)
        {
            EventMachine.SendEvent(BattleTeamEventID.EventID_CatchStrongholdMarker, ID, markerID);
        }

        public override void ChangeHP(float hp)
        {
            // Only the first non-positive hp while ENormal counts. Positive hp, and any hp while
            // EDead or BadInjured, change nothing, so rising HP does not revive a robot.
            if (hp > 0 || mLifeState != PlayerStateInBattle.ENormal)
            {
                return;
            }
            mLifeState = PlayerStateInBattle.EDead;
            mController.SetRobotState(RobotState.Dead);
            EventMachine.SendEvent(BattleTeamEventID.EventID_RobotDead, ID);
            // ReviveEnable is read at the moment of death. Missing data counts as no revival, and
            // the robot then stays EDead.
            Data revive = DataPool.FindChild("BattleData", "LocalJudgeData", "ReviveEnable");
            if (revive != null && revive.GetValue<bool>())
            {
                StartCoroutine(Injured());
            }
        }

        IEnumerator Injured()
        {
            // The wait is also sent as EventID_BadInjuredCD so a countdown can run alongside it.
            float wait = new BattleParamEntity().DeadToInjured;
            EventMachine.SendEvent(BattleTeamEventID.EventID_BadInjuredCD, wait);
            yield return new WaitForSeconds(wait);
            // The revive-point marker starts to work only from here.
            mLifeState = PlayerStateInBattle.BadInjured;
            mController.SetRobotState(RobotState.BadInjured);
        }

        void Revive()
        {
            // Reached only from a revive-point marker while BadInjured. The invincible time is
            // sent as EventID_InvincibleCD, and this class does nothing further when it runs out.
            mLifeState = PlayerStateInBattle.ENormal;
            mController.SetRobotState(RobotState.ReviveWithWudi);
            EventMachine.SendEvent(BattleTeamEventID.EventID_RobotRevive, ID);
            EventMachine.SendEvent(BattleTeamEventID.EventID_InvincibleCD, new BattleParamEntity().ReviveGodTime);
        }

        #region Network

        /// <summary>
        /// Assigning through this property lets SetSyncVar store the value and set mScore's dirty
        /// bit, 1024u, for the next sync.
        /// </summary>
        public int NetworkmScore
        {
            get { return mScore; }
            [param: In]
            set { SetSyncVar(value, ref mScore, 1024u); }
        }

        /// <summary>
        /// Does the same as NetworkmScore for mHoldCount, with the dirty bit 2048u.
        /// </summary>
        public float NetworkmHoldCount
        {
            get { return mHoldCount; }
            [param: In]
            set { SetSyncVar(value, ref mHoldCount, 2048u); }
        }

        #endregion
    }
}
