/*
 * Tracks one arena player's match credit on the server and runs its death and comeback.
 * OnStartServer subscribes each player instance to the shared hit and kill events. Every instance
 * hears every event, keeps only those naming its own ID, adds to its SyncVar counters and raises
 * EventID_UpdateRank after each change. ChangeHP starts a death at most once per life, guarded by
 * mIsDead, and the Revive coroutine clears that flag after the wait. PlayerStop removes the
 * subscriptions.
 */
using System.Collections;
using COMMON;
using LOGIC;
using UnityEngine;
using UnityEngine.Networking;

namespace Module.Battle.System
{
    /// <summary>
    /// A player of the arena (all against all, until time is out). The server keeps its credit -
    /// damage done, kills, deaths and the score from the battle parameters (HitScore a hit,
    /// KillScore a kill, DeadScore a death) - which the judge ranks. A robot that is killed
    /// comes back after DeadToInjured seconds, invincible for a while.
    /// </summary>
    public class BattlePlayerArena : BattlePlayer
    {
        [SyncVar]
        public int mKillCount = 0;
        [SyncVar]
        public int mDeadCount = 0;
        [SyncVar]
        public float mDamageDone = 0;
        [SyncVar]
        private int mScore = 0;
        [SyncVar]
        private int mRank = 0;

        /// <summary>
        /// Created once on the server and read for the per-hit, per-kill and per-death score steps;
        /// the revive wait reads a fresh BattleParamEntity instead.
        /// </summary>
        private BattleParamEntity mParam;
        /// <summary>
        /// Not a SyncVar. It stops a second zero-HP report in the same life from starting another
        /// Revive coroutine.
        /// </summary>
        private bool mIsDead = false;

        public int KillCount
        {
            get { return mKillCount; }
        }

        public int DeadCount
        {
            get { return mDeadCount; }
        }

        public float DamageDone
        {
            get { return mDamageDone; }
        }

        public int Score
        {
            get { return mScore; }
        }

        public int Rank
        {
            get { return mRank; }
            // The only writable credit here, because this class never works out a rank itself.
            set { mRank = value; }
        }

        public int ColorID
        {
            get { return TeamID; }
        }

        public override void OnStartServer()
        {
            base.OnStartServer();
            mParam = new BattleParamEntity();
            EventMachine.Register(BattleEventID.EventID_RobotAttackSuccess, OnAttackSuccess);
            EventMachine.Register(BattleEventID.EventID_RobotKillSuccess, OnKillSuccess);
        }

        public override void PlayerStop()
        {
            EventMachine.Unregister(BattleEventID.EventID_RobotAttackSuccess, OnAttackSuccess);
            EventMachine.Unregister(BattleEventID.EventID_RobotKillSuccess, OnKillSuccess);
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
            // A hit adds the fixed HitScore whatever its damage: hits of 10 and 40 add 50 to
            // mDamageDone but 2 × HitScore to mScore.
            mScore += mParam.HitScore;
            EventMachine.SendEvent(BattleArenaEventID.EventID_UpdateRank);
        }

        void OnKillSuccess(params object[] args)
        {
            int killerID = (int)args[0];
            int targetID = (int)args[1];
            // The killer and target checks are independent, so a player named as both in one kill
            // gets KillScore and DeadScore together.
            if (killerID == ID)
            {
                mKillCount++;
                mScore += mParam.KillScore;
            }
            if (targetID == ID)
            {
                mDeadCount++;
                mScore += mParam.DeadScore;
            }
            // Only the players in the kill ask for a re-rank, so one kill raises at most two
            // EventID_UpdateRank.
            if (killerID == ID || targetID == ID)
            {
                EventMachine.SendEvent(BattleArenaEventID.EventID_UpdateRank);
            }
        }

        public override void ChangeHP(float hp)
        {
            // Any hp at or below zero counts as a death; later reports are ignored until Revive
            // clears mIsDead.
            if (hp <= 0 && !mIsDead)
            {
                mIsDead = true;
                mController.SetRobotState(RobotState.Dead);
                EventMachine.SendEvent(BattleArenaEventID.EventID_RobotDead, ID);
                StartCoroutine(Revive());
            }
        }

        IEnumerator Revive()
        {
            float wait = new BattleParamEntity().DeadToInjured;
            EventMachine.SendEvent(BattleArenaEventID.EventID_BadInjuredCD, wait);
            yield return new WaitForSeconds(wait);
            // mIsDead is cleared only after the robot is back, so the whole wait counts as one
            // death.
            mController.SetRobotState(RobotState.ReviveWithWudi);
            mIsDead = false;
            EventMachine.SendEvent(BattleArenaEventID.EventID_RobotRevive, ID);
        }
    }
}
