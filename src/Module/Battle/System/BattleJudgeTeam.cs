/*
 * Referees a team battle on the server: it tracks captures of up to four strongholds, counts down
 * the match clock, and decides the winner, then sends the results to every client. ServerStart
 * registers the event handlers, reads which strongholds are enabled, and starts JudgeRunning.
 * JudgeRunning runs the ready, playing and settlement phases in order. While playing, each 0.2 s
 * tick checks the clock, checks for an eliminated team, and advances stronghold progress from the
 * players reported on each marker. State reaches clients through synced fields, whose dirty bits
 * must match OnSerialize and OnDeserialize, and through ClientRpc calls that raise local events.
 */
using Base.TOOL;
using COMMON;
using LOGIC;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;

namespace Module.Battle.System
{
    public class BattleJudgeTeam : BattleJudge
    {
        /// <summary>
        /// Length of one judge tick in seconds; JudgePlaying waits this long between checks, and
        /// each stronghold's presence clocks advance by this amount per tick.
        /// </summary>
        private const float JudgeInterval = 0.2f;
        /// <summary>
        /// A player stops counting as present on a marker once this many seconds pass without a new
        /// catch; at 0.2 s per tick that is three ticks (0.2, 0.4, 0.6).
        /// </summary>
        private const float MarkerInterval = 0.5f;
        /// <summary>
        /// Capture progress runs from -MaxProgress (red) to +MaxProgress (blue); GetScore also uses
        /// this value as its points-per-kill factor.
        /// </summary>
        private const int MaxProgress = 100;
        /// <summary>
        /// Progress each present player adds toward their side per tick, and also the amount added
        /// to that player's hold count per tick; one blue player alone takes 50 ticks (10 s) to go
        /// from 0 to 100.
        /// </summary>
        private const int UnitProgress = 2;

        /// <summary>
        /// Capture state of one marker. _Players and _Clocks are parallel lists, so index i of one
        /// always matches index i of the other.
        /// </summary>
        private class Stronghold
        {
            /// <summary>
            /// Signed capture progress: positive moves toward blue and negative toward red, kept
            /// within ±MaxProgress by StrongholdUpdate.
            /// </summary>
            public float _Progress = 0f;
            public int _markerid = -1;
            /// <summary>
            /// Owning team, or ENone while the marker is neutral.
            /// </summary>
            public ETeamType _Team = ETeamType.ENone;
            public List<int> _Players = new List<int>();
            public List<float> _Clocks = new List<float>();
            public Stronghold(EMarkerId markerID)
            {
                _markerid = (int)markerID;
            }

            /// <summary>
            /// Marks a player as present. A player already in the list has their clock reset to
            /// zero instead of being added again, so repeated catches never create duplicates.
            /// </summary>
            public void Catch(int playerID)
            {
                for (int i = 0; i < _Players.Count; ++i)
                {
                    if (_Players[i] == playerID)
                    {
                        _Clocks[i] = 0f;
                        return;
                    }
                }
                _Players.Add(playerID);
                _Clocks.Add(0f);
            }

