/*
 * Judges an arena match on the server. ServerStart registers event handlers and runs JudgeRunning,
 * which awaits the inherited JudgeReady, then JudgePlaying, then JudgeSettlement. mTime and
 * mIsGameOver are sync vars whose hooks raise time-change and battle-end events. Damage and kill
 * events are passed to clients as RPCs. Rank updates sort the players and send a bracketed text
 * summary; at settlement a fuller summary is sent, which clients parse into DataPool's
 * BattleData/JudgeData. The Network region registers each RPC under an integer key and pairs each
 * CallRpc sender with an InvokeRpc receiver that reads arguments in the order they were written.
 */
using COMMON;
using LOGIC;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;

namespace Module.Battle.System
{
    public class BattleJudgeArena : BattleJudge
    {
        /// <summary>
        /// Seconds left in the match, counted down by Countdown. Clients see changes through
        /// TimeChange.
        /// </summary>
        [SyncVar(hook = "TimeChange")]
        protected int mTime;

        /// <summary>
        /// Set true once when JudgePlaying finishes; its hook raises BattleEnd.
        /// </summary>
        [SyncVar(hook = "SetIsGameOVer")]
        protected bool mIsGameOver;

        /// <summary>
        /// Rebuilt from the current players on each rank update and at settlement.
        /// </summary>
        List<BattlePlayerArena> mArenaPlayers = new List<BattlePlayerArena>();

        /// <summary>
        /// The setter marks dirty bit 1 (mIsGameOver uses 2). On a host with an active local client
        /// the hook is called here directly. The guard flag stops the hook's own assignment back to
        /// this property from calling the hook a second time.
        /// </summary>
        public int NetworkmTime
        {
            get { return mTime; }
            [param: In]
            set
            {
                int newValue = value;
                SetSyncVar(newValue, ref mTime, 1u);
                if (NetworkServer.localClientActive && !syncVarHookGuard)
                {
                    syncVarHookGuard = true;
                    TimeChange(value);
                    syncVarHookGuard = false;
                }
            }
        }

        /// <summary>
        /// Stores the value through the property before raising the event, so the event carries the
        /// new mTime rather than the previous one.
        /// </summary>
        void TimeChange(int time)
        {
            NetworkmTime = time;
            EventMachine.SendEvent(BattleEventID.EventID_BattleTimeChange, mTime);
        }

        public bool NetworkmIsGameOver
        {
            get { return mIsGameOver; }
            [param: In]
            set
            {
                bool newValue = value;
                SetSyncVar(newValue, ref mIsGameOver, 2u);
                if (NetworkServer.localClientActive && !syncVarHookGuard)
                {
                    syncVarHookGuard = true;
                    SetIsGameOVer(value);
                    syncVarHookGuard = false;
                }
            }
        }

        /// <summary>
        /// Stores the flag first. The battle-end event, with argument 1, is sent only for true.
        /// </summary>
        void SetIsGameOVer(bool value)
        {
            NetworkmIsGameOver = value;
            if (value)
                EventMachine.SendEvent(BattleEventID.EventID_BattleEnd, 1);
        }

        /// <summary>
        /// Must be paired with ServerStop, which removes these same three handlers.
        /// </summary>
        public override void ServerStart()
        {
            EventMachine.Register(BattleEventID.EventID_RobotDamageDone, OnRobotDamageDone);
            EventMachine.Register(BattleArenaEventID.EventID_UpdateRank, OnUpdateRank);

            EventMachine.Register(BattleEventID.EventID_DestroyBattlePlayer, OnDestroyBattlePlayer);

            StartCoroutine(JudgeRunning());
        }

        public override void ServerStop()
        {
            EventMachine.Unregister(BattleEventID.EventID_RobotDamageDone, OnRobotDamageDone);
            EventMachine.Unregister(BattleArenaEventID.EventID_UpdateRank, OnUpdateRank);
            EventMachine.Unregister(BattleEventID.EventID_DestroyBattlePlayer, OnDestroyBattlePlayer);
        }

        /// <summary>
        /// Expects args as source ID (int), target ID (int), damage (float), killed (bool); other
        /// types make the casts throw. Every hit sends an attack RPC, and a kill also posts a Kill
        /// public-screen event on the server plus a kill RPC.
        /// </summary>
        void OnRobotDamageDone(params object[] args)
        {
            int sourceID = (int)args[0];
            int targetID = (int)args[1];
            float damageDone = (float)args[2];
            bool isKilled = (bool)args[3];
            CallRpcAttackSuccess(sourceID, damageDone);
            if (isKilled)
            {
                EventMachine.SendEvent(BattleEventID.EventID_UI2PublicScreenInfo, BattlePublicScreenInfoType.Kill, sourceID, targetID);
                CallRpcKillSuccess(sourceID, targetID);
            }
        }

