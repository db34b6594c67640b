using COMMON;
using LOGIC;
using UnityEngine;
using UnityEngine.Networking;

namespace Module.Battle.System
{
    /// <summary>
    /// A racer. The course runs between the markers 1 and 2: the start line (marker 1) is
    /// checkpoint 0, then 2, 1, 2, ... in that order; a lap ends at marker 1, the race after
    /// LapNum laps. The local player reports the markers its robot reads
    /// (EventID_GetStrongholdMarker); the server counts a checkpoint only when it is the next one
    /// and stamps it with the judge's race clock.
    /// </summary>
    public class BattlePlayerRace : BattlePlayer
    {
        public const int LapNum = 3;
        private static readonly int[] CheckPoints = { (int)EMarkerId.EMarkerId_1, (int)EMarkerId.EMarkerId_2 };

        [SyncVar]
        private int mCurrentCheckPointID = -1;
        [SyncVar]
        private long mCurrentCheckPointTime = 0;
        [SyncVar]
        private bool mIsRaceOver = false;
        [SyncVar]
        private int mFinalRank = -1;

        /// <summary>
        /// Server side: the judge's race clock in milliseconds.
        /// </summary>
        public long RaceTime { get; set; }

        /// <summary>
        /// Server side: set when a checkpoint is passed, cleared by the judge.
        /// </summary>
        public bool CurrentCheckPointIDChange { get; set; }

        /// <summary>
        /// Checkpoints passed, counting the start line as 0; -1 before it.
        /// </summary>
        public int CurrentCheckPointID
        {
            get { return mCurrentCheckPointID; }
        }

        public long CurrentCheckPointTime
        {
            get { return mCurrentCheckPointTime; }
            set { mCurrentCheckPointTime = value; }
        }

        public bool IsRaceOver
        {
            get { return mIsRaceOver; }
        }

        public int FinalRank
        {
            get { return mFinalRank; }
            set { mFinalRank = value; }
        }

        public int ColorID
        {
            get { return TeamID; }
        }

        public override void PlayerStart()
        {
            base.PlayerStart();
            EventMachine.Register(BattleTeamEventID.EventID_GetStrongholdMarker, OnGetMarker);
            EventMachine.Register(CommonEventID.Event_RobotCatchMarker, OnRobotCatchMarker);
            EventMachine.SendEvent(BattleRaceEventID.EventID_InitCheckPointUI, CheckPoints.Length);
            EventMachine.SendEvent(BattleRaceEventID.EventID_InitLapNumUI, LapNum);
        }

        public override void PlayerStop()
        {
            EventMachine.Unregister(BattleTeamEventID.EventID_GetStrongholdMarker, OnGetMarker);
            EventMachine.Unregister(CommonEventID.Event_RobotCatchMarker, OnRobotCatchMarker);
            base.PlayerStop();
        }

        /// <summary>
        /// args[0] is the marker's EMarkerId value. A course marker out of order is shown as a
        /// wrong checkpoint, unless it is the one just passed.
        /// </summary>
        void OnGetMarker(params object[] args)
        {
            int markerID = (int)args[0];
            if (State != state.Playing || mIsRaceOver || global::System.Array.IndexOf(CheckPoints, markerID) < 0)
            {
                return;
            }
            int next = mCurrentCheckPointID + 1;
            if (markerID == CheckPoints[next % CheckPoints.Length])
            {
                CmdPassCheckPoint(next);
                EventMachine.SendEvent(BattleRaceEventID.EventID_GetChekcPointUI, next);
                if (next > 0 && next % CheckPoints.Length == 0)
                {
                    EventMachine.SendEvent(BattleRaceEventID.EventID_ShowLapNumUI, next / CheckPoints.Length);
                }
            }
            else if (mCurrentCheckPointID < 0 || markerID != CheckPoints[mCurrentCheckPointID % CheckPoints.Length])
            {
                EventMachine.SendEvent(BattleRaceEventID.EventID_GetWrongChekcPointUI, markerID);
            }
        }

        [Command]
        void CmdPassCheckPoint(int checkPointID)
        {
            if (mIsRaceOver || checkPointID != mCurrentCheckPointID + 1)
            {
                return;
            }
            mCurrentCheckPointID = checkPointID;
            mCurrentCheckPointTime = RaceTime;
            CurrentCheckPointIDChange = true;
            if (checkPointID >= LapNum * CheckPoints.Length)
            {
                mIsRaceOver = true;
            }
        }
    }
}