            /// <summary>
            /// Ages every presence clock by delta and drops players whose clock reaches
            /// MarkerInterval, so a player stays counted only while new catches keep arriving.
            /// </summary>
            public void Update(float delta)
            {
                // Iterates backwards so that removing entry i does not shift the entries not yet
                // visited.
                for (int i = _Players.Count - 1; i >= 0; --i)
                {
                    _Clocks[i] += delta;
                    if (_Clocks[i] >= MarkerInterval)
                    {
                        _Players.RemoveRange(i, 1);
                        _Clocks.RemoveRange(i, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Stronghold totals per team, filled only when the playing phase ends without a winner;
        /// clients read them in RpcSynchronousResult.
        /// </summary>
        [SyncVar]
        private int mBlueStrongHoldCount = 0;
        [SyncVar]
        private int mRedStrongHoldCount = 0;
        /// <summary>
        /// Remaining seconds; -1 until Countdown loads the configured time. The hook runs on
        /// clients when the value changes.
        /// </summary>
        [SyncVar(hook = "TimeChange")]
        protected int mTime = -1;
        /// <summary>
        /// Winning team as an ETeamType value; -1000 means no winner has been decided yet, and the
        /// playing phase also uses that value to mean a draw.
        /// </summary>
        [SyncVar(hook = "BattleEnd")]
        protected int mWinTeamID = -1000;

        /// <summary>
        /// Enable flags for strongholds A–D: 1 means the stronghold is in play, 0 means it is off.
        /// They are set once from a bitmask by InitStrongHoldState.
        /// </summary>
        [SyncVar]
        private int mStrongHoldAState = 0;
        [SyncVar]
        private int mStrongHoldBState = 0;
        [SyncVar]
        private int mStrongHoldCState = 0;
        [SyncVar]
        private int mStrongHoldDState = 0;

        //据点
        private Stronghold mStronghold_A = new Stronghold(EMarkerId.EMarkerId_A);
        private Stronghold mStronghold_B = new Stronghold(EMarkerId.EMarkerId_B);
        private Stronghold mStronghold_C = new Stronghold(EMarkerId.EMarkerId_C);
        private Stronghold mStronghold_D = new Stronghold(EMarkerId.EMarkerId_D);

        private int mNeedHoldNum = 0;

        /// <summary>
        /// Server entry point: hooks the four battle events, then reads the stronghold flags before
        /// starting the coroutine, because JudgePlaying sends those flags to clients and tests them
        /// every tick.
        /// </summary>
        public override void ServerStart()
        {
            EventMachine.Register(BattleEventID.EventID_RobotDamageDone, OnRobotDamageDone);
            EventMachine.Register(BattleTeamEventID.EventID_CatchStrongholdMarker, OnCatchStrongholdMarker);
            EventMachine.Register(BattleTeamEventID.EventID_UpdateScore, OnUpdateScore);
            EventMachine.Register(BattleTeamEventID.EventID_UI2JudgePlay, OnJudgePlay);

            InitStrongHoldState();
            StartCoroutine(JudgeRunning());
        }

        /// <summary>
        /// Unregisters exactly the handlers ServerStart registered, so that a later ServerStart
        /// does not double-subscribe.
        /// </summary>
        public override void ServerStop()
        {
            EventMachine.Unregister(BattleEventID.EventID_RobotDamageDone, OnRobotDamageDone);
            EventMachine.Unregister(BattleTeamEventID.EventID_CatchStrongholdMarker, OnCatchStrongholdMarker);
            EventMachine.Unregister(BattleTeamEventID.EventID_UpdateScore, OnUpdateScore);
            EventMachine.Unregister(BattleTeamEventID.EventID_UI2JudgePlay, OnJudgePlay);
        }

        /// <summary>
        /// Handles a catch event with args[0] as the player id and args[1] as the marker id; marker
        /// ids outside A–D are ignored.
        /// </summary>
        void OnCatchStrongholdMarker(params object[] args)
        {
            int playerID = (int)args[0];
            int markerid = (int)args[1];

            switch ((EMarkerId)markerid)
            {
                case EMarkerId.EMarkerId_A:
                    {
                        CatchStrongholdMarker(markerid, playerID, mStrongHoldAState, mStronghold_A);
                        break;
                    }

                case EMarkerId.EMarkerId_B:
                    {
                        CatchStrongholdMarker(markerid, playerID, mStrongHoldBState, mStronghold_B);
                        break;
                    }

                case EMarkerId.EMarkerId_C:
                    {
                        CatchStrongholdMarker(markerid, playerID, mStrongHoldCState, mStronghold_C);
                        break;
                    }

                case EMarkerId.EMarkerId_D:
                    {
                        CatchStrongholdMarker(markerid, playerID, mStrongHoldDState, mStronghold_D);
                        break;
                    }
            }
        }

        /// <summary>
        /// Records the player on the stronghold if that stronghold is enabled and the player
        /// belongs to a team; strongHoldState is passed by value, so this reads the flag as it was
        /// when the event arrived.
        /// </summary>
        void CatchStrongholdMarker(int markerid, int playerid, int strongHoldState, Stronghold stronghold)
        {
            if (strongHoldState == 0)
            {
                return;
            }

            BattlePlayerTeam data = GetPlayer<BattlePlayerTeam>(playerid);
            // A TeamID of -1 means the player is on no team, and such players never count toward
            // capture.
            if (data.TeamID != -1)
            {
                stronghold.Catch(playerid);
            }
        }

        /// <summary>
        /// Expects args as killer id, target id, damage (float) and a kill flag. It always
        /// broadcasts the hit, and on a kill it also posts a kill message locally and broadcasts
        /// the kill.
        /// </summary>
        void OnRobotDamageDone(params object[] args)
        {
            int killerID = (int)args[0];
            int targetID = (int)args[1];
            float damage = (float)args[2];
            bool isKill = (bool)args[3];

            CallRpcAttackSuccess(killerID, damage);
            if (isKill)
            {
                EventMachine.SendEvent(BattleEventID.EventID_UI2PublicScreenInfo, BattlePublicScreenInfoType.Kill, killerID, targetID);
                CallRpcKillSuccess(killerID, targetID);
            }
        }

        /// <summary>
        /// Recomputes one player's score from their death, hold, kill and damage counts, stores it
        /// in the player's synced score, and reports the id, team and new score. StrongholdUpdate
        /// raises this event each time it adds hold count.
        /// </summary>
        void OnUpdateScore(params object[] args)
        {
            int playerID = (int)args[0];
            BattlePlayerTeam playerData = GetPlayer<BattlePlayerTeam>(playerID);
            playerData.NetworkmScore = GetScore(playerData.mDeadCount, (int)playerData.mHoldCount, playerData.mKillCount, (int)playerData.mDamageDone);
            EventMachine.SendEvent(BattleTeamEventID.EventID_JudgeScore, playerData.ID, playerData.TeamID, playerData.mScore);
        }

        /// <summary>
        /// Pauses or resumes the match from a UI event; JudgePlaying keeps waiting while the state
        /// is Pause, and the same flag is forwarded to clients.
        /// </summary>
        void OnJudgePlay(params object[] args)
        {
            bool play = (bool)args[0];
            State = play ? BattleJudge.state.Start : BattleJudge.state.Pause;
            CallRpcJudgePlay(play);
        }

        /// <summary>
        /// Runs the three phases in sequence; each yield waits for the nested coroutine to finish
        /// before the next one starts.
        /// </summary>
        private IEnumerator JudgeRunning()
        {
            yield return StartCoroutine(JudgeReady());
            yield return StartCoroutine(JudgePlaying());
            yield return StartCoroutine(JudgeSettlement());
        }

        /// <summary>
        /// Main match loop. It ends when the clock reaches zero, when JudgeTeamDead reports a
        /// result, or when one team holds every enabled stronghold, and then it settles the winner.
        /// </summary>
        protected IEnumerator JudgePlaying()
        {
            CallRpcSyncStrongHoldState();
            // Started by name so that StopCoroutine("Countdown") below can stop it. Unity runs the
            // coroutine up to its first yield right away, so mTime is loaded before the loop
            // condition reads it; without this the initial -1 would end the loop at once.
            StartCoroutine("Countdown");
            State = BattleJudge.state.Playing;
            // The && short-circuits, so StrongHoldAllHold, and with it all stronghold progress,
            // runs only while time remains and no team has been eliminated.
            while (mTime > 0 && JudgeTeamDead() == -1 && !StrongHoldAllHold())
            {
                yield return new WaitForSeconds(JudgeInterval);
                // While paused, the loop condition is not re-evaluated, so stronghold progress
                // does not advance until play resumes.
                while (mState == BattleJudge.state.Pause)
                {
                    yield return new WaitForSeconds(JudgeInterval);
                }
            }

            // Stops the clock at its current value so that the synced time is final when results
            // are gathered.
            StopCoroutine("Countdown");
            State = BattleJudge.state.GameEnd;

            // With no winner set yet, each team is credited one point per stronghold it owns; for
            // example, blue owning A and C and red owning B gives blue 2 against red 1, so blue
            // wins.
            if (mWinTeamID == -1000)
            {
                if (mStronghold_A._Team == ETeamType.EBlue)
                {
                    NetworkmBlueStrongHoldCount = mBlueStrongHoldCount + 1;
                }
                else if (mStronghold_A._Team == ETeamType.ERed)
                {
                    NetworkmRedStrongHoldCount = mRedStrongHoldCount + 1;
                }

                if (mStronghold_B._Team == ETeamType.EBlue)
                {
                    NetworkmBlueStrongHoldCount = mBlueStrongHoldCount + 1;
                }
                else if (mStronghold_B._Team == ETeamType.ERed)
                {
                    NetworkmRedStrongHoldCount = mRedStrongHoldCount + 1;
                }

                if (mStronghold_C._Team == ETeamType.EBlue)
                {
                    NetworkmBlueStrongHoldCount = mBlueStrongHoldCount + 1;
                }
                else if (mStronghold_C._Team == ETeamType.ERed)
                {
                    NetworkmRedStrongHoldCount = mRedStrongHoldCount + 1;
                }

                if (mStronghold_D._Team == ETeamType.EBlue)
                {
                    NetworkmBlueStrongHoldCount = mBlueStrongHoldCount + 1;
                }
                else if (mStronghold_D._Team == ETeamType.ERed)
                {
                    NetworkmRedStrongHoldCount = mRedStrongHoldCount + 1;
                }

                // On equal counts no winner is set, and the branch below falls back to player
                // scores.
                if (mBlueStrongHoldCount > mRedStrongHoldCount)
                {
                    NetworkmWinTeamID = (int)ETeamType.EBlue;
                }
                else if (mBlueStrongHoldCount < mRedStrongHoldCount)
                {
                    NetworkmWinTeamID = (int)ETeamType.ERed;
                }

                // Pauses for two seconds after the stronghold count, before the score fallback and
                // the end of the phase.
                yield return new WaitForSeconds(2f);
            }

            // Tie-break by the sum of each team's player scores, computed with the same GetScore
            // formula; players on other teams are skipped.
            if (mWinTeamID == -1000)
            {
                float blueScore = 0f;
                float redScore = 0f;

                foreach (BattlePlayerTeam pdata in GetAllPlayers<BattlePlayerTeam>())
                {
                    int score = GetScore(pdata.mDeadCount, (int)pdata.mHoldCount, pdata.mKillCount, (int)pdata.mDamageDone);
                    switch ((ETeamType)pdata.TeamID)
                    {
                        case ETeamType.EBlue:
                            blueScore += score;
                            break;
                        case ETeamType.ERed:
                            redScore += score;
                            break;
                        default:
                            break;
                    }
                }

                if (blueScore > redScore)
                {
                    NetworkmWinTeamID = (int)ETeamType.EBlue;
                }
                else if (blueScore < redScore)
                {
                    NetworkmWinTeamID = (int)ETeamType.ERed;
                }
                else
                {
                    // Equal team scores leave the result at -1000, a draw. On a host the setter
                    // still runs the BattleEnd hook, even though the value is unchanged.
                    NetworkmWinTeamID = -1000;
                }
            }
        }

        /// <summary>
        /// Serializes every player's results into one tagged string, sends it together with the
        /// player count to clients, waits three seconds and then asks to return to the room.
        /// </summary>
        private IEnumerator JudgeSettlement()
        {
            string data = "";
            // Writes each record as Tag[value] pairs, e.g. ID[3]TeamID[0]HP[0]...;
            // RpcSynchronousResult reads the fields in this same order, so the two must change
            // together.
            foreach (BattlePlayerTeam pdata in GetAllPlayers<BattlePlayer>())
            {
                data += "ID[" + pdata.ID + "]";
                data += "TeamID[" + pdata.TeamID + "]";
                data += "HP[" + pdata.HP + "]";
                data += "DamageDone[" + pdata.mDamageDone + "]";
                data += "Name[" + pdata.Name + "]";
                data += "AvatarID[" + pdata.AvaterID + "]";
                data += "KillCount[" + pdata.mKillCount + "]";
                data += "DeadCount[" + pdata.mDeadCount + "]";
                data += "HoldCount[" + (int)pdata.mHoldCount + "]";
                data += "TeamNum[" + pdata.TeamNum + "]";
                data += "Score[" + pdata.mScore + "]";
            }
            // The count sent here tells the receiver how many records to parse, so it must match
            // the number of records written above.
            CallRpcSynchronousResult(GetAllPlayers<BattlePlayer>().Length, data);

            yield return new WaitForSeconds(3f);
            EventMachine.SendEvent(BattleEventID.EventID_ReturnToRoom);
        }

        /// <summary>
        /// Loads the match length from configuration, dividing it by 1000 (so 300000 becomes 300
        /// seconds), then counts down once per second.
        /// </summary>
        protected IEnumerator Countdown()
        {
            NetworkmTime = ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "JudgeConfiguration", "Time", "value") / 1000;
            while (mTime > 0)
            {
                yield return new WaitForSeconds(1f);
                // The clock only ticks while the state is Playing, so it stays frozen through a
                // pause or any other state.
                if (mState == BattleJudge.state.Playing)
                {
                    NetworkmTime = mTime - 1;
                }
            }
        }

        [ClientRpc]
        void RpcJudgePlay(bool value)
        {
            EventMachine.SendEvent(BattleTeamEventID.EventID_JudgePlay, value);
        }

        /// <summary>
        /// Client side of a stronghold update. It forwards every field as an event, then announces
        /// on screen only when a team has completed a capture.
        /// </summary>
        [ClientRpc]
        void RpcHoldStrongholdResult(int id, int teamid, string name, int avatarID, int markerid, float progress, bool pulldown, int holdstrongTeamID, int teamNum)
        {
            // The event's argument order (markerid, progress, avatarID…) differs from this
            // method's parameter order; listeners depend on the event's order.
            EventMachine.SendEvent(BattleTeamEventID.EventID_HoldStrongholdResult, id, teamid, name, markerid, progress, avatarID, pulldown, holdstrongTeamID, teamNum);

            // progress arrives divided by MaxProgress, so |progress| ≥ 1 means the marker sits at
            // an end. A neutralisation flips ownership near zero, so it sets pulldown without
            // showing an announcement.
            if (pulldown && Mathf.Abs(progress) >= 1f)
            {
                string pointName = "";
                switch ((EMarkerId)markerid)
                {
                    case EMarkerId.EMarkerId_A:
                        pointName = "A";
                        break;
                    case EMarkerId.EMarkerId_B:
                        pointName = "B";
                        break;
                    case EMarkerId.EMarkerId_C:
                        pointName = "C";
                        break;
                    case EMarkerId.EMarkerId_D:
                        pointName = "D";
                        break;
                    default:
                        break;
                }
                // Picks one of two colours depending on whether teamid is EBlue.
                Color robotColor = teamid == (int)ETeamType.EBlue ? GlobeValue.CommonRobotColors[8] : GlobeValue.CommonRobotColors[9];
                Color progressColor = teamid == (int)ETeamType.EBlue ? GlobeValue.CommonRobotColors[8] : GlobeValue.CommonRobotColors[9];
                string text = Languages.GetTextByKey("battle_stronghold") + pointName;
                EventMachine.SendEvent(BattleEventID.EventID_PublicScreenInfo, BattlePublicScreenInfoType.StrongHoldTake, name, robotColor, text, progressColor, avatarID);
            }
        }

        [ClientRpc]
        void RpcAttackSuccess(int id, float damageDone)
        {
            EventMachine.SendEvent(BattleEventID.EventID_RobotAttackSuccess, id, damageDone);
        }

        [ClientRpc]
        void RpcKillSuccess(int killerID, int targetID)
        {
            EventMachine.SendEvent(BattleEventID.EventID_RobotKillSuccess, killerID, targetID);
        }

        /// <summary>
        /// Rebuilds the settlement data on the client under BattleData/JudgeData: the match summary
        /// from the synced fields, and one Player{i} node per record parsed out of data.
        /// </summary>
        [ClientRpc]
        void RpcSynchronousResult(int num, string data)
        {
            Data localJudgeData = DataPool.FindChild("BattleData").CreatChildData("JudgeData", "judge");
            localJudgeData.CreatChildData("Time", mTime);
            localJudgeData.CreatChildData("WinTeam", mWinTeamID);
            localJudgeData.CreatChildData("BlueStrongHoldCount", mBlueStrongHoldCount);
            localJudgeData.CreatChildData("RedStrongHoldCount", mRedStrongHoldCount);
            // Each search starts at the end of the previous value, so field tags are matched in
            // the order written; a value is read up to the next ']', so the format assumes no
            // value contains one.
            int indexOf = 0, lastindex = 0;
            for (int i = 0; i < num; i++)
            {
                // Starts at the tag and moves past it; e.g. for "ID[3]…" the value is the text
                // between the tag's end and the next ']', which is "3".
                indexOf = data.IndexOf("ID[", lastindex) + "ID[".Length;
                lastindex = data.IndexOf("]", indexOf);
                Data playerData1 = localJudgeData.CreatChildData("Player" + i, int.Parse(data.Substring(indexOf, lastindex - indexOf)));

                indexOf = data.IndexOf("TeamID[", lastindex) + "TeamID[".Length;
                lastindex = data.IndexOf("]", indexOf);
                playerData1.CreatChildData("TeamID", int.Parse(data.Substring(indexOf, lastindex - indexOf)));

                indexOf = data.IndexOf("HP[", lastindex) + "HP[".Length;
                lastindex = data.IndexOf("]", indexOf);
                // HP and DamageDone are parsed as floats because the server wrote them as
                // non-integer values; the other numeric fields are ints.
                playerData1.CreatChildData("HP", float.Parse(data.Substring(indexOf, lastindex - indexOf)));

                indexOf = data.IndexOf("DamageDone[", lastindex) + "DamageDone[".Length;
                lastindex = data.IndexOf("]", indexOf);
                playerData1.CreatChildData("DamageDone", float.Parse(data.Substring(indexOf, lastindex - indexOf)));

                indexOf = data.IndexOf("Name[", lastindex) + "Name[".Length;
                lastindex = data.IndexOf("]", indexOf);
                // Name is stored as the raw substring without parsing.
                playerData1.CreatChildData("Name", data.Substring(indexOf, lastindex - indexOf));

                indexOf = data.IndexOf("AvatarID[", lastindex, StringComparison.Ordinal) + "AvatarID[".Length;
                lastindex = data.IndexOf("]", indexOf);
                playerData1.CreatChildData("AvatarID", int.Parse(data.Substring(indexOf, lastindex - indexOf)));

                indexOf = data.IndexOf("KillCount[", lastindex, StringComparison.Ordinal) + "KillCount[".Length;
                lastindex = data.IndexOf("]", indexOf);
                playerData1.CreatChildData("KillCount", int.Parse(data.Substring(indexOf, lastindex - indexOf)));

                indexOf = data.IndexOf("DeadCount[", lastindex, StringComparison.Ordinal) + "DeadCount[".Length;
                lastindex = data.IndexOf("]", indexOf);
                playerData1.CreatChildData("DeadCount", int.Parse(data.Substring(indexOf, lastindex - indexOf)));

                indexOf = data.IndexOf("HoldCount[", lastindex, StringComparison.Ordinal) + "HoldCount[".Length;
                lastindex = data.IndexOf("]", indexOf);
                playerData1.CreatChildData("HoldCount", int.Parse(data.Substring(indexOf, lastindex - indexOf)));

                indexOf = data.IndexOf("TeamNum[", lastindex, StringComparison.Ordinal) + "TeamNum[".Length;
                lastindex = data.IndexOf("]", indexOf);
                playerData1.CreatChildData("TeamNum", int.Parse(data.Substring(indexOf, lastindex - indexOf)));

                indexOf = data.IndexOf("Score[", lastindex, StringComparison.Ordinal) + "Score[".Length;
                lastindex = data.IndexOf("]", indexOf);
                playerData1.CreatChildData("Score", int.Parse(data.Substring(indexOf, lastindex - indexOf)));
            }
        }

        /// <summary>
        /// Sends the four enable flags to clients so that they can set up the markers; JudgePlaying
        /// calls it once at the start of play.
        /// </summary>
        [ClientRpc]
        void RpcSyncStrongHoldState()
        {
            EventMachine.SendEvent(BattleTeamEventID.EventID_InitStrongholdStatus, mStrongHoldAState, mStrongHoldBState, mStrongHoldCState, mStrongHoldDState);
        }

        [ClientRpc]
        void RpcSyncPublicScreenInfo()
        {
        }

        /// <summary>
        /// SyncVar hook for mTime. It runs on clients from OnDeserialize and on a host from the
        /// setter; it stores the value and announces the new time.
        /// </summary>
        void TimeChange(int time)
        {
            // On a host this re-enters the setter, where syncVarHookGuard is already set, so the
            // hook is not called again.
            NetworkmTime = time;
            EventMachine.SendEvent(BattleEventID.EventID_BattleTimeChange, mTime);
        }

        /// <summary>
        /// SyncVar hook for the winner. It stores the value, patches WinTeam in the local results
        /// if they already exist, and raises the battle-end event.
        /// </summary>
        void BattleEnd(int winID)
        {
            NetworkmWinTeamID = winID;
            // The winner is set before the settlement RPC is sent, so JudgeData may not exist yet;
            // the null check covers that case, and RpcSynchronousResult then copies mWinTeamID
            // itself.
            Data data = DataPool.FindChild("BattleData", "JudgeData");
            if (data != null)
            {
                data.FindChild("WinTeam").Value = mWinTeamID;
            }
            EventMachine.SendEvent(BattleEventID.EventID_BattleEnd, mWinTeamID);
        }

        /// <summary>
        /// Returns -1 while the match should go on. Otherwise it returns the winning team when the
        /// other side has no living players, or 2 when both sides are wiped out.
        /// </summary>
        private int JudgeTeamDead()
        {
            // With revival enabled, elimination never ends the match.
            if (DataPool.FindChild("BattleData", "LocalJudgeData").FindChild("ReviveEnable").GetValue<bool>())
            {
                return -1;
            }

            int ret = -1;
            // Single-player mode: the match ends only when the lone player dies, and the result is
            // the team opposite the player's TeamID (0 gives ERed, anything else EBlue).
            bool singlePlay = (GetAllPlayers<BattlePlayerTeam>().Length == 1);
            int liveNum1 = 0;
            int liveNum2 = 0;
            foreach (BattlePlayerTeam data in GetAllPlayers<BattlePlayerTeam>())
            {
                // Counts living players (HP not zero) by TeamID: liveNum2 holds TeamID 0 and
                // liveNum1 holds TeamID 1; other TeamIDs are not counted.
                if (data.TeamID == 0 && data.HP != 0)
                {
                    ++liveNum2;
                }

                if (data.TeamID == 1 && data.HP != 0)
                {
                    ++liveNum1;
                }
            }
            if (singlePlay)
            {
                if ((liveNum2 + liveNum1) == 0)
                {
                    ret = GetAllPlayers<BattlePlayerTeam>()[0].TeamID == 0 ? (int)ETeamType.ERed : (int)ETeamType.EBlue;
                }

                return ret;
            }
            // No living TeamID 1 players gives EBlue, no living TeamID 0 players gives ERed, and
            // both sides empty gives 2.
            if (liveNum1 == 0 && liveNum2 == 0)
            {
                ret = 2;
            }
            else if (liveNum1 == 0)
            {
                ret = (int)ETeamType.EBlue;
            }
            else if (liveNum2 == 0)
            {
                ret = (int)ETeamType.ERed;
            }
            Debug.LogWarning("JudgeTeamDead:" + ret);
            return ret;
        }

        /// <summary>
        /// Reads the stronghold bitmask from the local judge data and turns each bit into a synced
        /// 0/1 enable flag.
        /// </summary>
        void InitStrongHoldState()
        {
            int value = DataPool.FindChild("BattleData", "LocalJudgeData").FindChild("Stronghold").GetValue<int>();
            Debug.LogWarning("InitStrongHoldState:" + value);
            // Bit 0 enables A, bit 1 B, bit 2 C and bit 3 D; e.g. a value of 5 (binary 0101)
            // enables A and C only.
            int emotionPointA = value & 1;
            int emotionPointB = value & 2;
            int emotionPointC = value & 4;
            int emotionPointD = value & 8;
            NetworkmStrongHoldAState = (emotionPointA == 0) ? 0 : 1;
            NetworkmStrongHoldBState = (emotionPointB == 0) ? 0 : 1;
            NetworkmStrongHoldCState = (emotionPointC == 0) ? 0 : 1;
            NetworkmStrongHoldDState = (emotionPointD == 0) ? 0 : 1;
            // Counts the enabled strongholds into mNeedHoldNum.
            if (mStrongHoldAState != 0)
            {
                ++mNeedHoldNum;
            }
            if (mStrongHoldBState != 0)
            {
                ++mNeedHoldNum;
            }
            if (mStrongHoldCState != 0)
            {
                ++mNeedHoldNum;
            }
            if (mStrongHoldDState != 0)
            {
                ++mNeedHoldNum;
            }
        }

        /// <summary>
        /// Advances every enabled stronghold by one tick, then reports whether one team owns all of
        /// the enabled ones. Because of the progress side effect it must be called exactly once per
        /// tick.
        /// </summary>
        bool StrongHoldAllHold()
        {
            // With no stronghold enabled this returns false, so the match cannot end this way.
            if (mStrongHoldAState != 1 && mStrongHoldBState != 1 && mStrongHoldCState != 1 && mStrongHoldDState != 1)
            {
                return false;
            }
            if (mStrongHoldAState == 1)
            {
                StrongholdUpdate(mStronghold_A);
            }
            if (mStrongHoldBState == 1)
            {
                StrongholdUpdate(mStronghold_B);
            }
            if (mStrongHoldCState == 1)
            {
                StrongholdUpdate(mStronghold_C);
            }
            if (mStrongHoldDState == 1)
            {
                StrongholdUpdate(mStronghold_D);
            }

            // flag1 stays true only if every enabled stronghold is owned by blue; disabled ones do
            // not count. flag2 does the same for red.
            bool flag1 = true;
            if (mStrongHoldAState == 1 && mStronghold_A._Team != ETeamType.EBlue)
            {
                flag1 = false;
            }
            if (mStrongHoldBState == 1 && mStronghold_B._Team != ETeamType.EBlue)
            {
                flag1 = false;
            }
            if (mStrongHoldCState == 1 && mStronghold_C._Team != ETeamType.EBlue)
            {
                flag1 = false;
            }
            if (mStrongHoldDState == 1 && mStronghold_D._Team != ETeamType.EBlue)
            {
                flag1 = false;
            }
            bool flag2 = true;
            if (mStrongHoldAState == 1 && mStronghold_A._Team != ETeamType.ERed)
            {
                flag2 = false;
            }
            if (mStrongHoldBState == 1 && mStronghold_B._Team != ETeamType.ERed)
            {
                flag2 = false;
            }
            if (mStrongHoldCState == 1 && mStronghold_C._Team != ETeamType.ERed)
            {
                flag2 = false;
            }
            if (mStrongHoldDState == 1 && mStronghold_D._Team != ETeamType.ERed)
            {
                flag2 = false;
            }

            // Either team holding them all ends the loop; e.g. with only A and C enabled, blue
            // owning both returns true whatever B and D show.
            return (flag1 | flag2);
        }

        /// <summary>
        /// One capture tick for a marker: it drops stale players, then moves progress once for each
        /// player still present, updating hold counts, ownership and clients along the way.
        /// </summary>
        void StrongholdUpdate(Stronghold stronghold)
        {
            // Expires players first, so only players caught within the last MarkerInterval push
            // progress this tick.
            stronghold.Update(JudgeInterval);

            // Players are applied one at a time in list order, so blue and red players on the same
            // marker cancel out; e.g. one of each leaves progress unchanged this tick.
            for (int i = 0; i < stronghold._Players.Count; ++i)
            {
                BattlePlayerTeam data = GetPlayer<BattlePlayerTeam>(stronghold._Players[i]);
                bool flag = false;
                // Progress stops growing once it reaches the player's own end; flag is true when
                // the marker is already fully in that player's favour.
                if (data.TeamID == (int)ETeamType.EBlue)
                {
                    if (stronghold._Progress < MaxProgress)
                    {
                        stronghold._Progress += UnitProgress;
                    }
                    // Players on neither team leave progress unchanged and flag false.
                    flag = stronghold._Progress >= MaxProgress;
                }
                else if (data.TeamID == (int)ETeamType.ERed)
                {
                    if (stronghold._Progress > -MaxProgress)
                    {
                        stronghold._Progress -= UnitProgress;
                    }
                    flag = stronghold._Progress <= -MaxProgress;
                }

                // Hold credit goes only while progress is not at the player's own end, then the
                // score is refreshed; e.g. a blue player standing on a fully blue marker (+100)
                // earns nothing.
                if (!flag)
                {
                    // Each credited tick adds UnitProgress to the player's hold count, which
                    // GetScore weights by 2, so it is worth 4 score points.
                    data.NetworkmHoldCount = data.mHoldCount + UnitProgress;
                    EventMachine.SendEvent(BattleTeamEventID.EventID_UpdateScore, data.ID);
                }

                bool pulldown = false;
                // Ownership changes happen here. A neutral marker becomes owned when progress
                // reaches either end; an owned marker turns neutral as soon as progress crosses
                // zero toward the other side, e.g. red-owned at -100 turns neutral when blue
                // pushes it to +2.
                if (Mathf.Abs(stronghold._Progress) >= MaxProgress && stronghold._Team == ETeamType.ENone)
                {
                    pulldown = true;
                    stronghold._Team = stronghold._Progress > 0 ? ETeamType.EBlue : ETeamType.ERed;
                }
                else if ((stronghold._Progress > 0 && stronghold._Team == ETeamType.ERed) || (stronghold._Progress < 0 && stronghold._Team == ETeamType.EBlue))
                {
                    pulldown = true;
                    stronghold._Team = ETeamType.ENone;
                }

                // Sent once per present player per tick with progress scaled to -1..1, e.g. -60 is
                // sent as -0.6, together with the owner as it stands after this step.
                CallRpcHoldStrongholdResult(data.ID, data.TeamID, data.Name, data.AvaterID, stronghold._markerid, stronghold._Progress / MaxProgress, pulldown, (int)stronghold._Team, data.TeamNum);
                // Keeps progress within ±MaxProgress after the update.
                stronghold._Progress = Mathf.Clamp(stronghold._Progress, -MaxProgress, MaxProgress);
            }
        }

        /// <summary>
        /// Score = 100 per kill − 50 per death + 2 per hold point + damage/10 (integer division),
        /// never below zero. E.g. 2 kills, 1 death, hold 30, damage 1234 gives 200 − 50 + 60 + 123
        /// = 333.
        /// </summary>
        int GetScore(int deadcount, int holdcount, int killcount, int damageDone)
        {
            int score = MaxProgress * killcount - 50 * deadcount + holdcount * 2 + damageDone / 10;
            return Mathf.Max(0, score);
        }

        #region Network

        private void UNetVersion()
        {
        }

        /// <summary>
        /// Each Networkm… property writes its field through SetSyncVar with its own dirty bit (1,
        /// 2, 4, … 128); the bit for each field must match the one OnSerialize and OnDeserialize
        /// test.
        /// </summary>
        public int NetworkmBlueStrongHoldCount
        {
            get
            {
                return mBlueStrongHoldCount;
            }
            [param: In]
            set
            {
                SetSyncVar<int>(value, ref this.mBlueStrongHoldCount, 1);
            }
        }

        public int NetworkmRedStrongHoldCount
        {
            get
            {
                return mRedStrongHoldCount;
            }
            [param: In]
            set
            {
                SetSyncVar<int>(value, ref this.mRedStrongHoldCount, 2);
            }
        }

        public int NetworkmTime
        {
            get
            {
                return mTime;
            }
            [param: In]
            set
            {
                // Bit 4 marks mTime. On a host the hook runs before the value is stored, and the
                // guard stops TimeChange's own call to this setter from running the hook again.
                uint dirtyBit = 4;
                if (NetworkServer.localClientActive && !base.syncVarHookGuard)
                {
                    base.syncVarHookGuard = true;
                    TimeChange(value);
                    base.syncVarHookGuard = false;
                }
                SetSyncVar<int>(value, ref this.mTime, dirtyBit);
            }
        }

        public int NetworkmWinTeamID
        {
            get
            {
                return mWinTeamID;
            }
            [param: In]
            set
            {
                // Bit 8 marks mWinTeamID, with the same host-side hook pattern as NetworkmTime.
                uint dirtyBit = 8;
                if (NetworkServer.localClientActive && !base.syncVarHookGuard)
                {
                    base.syncVarHookGuard = true;
                    BattleEnd(value);
                    base.syncVarHookGuard = false;
                }
                SetSyncVar<int>(value, ref this.mWinTeamID, dirtyBit);
            }
        }

        public int NetworkmStrongHoldAState
        {
            get
            {
                return mStrongHoldAState;
            }
            [param: In]
            set
            {
                SetSyncVar<int>(value, ref this.mStrongHoldAState, 16);
            }
        }

        public int NetworkmStrongHoldBState
        {
            get
            {
                return mStrongHoldBState;
            }
            [param: In]
            set
            {
                SetSyncVar<int>(value, ref this.mStrongHoldBState, 32);
            }
        }

        public int NetworkmStrongHoldCState
        {
            get
            {
                return mStrongHoldCState;
            }
            [param: In]
            set
            {
                SetSyncVar<int>(value, ref this.mStrongHoldCState, 64);
            }
        }

        public int NetworkmStrongHoldDState
        {
            get
            {
                return mStrongHoldDState;
            }
            [param: In]
            set
            {
                SetSyncVar<int>(value, ref this.mStrongHoldDState, 128);
            }
        }

        /// <summary>
        /// Identifier under which this RPC is sent and registered; the Call method writes it and
        /// the static constructor maps it to the Invoke method, so both must use the same constant.
        /// </summary>
        static int kRpcRpcJudgePlay = -1152612903;
        /// <summary>
        /// Runs on a receiving client: it reads the arguments in the order CallRpcJudgePlay wrote
        /// them and calls the RPC body; it refuses to run when no client is active.
        /// </summary>
        protected static void InvokeRpcRpcJudgePlay(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcJudgePlay called on server.");
                return;
            }
            ((BattleJudgeTeam)obj).RpcJudgePlay(reader.ReadBoolean());
        }

        /// <summary>
        /// Each Invoke reads ints as packed uints and casts them back, so negative values survive,
        /// e.g. -1 is read as 4294967295 and cast back to -1.
        /// </summary>
        static int kRpcRpcHoldStrongholdResult = 629023428;
        protected static void InvokeRpcRpcHoldStrongholdResult(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcHoldStrongholdResult called on server.");
                return;
            }
            ((BattleJudgeTeam)obj).RpcHoldStrongholdResult((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadString(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadSingle(), reader.ReadBoolean(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
        }
        
        static int kRpcRpcAttackSuccess = -2138170231;
        protected static void InvokeRpcRpcAttackSuccess(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcAttackSuccess called on server.");
                return;
            }
            ((BattleJudgeTeam)obj).RpcAttackSuccess((int)reader.ReadPackedUInt32(), reader.ReadSingle());
        }

        static int kRpcRpcKillSuccess = 1806970419;
        protected static void InvokeRpcRpcKillSuccess(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcKillSuccess called on server.");
                return;
            }
            ((BattleJudgeTeam)obj).RpcKillSuccess((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
        }

        static int kRpcRpcSynchronousResult = 1044070836;
        protected static void InvokeRpcRpcSynchronousResult(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcSynchronousResult called on server.");
                return;
            }
            ((BattleJudgeTeam)obj).RpcSynchronousResult((int)reader.ReadPackedUInt32(), reader.ReadString());
        }

        static int kRpcRpcSyncStrongHoldState = 391774094;
        protected static void InvokeRpcRpcSyncStrongHoldState(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcSyncStrongHoldState called on server.");
                return;
            }
            ((BattleJudgeTeam)obj).RpcSyncStrongHoldState();
        }

        static int kRpcRpcSyncPublicScreenInfo = 1947381648;
        protected static void InvokeRpcRpcSyncPublicScreenInfo(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcSyncPublicScreenInfo called on server.");
                return;
            }
            ((BattleJudgeTeam)obj).RpcSyncPublicScreenInfo();
        }

        /// <summary>
        /// Server-only sender: it builds the message and hands it to SendRPCInternal, and logs an
        /// error without sending when called with no server active.
        /// </summary>
        public void CallRpcJudgePlay(bool value)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcJudgePlay called on client.");
                return;
            }

            // The message is a two-short header, the RPC identifier, this object's netId, then the
            // arguments; the argument order must match the reads in the matching Invoke method.
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcJudgePlay);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(value);
            this.SendRPCInternal(networkWriter, 0, "RpcJudgePlay");
        }