        /// <summary>
        /// A removed player changes the standings, so ranks are recomputed.
        /// </summary>
        void OnDestroyBattlePlayer(params object[] args)
        {
            EventMachine.SendEvent(BattleArenaEventID.EventID_UpdateRank);
        }

        /// <summary>
        /// Orders by higher score, then more kills, then fewer deaths, then more damage. For
        /// example, with equal scores a player with 3 kills ranks above one with 2. Ranks are
        /// 1-based. The message concatenates "ID[..]TeamID[..]Rank[..]ColorID[..]Name[..]Score[..]"
        /// for each player in rank order.
        /// </summary>
        void OnUpdateRank(params object[] args)
        {
            mArenaPlayers = new List<BattlePlayerArena>(GetAllPlayers<BattlePlayerArena>());
            mArenaPlayers.Sort((BattlePlayerArena x, BattlePlayerArena y) =>
            {
                int result = y.Score.CompareTo(x.Score);
                if (0 != result)
                    return result;

                result = y.KillCount.CompareTo(x.KillCount);
                if (0 != result)
                    return result;

                result = x.DeadCount.CompareTo(y.DeadCount);
                if (0 != result)
                    return result;

                return y.DamageDone.CompareTo(x.DamageDone);
            });
            string msg = "";
            for (int i = 0; i < mArenaPlayers.Count; i++)
            {

                mArenaPlayers[i].Rank = i + 1;

                msg += "ID[" + mArenaPlayers[i].ID + "]";
                msg += "TeamID[" + mArenaPlayers[i].TeamID + "]";
                msg += "Rank[" + mArenaPlayers[i].Rank + "]";
                msg += "ColorID[" + mArenaPlayers[i].ColorID + "]";
                msg += "Name[" + mArenaPlayers[i].Name + "]";
                msg += "Score[" + mArenaPlayers[i].Score + "]";
            }
            CallRpcUpdateRankUI(mArenaPlayers.Count, msg);
        }       

        /// <summary>
        /// The configured time is divided by 1000 with integer division, so 180000 gives 180
        /// seconds and 999 gives 0, which skips the loop. The value then drops by one each second
        /// down to 0.
        /// </summary>
        protected IEnumerator Countdown()
        {
            NetworkmTime = ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "JudgeConfiguration", "Time", "value") / 1000;

            while (mTime > 0)
            {
                yield return new WaitForSeconds(1.0f);
                NetworkmTime = mTime - 1;
            }
            yield break;
        }
        /// <summary>
        /// Each phase runs to completion before the next starts.
        /// </summary>
        IEnumerator JudgeRunning()
        {
            yield return StartCoroutine(JudgeReady());
            yield return StartCoroutine(JudgePlaying());
            yield return StartCoroutine(JudgeSettlement());
        }

        /// <summary>
        /// Countdown is started by name so StopCoroutine can stop it by name. StartCoroutine runs
        /// it up to its first yield at once, so mTime already holds the full duration when the loop
        /// first tests it. The loop polls ten times a second until time runs out, then refreshes
        /// ranks and marks the game over.
        /// </summary>
        protected IEnumerator JudgePlaying()
        {
            StartCoroutine("Countdown");
            EventMachine.SendEvent(BattleArenaEventID.EventID_UpdateRank);
            WaitForSeconds tenChecksOneSecond = new WaitForSeconds(0.1f);
            while (mTime > 0)
            {
                yield return tenChecksOneSecond;
                State = state.Playing;
            }
            EventMachine.SendEvent(BattleArenaEventID.EventID_UpdateRank);
            NetworkmIsGameOver = true;
            StopCoroutine("Countdown");
            State = state.GameEnd;
        }



        /// <summary>
        /// Refreshes ranks, then waits one second before reading Rank. Field order and bracket tags
        /// here must match the parse in RpcSynchronousResult exactly, and no value may contain ']'
        /// because each field ends at the next ']'. After two more seconds and one further frame,
        /// ReturnToRoom is sent.
        /// </summary>
        IEnumerator JudgeSettlement()
        {
            EventMachine.SendEvent(BattleArenaEventID.EventID_UpdateRank);
            yield return new WaitForSeconds(1.0f);
            mArenaPlayers = new List<BattlePlayerArena>(GetAllPlayers<BattlePlayerArena>());
            string msg = "";

            for (int i = 0; i < mArenaPlayers.Count; i++)
            {
                msg += "ID[" + mArenaPlayers[i].ID + "]";
                msg += "TeamID[" + mArenaPlayers[i].TeamID + "]";
                msg += "AvatarID[" + mArenaPlayers[i].AvaterID + "]";
                msg += "ColorID[" + mArenaPlayers[i].ColorID + "]";
                msg += "Name[" + mArenaPlayers[i].Name + "]";
                msg += "HP[" + mArenaPlayers[i].HP + "]";
                msg += "DamageDone[" + mArenaPlayers[i].mDamageDone + "]";
                msg += "Kill[" + mArenaPlayers[i].mKillCount + "]";
                msg += "Death[" + mArenaPlayers[i].mDeadCount + "]";
                msg += "Score[" + mArenaPlayers[i].Score + "]";

                msg += "Rank[" + mArenaPlayers[i].Rank + "]";

            }
            CallRpcSynchronousResult(GetAllPlayers<BattlePlayer>().Length, msg);

            yield return new WaitForSeconds(2.0f);
            yield return true;
            EventMachine.SendEvent(BattleEventID.EventID_ReturnToRoom);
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
        /// Builds BattleData/JudgeData with Time and Player0..Player(num-1). Each field is found by
        /// searching for its tag after the previous closing bracket and reading up to the next ']'.
        /// For "ID[3]TeamID[0]", ID gives curIndex 3, lastIndex 4, Substring(3,1) = "3". Searching
        /// from lastIndex keeps "ID[" from matching inside TeamID, AvatarID or ColorID of an
        /// earlier field.
        /// </summary>
        [ClientRpc]
        void RpcSynchronousResult(int num, string data)
        {
            Data jdData = DataPool.FindChild("BattleData").CreatChildData("JudgeData", "judge");
            jdData.CreatChildData("Time", mTime);
            int curIndex = 0;
            int lastIndex = 0;
            for (int i = 0; i < num; i++)
            {
                curIndex = data.IndexOf("ID[", lastIndex) + "ID[".Length;
                lastIndex = data.IndexOf("]", curIndex);
                Data robotData = jdData.CreatChildData("Player" + i, int.Parse(data.Substring(curIndex, lastIndex - curIndex)));

                curIndex = data.IndexOf("TeamID[", lastIndex) + "TeamID[".Length;
                lastIndex = data.IndexOf("]", curIndex);
                robotData.CreatChildData("TeamID", int.Parse(data.Substring(curIndex, lastIndex - curIndex)));

                curIndex = data.IndexOf("AvatarID[", lastIndex) + "AvatarID[".Length;
                lastIndex = data.IndexOf("]", curIndex);
                robotData.CreatChildData("AvatarID", int.Parse(data.Substring(curIndex, lastIndex - curIndex)));

                curIndex = data.IndexOf("ColorID[", lastIndex) + "ColorID[".Length;
                lastIndex = data.IndexOf("]", curIndex);
                robotData.CreatChildData("ColorID", int.Parse(data.Substring(curIndex, lastIndex - curIndex)));

                curIndex = data.IndexOf("Name[", lastIndex) + "Name[".Length;
                lastIndex = data.IndexOf("]", curIndex);
                robotData.CreatChildData("Name", data.Substring(curIndex, lastIndex - curIndex));

                curIndex = data.IndexOf("HP[", lastIndex) + "HP[".Length;
                lastIndex = data.IndexOf("]", curIndex);
                robotData.CreatChildData("HP", float.Parse(data.Substring(curIndex, lastIndex - curIndex)));

                curIndex = data.IndexOf("DamageDone[", lastIndex) + "DamageDone[".Length;
                lastIndex = data.IndexOf("]", curIndex);
                robotData.CreatChildData("DamageDone", float.Parse(data.Substring(curIndex, lastIndex - curIndex)));

                curIndex = data.IndexOf("Kill[", lastIndex) + "Kill[".Length;
                lastIndex = data.IndexOf("]", curIndex);
                robotData.CreatChildData("Kill", int.Parse(data.Substring(curIndex, lastIndex - curIndex)));

                curIndex = data.IndexOf("Death[", lastIndex) + "Death[".Length;
                lastIndex = data.IndexOf("]", curIndex);
                robotData.CreatChildData("Death", int.Parse(data.Substring(curIndex, lastIndex - curIndex)));

                curIndex = data.IndexOf("Score[", lastIndex) + "Score[".Length;
                lastIndex = data.IndexOf("]", curIndex);
                robotData.CreatChildData("Score", int.Parse(data.Substring(curIndex, lastIndex - curIndex)));

                curIndex = data.IndexOf("Rank[", lastIndex) + "Rank[".Length;
                lastIndex = data.IndexOf("]", curIndex);
                robotData.CreatChildData("Rank", int.Parse(data.Substring(curIndex, lastIndex - curIndex)));
            }
        }

        /// <summary>
        /// Forwards the rank string unparsed to UI listeners.
        /// </summary>
        [ClientRpc]
        void RpcUpdateRankUI(int length, string data)
        {
            EventMachine.SendEvent(BattleArenaEventID.EventID_UpdateRankUI, length, data);
        }

        #region Network

        /// <summary>
        /// Keys that identify each RPC in the message. Sender and receiver must use the same value.
        /// </summary>
        static int kRpcRpcAttackSuccess = -1297645321;
        static int kRpcRpcKillSuccess = 1546203867;
        static int kRpcRpcSynchronousResult = -601532644;
        static int kRpcRpcUpdateRankUI = 1867291048;

        /// <summary>
        /// Runs once per type before any instance exists, so incoming RPCs with these keys can be
        /// dispatched to the matching Invoke method.
        /// </summary>
        static BattleJudgeArena()
        {
            NetworkBehaviour.RegisterRpcDelegate(typeof(BattleJudgeArena), kRpcRpcAttackSuccess, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcAttackSuccess));
            NetworkBehaviour.RegisterRpcDelegate(typeof(BattleJudgeArena), kRpcRpcKillSuccess, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcKillSuccess));
            NetworkBehaviour.RegisterRpcDelegate(typeof(BattleJudgeArena), kRpcRpcSynchronousResult, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSynchronousResult));
            NetworkBehaviour.RegisterRpcDelegate(typeof(BattleJudgeArena), kRpcRpcUpdateRankUI, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcUpdateRankUI));
            NetworkCRC.RegisterBehaviour("BattleJudgeArena", 0);
        }

        /// <summary>
        /// Runs on the receiving client only. The ID was written as a packed uint and is cast back,
        /// so -1 travels as 4294967295 and returns as -1.
        /// </summary>
        protected static void InvokeRpcRpcAttackSuccess(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcAttackSuccess called on server.");
                return;
            }
            ((BattleJudgeArena)obj).RpcAttackSuccess((int)reader.ReadPackedUInt32(), reader.ReadSingle());
        }

        /// <summary>
        /// Reads killer then target, matching the write order in CallRpcKillSuccess.
        /// </summary>
        protected static void InvokeRpcRpcKillSuccess(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcKillSuccess called on server.");
                return;
            }
            ((BattleJudgeArena)obj).RpcKillSuccess((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
        }

        /// <summary>
        /// Reads the count, then the summary string that RpcSynchronousResult parses.
        /// </summary>
        protected static void InvokeRpcRpcSynchronousResult(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcSynchronousResult called on server.");
                return;
            }
            ((BattleJudgeArena)obj).RpcSynchronousResult((int)reader.ReadPackedUInt32(), reader.ReadString());
        }

        /// <summary>
        /// Reads the count, then the rank string, as CallRpcUpdateRankUI writes them.
        /// </summary>
        protected static void InvokeRpcRpcUpdateRankUI(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcUpdateRankUI called on server.");
                return;
            }
            ((BattleJudgeArena)obj).RpcUpdateRankUI((int)reader.ReadPackedUInt32(), reader.ReadString());
        }

        /// <summary>
        /// Server only. It writes a fixed two-short header, the RPC key, this object's netId, then
        /// the arguments, and sends on channel 0. Any change to argument order must be mirrored in
        /// InvokeRpcRpcAttackSuccess.
        /// </summary>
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
            SendRPCInternal(networkWriter, 0, "RpcAttackSuccess");
        }

        /// <summary>
        /// Same layout as CallRpcAttackSuccess, with two packed IDs as arguments.
        /// </summary>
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
            SendRPCInternal(networkWriter, 0, "RpcKillSuccess");
        }

        /// <summary>
        /// The string is sent whole, so its size grows with the number of players.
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
            SendRPCInternal(networkWriter, 0, "RpcSynchronousResult");
        }

        /// <summary>
        /// Same layout, carrying the player count and rank string built in OnUpdateRank.
        /// </summary>
        public void CallRpcUpdateRankUI(int length, string data)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcUpdateRankUI called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcUpdateRankUI);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32((uint)length);
            networkWriter.Write(data);
            SendRPCInternal(networkWriter, 0, "RpcUpdateRankUI");
        }

        #endregion
    }
}