        /// <summary>
        /// Arguments are written in parameter order, and InvokeRpcRpcHoldStrongholdResult reads
        /// them back in that same order.
        /// </summary>
        public void CallRpcHoldStrongholdResult(int id, int teamid, string name, int avatarID, int markerid, float progress, bool pulldown, int holdstrongTeamID, int teamNum)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcHoldStrongholdResult called on client.");
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcHoldStrongholdResult);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32((uint)id);
            networkWriter.WritePackedUInt32((uint)teamid);
            networkWriter.Write(name);
            networkWriter.WritePackedUInt32((uint)avatarID);
            networkWriter.WritePackedUInt32((uint)markerid);
            networkWriter.Write(progress);
            networkWriter.Write(pulldown);
            networkWriter.WritePackedUInt32((uint)holdstrongTeamID);
            networkWriter.WritePackedUInt32((uint)teamNum);
            this.SendRPCInternal(networkWriter, 0, "RpcHoldStrongholdResult");
        }

        public void CallRpcAttackSuccess(int id, float damageDone)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcAttackSuccess called on client.");
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcAttackSuccess);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32((uint)id);
            networkWriter.Write(damageDone);
            this.SendRPCInternal(networkWriter, 0, "RpcAttackSuccess");
        }

        public void CallRpcKillSuccess(int killerID, int targetID)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcKillSuccess called on client.");
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcKillSuccess);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32((uint)killerID);
            networkWriter.WritePackedUInt32((uint)targetID);
            this.SendRPCInternal(networkWriter, 0, "RpcKillSuccess");
        }

        /// <summary>
        /// data carries the whole tagged results string as one string value, and num the record
        /// count.
        /// </summary>
        public void CallRpcSynchronousResult(int num, string data)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcSynchronousResult called on client.");
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcSynchronousResult);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32((uint)num);
            networkWriter.Write(data);
            this.SendRPCInternal(networkWriter, 0, "RpcSynchronousResult");
        }

        /// <summary>
        /// Has no arguments, so the message ends after the netId; the flag values reach clients
        /// through the synced fields that RpcSyncStrongHoldState reads.
        /// </summary>
        public void CallRpcSyncStrongHoldState()
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcSyncStrongHoldState called on client.");
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcSyncStrongHoldState);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            SendRPCInternal(networkWriter, 0, "RpcSyncStrongHoldState");
        }

        public void CallRpcSyncPublicScreenInfo()
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcSyncPublicScreenInfo called on client.");
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcSyncPublicScreenInfo);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            SendRPCInternal(networkWriter, 0, "RpcSyncPublicScreenInfo");
        }

        /// <summary>
        /// Runs once per type before first use. It registers the behaviour and maps each RPC
        /// identifier to its Invoke method, so incoming RPCs can be dispatched.
        /// </summary>
        static BattleJudgeTeam()
        {
            NetworkCRC.RegisterBehaviour("BattleJudgeTeam", 0);
            NetworkBehaviour.RegisterRpcDelegate(typeof(BattleJudgeTeam), kRpcRpcJudgePlay, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcJudgePlay));
            NetworkBehaviour.RegisterRpcDelegate(typeof(BattleJudgeTeam), kRpcRpcHoldStrongholdResult, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcHoldStrongholdResult));
            NetworkBehaviour.RegisterRpcDelegate(typeof(BattleJudgeTeam), kRpcRpcAttackSuccess, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcAttackSuccess));
            NetworkBehaviour.RegisterRpcDelegate(typeof(BattleJudgeTeam), kRpcRpcKillSuccess, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcKillSuccess));
            NetworkBehaviour.RegisterRpcDelegate(typeof(BattleJudgeTeam), kRpcRpcSynchronousResult, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSynchronousResult));
            NetworkBehaviour.RegisterRpcDelegate(typeof(BattleJudgeTeam), kRpcRpcSyncStrongHoldState, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSyncStrongHoldState));
            NetworkBehaviour.RegisterRpcDelegate(typeof(BattleJudgeTeam), kRpcRpcSyncPublicScreenInfo, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSyncPublicScreenInfo));
        }


        /// <summary>
        /// Writes the synced fields. A full write sends all eight in declaration order; a delta
        /// write sends the dirty mask followed by only the fields whose bits are set.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            bool baseResult = base.OnSerialize(writer, forceAll);
            // forceAll writes every field with no mask and in a fixed order, which OnDeserialize
            // reads back when initialState is true.
            if (forceAll)
            {
                writer.WritePackedUInt32((uint)this.mBlueStrongHoldCount);
                writer.WritePackedUInt32((uint)this.mRedStrongHoldCount);
                writer.WritePackedUInt32((uint)this.mTime);
                writer.WritePackedUInt32((uint)this.mWinTeamID);
                writer.WritePackedUInt32((uint)this.mStrongHoldAState);
                writer.WritePackedUInt32((uint)this.mStrongHoldBState);
                writer.WritePackedUInt32((uint)this.mStrongHoldCState);
                writer.WritePackedUInt32((uint)this.mStrongHoldDState);
                return true;
            }
            // The mask is written once, just before the first dirty field, so the reader always
            // sees mask then values; e.g. a mask of 5 is followed by the blue count and then the
            // time.
            bool result = false;
            if ((base.syncVarDirtyBits & 1) != 0)
            {
                if (!result)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    result = true;
                }
                writer.WritePackedUInt32((uint)this.mBlueStrongHoldCount);
            }
            if ((base.syncVarDirtyBits & 2) != 0)
            {
                if (!result)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    result = true;
                }
                writer.WritePackedUInt32((uint)this.mRedStrongHoldCount);
            }
            if ((base.syncVarDirtyBits & 4) != 0)
            {
                if (!result)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    result = true;
                }
                writer.WritePackedUInt32((uint)this.mTime);
            }
            if ((base.syncVarDirtyBits & 8) != 0)
            {
                if (!result)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    result = true;
                }
                writer.WritePackedUInt32((uint)this.mWinTeamID);
            }
            if ((base.syncVarDirtyBits & 16) != 0)
            {
                if (!result)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    result = true;
                }
                writer.WritePackedUInt32((uint)this.mStrongHoldAState);
            }
            if ((base.syncVarDirtyBits & 32) != 0)
            {
                if (!result)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    result = true;
                }
                writer.WritePackedUInt32((uint)this.mStrongHoldBState);
            }
            if ((base.syncVarDirtyBits & 64) != 0)
            {
                if (!result)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    result = true;
                }
                writer.WritePackedUInt32((uint)this.mStrongHoldCState);
            }
            if ((base.syncVarDirtyBits & 128) != 0)
            {
                if (!result)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    result = true;
                }
                writer.WritePackedUInt32((uint)this.mStrongHoldDState);
            }
            // With nothing dirty, the mask is still written so that the reader, which always reads
            // one mask, stays aligned.
            if (!result)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
            }
            // Reports whether this class or the base wrote any changes.
            return result | baseResult;
        }

        /// <summary>
        /// Mirror of OnSerialize: it reads the same fields in the same order, either all of them or
        /// those flagged in the mask.
        /// </summary>
        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
            // Initial state assigns the fields directly, so the hooks do not run for the first
            // snapshot.
            if (initialState)
            {
                this.mBlueStrongHoldCount = (int)reader.ReadPackedUInt32();
                this.mRedStrongHoldCount = (int)reader.ReadPackedUInt32();
                this.mTime = (int)reader.ReadPackedUInt32();
                this.mWinTeamID = (int)reader.ReadPackedUInt32();
                this.mStrongHoldAState = (int)reader.ReadPackedUInt32();
                this.mStrongHoldBState = (int)reader.ReadPackedUInt32();
                this.mStrongHoldCState = (int)reader.ReadPackedUInt32();
                this.mStrongHoldDState = (int)reader.ReadPackedUInt32();
                return;
            }
            // Delta reads test each mask bit in the same ascending order the writer used.
            int num = (int)reader.ReadPackedUInt32();
            if ((num & 1) != 0)
            {
                this.mBlueStrongHoldCount = (int)reader.ReadPackedUInt32();
            }
            if ((num & 2) != 0)
            {
                this.mRedStrongHoldCount = (int)reader.ReadPackedUInt32();
            }
            // Time and winner go through their hooks, so clients get the time-change and
            // battle-end events rather than a silent assignment.
            if ((num & 4) != 0)
            {
                this.TimeChange((int)reader.ReadPackedUInt32());
            }
            if ((num & 8) != 0)
            {
                this.BattleEnd((int)reader.ReadPackedUInt32());
            }
            if ((num & 16) != 0)
            {
                this.mStrongHoldAState = (int)reader.ReadPackedUInt32();
            }
            if ((num & 32) != 0)
            {
                this.mStrongHoldBState = (int)reader.ReadPackedUInt32();
            }
            if ((num & 64) != 0)
            {
                this.mStrongHoldCState = (int)reader.ReadPackedUInt32();
            }
            if ((num & 128) != 0)
            {
                this.mStrongHoldDState = (int)reader.ReadPackedUInt32();
            }
        }

        /// <summary>
        /// Adds nothing beyond the base client setup.
        /// </summary>
        public override void PreStartClient()
        {
            base.PreStartClient();
        }

        #endregion
    }
}
