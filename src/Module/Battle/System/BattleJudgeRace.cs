/*
 * Runs a networked race on the server and mirrors its state to clients through UNet sync vars and
 * RPCs. ServerStart launches JudgeRunning, which chains a ready, a playing and a settlement phase.
 * The playing phase ticks every 0.1 seconds: it sorts racers by checkpoint progress, sends rank
 * strings and overtaking events, and ends the race when every racer has finished or when a final
 * countdown, started by the first finish, runs out. Meanwhile a parallel Countdown coroutine
 * advances the shared race clock mTime. Settlement packs each racer's result into one tagged
 * string, which RpcSynchronousResult parses into DataPool on every client.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Base.TOOL;
using COMMON;
using LOGIC;
using UnityEngine;
using UnityEngine.Networking;

namespace Module.Battle.System
{
	internal class mIsMarkerLock
	{
		public mIsMarkerLock()
		{
		}
	}

	public class BattleJudgeRace : BattleJudge
	{
		/// <summary>
		/// Race clock, synced to clients. Countdown adds 40 per tick, and clients receive each
		/// change through TimeChange.
		/// </summary>
		[SyncVar(hook="TimeChange")]
		protected long mTime;

		/// <summary>
		/// Current racers in rank order. It is rebuilt from GetAllPlayers at the start and end of
		/// play and whenever a player is destroyed.
		/// </summary>
		private List<BattlePlayerRace> battlePlayers = new List<BattlePlayerRace>();
		/// <summary>
		/// Player IDs in the order of the previous tick. The Surpass detection compares it against
		/// CurrentPlayersRank.
		/// </summary>
		private List<int> LastPlayersRank = new List<int>();
		/// <summary>
		/// Player IDs in the order of the current tick, rebuilt after every sort.
		/// </summary>
		private List<int> CurrentPlayersRank = new List<int>();

		/// <summary>
		/// Ends the Countdown and JudgePlaying loops once true. The hook raises the battle end
		/// event on clients.
		/// </summary>
		[SyncVar(hook="SetIsRaceOVer")]
		protected bool mIsRaceOver;

		public override void ServerStart()
		{
			StartCoroutine(JudgeRunning());
			// Keeps battlePlayers in step with the racers that still exist. ServerStop removes
			// this handler.
			EventMachine.Register(BattleEventID.EventID_DestroyBattlePlayer, OnDestroyBattlePlayer);
		}

		public override void ServerStop()
		{
			EventMachine.Unregister(BattleEventID.EventID_DestroyBattlePlayer, OnDestroyBattlePlayer);
		}

		private void TimeChange(long time)
		{
			// Under the sync guard this only stores the value. It does not call the hook again.
			NetworkmTime = time;
			EventMachine.SendEvent(BattleEventID.EventID_BattleTimeChange, mTime);
		}

		private void SetIsRaceOVer(bool value)
		{
			NetworkmIsRaceOver = value;
			if (value)
			{
				EventMachine.SendEvent(BattleEventID.EventID_BattleEnd, -2);
			}
		}

		protected IEnumerator Countdown()
		{
			// Despite its name, this counts up from zero. It adds 40 per wait of 0.04 seconds, so
			// the clock follows elapsed milliseconds only as closely as those waits do.
			NetworkmTime = 0L;
			while (!mIsRaceOver)
			{
				yield return new WaitForSeconds(0.04f);
				NetworkmTime = mTime + 40L;
				for (int i = 0; i < battlePlayers.Count; i++)
				{
					// Copies the clock onto each racer, so every racer holds the same current race
					// time.
					battlePlayers[i].RaceTime = mTime;
				}
			}
		}

		[ClientRpc]
		private void RpcUpdateRealTimeRankUI(string data)
		{
			EventMachine.SendEvent(BattleRaceEventID.EventID_UpdateRealTimeRankUI, data);
		}

		[ClientRpc]
		private void RpcInitRealTimeRankUI(string data)
		{
			EventMachine.SendEvent(BattleRaceEventID.EventID_InitRealTimeRankUI, data);
		}

		[ClientRpc]
		private void RpcFinalCountDown(int count)
		{
			EventMachine.SendEvent(BattleRaceEventID.EventID_FinalCountDown, count);
		}

		private IEnumerator JudgeRunning()
		{
			// Each phase runs to completion before the next one starts.
			yield return StartCoroutine(JudgeReady());
			yield return StartCoroutine(JudgePlaying());
			yield return StartCoroutine(JudgeSettlement());
		}

		private IEnumerator JudgePlaying()
		{
			battlePlayers = new List<BattlePlayerRace>(GetAllPlayers<BattlePlayerRace>());
			bool isAnyPlayerGetFinal = false;
			List<BattlePlayerRace> passPlayers = new List<BattlePlayerRace>();
			List<string> realTimeRankNames = new List<string>();
			for (int j = 0; j < battlePlayers.Count; j++)
			{
				realTimeRankNames.Add("");
				// Seeds the time tie-break with list order. Racers on the same checkpoint then
				// rank by their starting index, and the first sort has a definite order.
				battlePlayers[j].CurrentCheckPointTime = j;
			}
			// It is started by name so that StopCoroutine("Countdown") can stop it after the race.
			StartCoroutine("Countdown");
			// Orders racers by higher checkpoint ID first, then by earlier checkpoint time. The
			// checkpoint term is doubled, so it outweighs the time term. Example: p1 at checkpoint
			// 3 with time 500 and p2 at checkpoint 2 with time 100 give -2 + 1 = -1, so p1 ranks
			// first.
			battlePlayers.Sort((BattlePlayerRace player1, BattlePlayerRace player2) => player2.CurrentCheckPointID.CompareTo(player1.CurrentCheckPointID) * 2 + player1.CurrentCheckPointTime.CompareTo(player2.CurrentCheckPointTime));
			StringBuilder sb = new StringBuilder();
			for (int j = 0; j < battlePlayers.Count; j++)
			{
				// Each entry has the form name,0,color,id and ends with "/". Every racer starts on
				// the board with progress 0.
				sb.Append(battlePlayers[j].Name + ",0," + battlePlayers[j].ColorID + "," + battlePlayers[j].ID + "/");
			}
			CallRpcInitRealTimeRankUI(sb.ToString());
			State = BattleJudge.state.Playing;
			while (!mIsRaceOver)
			{
				yield return new WaitForSeconds(0.1f);
				bool isRankUpdate = false;
				for (int i = 0; i < battlePlayers.Count; i++)
				{
					// Any racer that reached a new checkpoint forces a rank broadcast. Its flag is
					// cleared once read.
					if (battlePlayers[i].CurrentCheckPointIDChange)
					{
						isRankUpdate = true;
						battlePlayers[i].CurrentCheckPointIDChange = false;
					}
				}
				battlePlayers.Sort((BattlePlayerRace player1, BattlePlayerRace player2) =>
				{
					int sortNum = player2.CurrentCheckPointID.CompareTo(player1.CurrentCheckPointID) * 2 + player1.CurrentCheckPointTime.CompareTo(player2.CurrentCheckPointTime);
					if (sortNum > 0)
					{
						// This is set whenever the comparator finds a pair where the first racer
						// ranks behind the second.
						isRankUpdate = true;
					}
					return sortNum;
				});
				CurrentPlayersRank.Clear();
				for (int i = 0; i < battlePlayers.Count; i++)
				{
					CurrentPlayersRank.Add(battlePlayers[i].ID);
				}
				if (isRankUpdate)
				{
					bool needUpdate = false;
					for (int i = 0; i < battlePlayers.Count; i++)
					{
						// Nothing is broadcast until at least one racer has a checkpoint ID of
						// zero or more.
						if (battlePlayers[i].CurrentCheckPointID >= 0)
						{
							needUpdate = true;
						}
						realTimeRankNames[i] = battlePlayers[i].Name + "," + battlePlayers[i].CurrentCheckPointID + "," + battlePlayers[i].ColorID + "," + battlePlayers[i].ID;
					}
					StringBuilder stringBuilder = new StringBuilder();
					for (int j = 0; j < battlePlayers.Count; j++)
					{
						stringBuilder.Append(realTimeRankNames[j] + "/");
					}
					if (needUpdate)
					{
						CallRpcUpdateRealTimeRankUI(stringBuilder.ToString());
						// Overtakes are skipped on the first broadcast, because no earlier order
						// exists to compare against.
						if (LastPlayersRank.Count > 0)
						{
							for (int i = 0; i < CurrentPlayersRank.Count; i++)
							{
								// A player who is now at position i and was earlier at tempIndex
								// has passed every player who was ahead of them and is now behind.
								// Example: last [A,B,C] and current [C,A,B] give "C surpassed A"
								// and "C surpassed B".
								int tempIndex = LastPlayersRank.IndexOf(CurrentPlayersRank[i]);
								if (tempIndex >= 0)
								{
									for (int j = 0; j < tempIndex; j++)
									{
										if (CurrentPlayersRank.IndexOf(LastPlayersRank[j]) > i)
										{
											Debug.Log("Surpass: i:" + i + " id:" + CurrentPlayersRank[i] + "---> j:" + j + "  id:" + LastPlayersRank[j]);
											EventMachine.SendEvent(BattleEventID.EventID_UI2PublicScreenInfo, BattlePublicScreenInfoType.Surpass, CurrentPlayersRank[i], LastPlayersRank[j]);
										}
									}
								}
							}
						}
					}
				}
				// The previous order is refreshed on every tick, even when no broadcast was made.
				LastPlayersRank.Clear();
				for (int i = 0; i < battlePlayers.Count; i++)
				{
					LastPlayersRank.Add(CurrentPlayersRank[i]);
				}
				for (int i = 0; i < battlePlayers.Count; i++)
				{
					if (!passPlayers.Contains(battlePlayers[i]) && battlePlayers[i].IsRaceOver)
					{
						passPlayers.Add(battlePlayers[i]);
						// Finish ranks follow the order of detection, so 1 goes to the first racer
						// seen with IsRaceOver.
						battlePlayers[i].FinalRank = passPlayers.Count;
						if (!isAnyPlayerGetFinal)
						{
							isAnyPlayerGetFinal = true;
							// In a solo race the first finish ends the race at once, with no
							// countdown.
							if (battlePlayers.Count == 1)
							{
								NetworkmIsRaceOver = true;
								break;
							}
							// The loop clock sends 10, 9 and so on down to 0 (11 sends) and then
							// ends the race when count reaches -1.
							int count = 10;
							ClockMachine.It.CreateLoopClock("FinalCount", 1f, delegate
							{
								CallRpcFinalCountDown(count);
								int num = count;
								count = num - 1;
								if (count <= -1)
								{
									NetworkmIsRaceOver = true;
									ClockMachine.It.DestroyClock("FinalCount");
								}
							});
						}
					}
				}
				if (mIsRaceOver)
				{
					break;
				}
				// Once every racer has passed, the race ends early and any running countdown clock
				// is removed.
				if (passPlayers.Count >= battlePlayers.Count)
				{
					ClockMachine.It.DestroyClock("FinalCount");
					NetworkmIsRaceOver = true;
					break;
				}
			}
			StopCoroutine("Countdown");
			// The list is rebuilt and sorted again, so results include the current set of players.
			battlePlayers = new List<BattlePlayerRace>(GetAllPlayers<BattlePlayerRace>());
			battlePlayers.Sort((BattlePlayerRace player1, BattlePlayerRace player2) => player2.CurrentCheckPointID.CompareTo(player1.CurrentCheckPointID) * 2 + player1.CurrentCheckPointTime.CompareTo(player2.CurrentCheckPointTime));
			if (battlePlayers.Count > 0 && battlePlayers[battlePlayers.Count - 1].FinalRank >= 0)
			{
				// When the last-place racer has a finish rank, the final race time is stamped as
				// their checkpoint time.
				battlePlayers[battlePlayers.Count - 1].CurrentCheckPointTime = mTime;
			}
			for (int j = 0; j < battlePlayers.Count; j++)
			{
				if (battlePlayers[j].FinalRank < 0)
				{
					// Racers who never finished get a rank of -2.
					battlePlayers[j].FinalRank = -2;
				}
			}
			State = BattleJudge.state.GameEnd;
		}

		private IEnumerator JudgeSettlement()
		{
			yield return new WaitForSeconds(0.1f);
			string data = "";
			BattlePlayerRace[] allPlayers = GetAllPlayers<BattlePlayerRace>();
			foreach (BattlePlayerRace player in allPlayers)
			{
				// Each field is written as Tag[value], in a fixed order. RpcSynchronousResult
				// reads them back in that same order.
				data = data + "ID[" + player.ID + "]";
				data = data + "TeamID[" + player.TeamID + "]";
				data = data + "HP[" + player.HP + "]";
				data = data + "Name[" + player.Name + "]";
				data = data + "AvatarID[" + player.AvaterID + "]";
				data = data + "ColorID[" + player.ColorID + "]";
				data = data + "FinalRank[" + player.FinalRank + "]";
				data = data + "CurrentCheckPointTime[" + player.CurrentCheckPointTime + "]";
				data = data + "CurrentCheckPointID[" + player.CurrentCheckPointID + "]";
			}
			CallRpcSynchronousResult(GetAllPlayers<BattlePlayerRace>().Length, data);
			// This gives clients three seconds with the results before everyone returns to the
			// room.
			yield return new WaitForSeconds(3f);
			EventMachine.SendEvent(BattleEventID.EventID_ReturnToRoom);
		}

		[ClientRpc]
		private void RpcSynchronousResult(int num, string data)
		{
			// Results go under BattleData/JudgeData. The shared race time is taken from the synced
			// mTime.
			Data battleData = DataPool.FindChild("BattleData").CreatChildData("JudgeData", "judge");
			battleData.CreatChildData("Time", mTime);
			int start = 0;
			int end = 0;
			for (int i = 0; i < num; i++)
			{
				// Each search starts at the previous closing bracket, so the fields of each player
				// are consumed strictly in order. num must match the number of players packed.
				start = data.IndexOf("ID[", end) + "ID[".Length;
				end = data.IndexOf("]", start);
				Data playerData = battleData.CreatChildData("Player" + i, int.Parse(data.Substring(start, end - start)));
				start = data.IndexOf("TeamID[", end) + "TeamID[".Length;
				end = data.IndexOf("]", start);
				playerData.CreatChildData("TeamID", int.Parse(data.Substring(start, end - start)));
				start = data.IndexOf("HP[", end) + "HP[".Length;
				end = data.IndexOf("]", start);
				playerData.CreatChildData("HP", float.Parse(data.Substring(start, end - start)));
				start = data.IndexOf("Name[", end) + "Name[".Length;
				end = data.IndexOf("]", start);
				playerData.CreatChildData("Name", data.Substring(start, end - start));
				start = data.IndexOf("AvatarID[", end) + "AvatarID[".Length;
				end = data.IndexOf("]", start);
				playerData.CreatChildData("AvatarID", int.Parse(data.Substring(start, end - start)));
				start = data.IndexOf("ColorID[", end) + "ColorID[".Length;
				end = data.IndexOf("]", start);
				playerData.CreatChildData("ColorID", int.Parse(data.Substring(start, end - start)));
				start = data.IndexOf("FinalRank[", end) + "FinalRank[".Length;
				end = data.IndexOf("]", start);
				playerData.CreatChildData("FinalRank", int.Parse(data.Substring(start, end - start)));
				start = data.IndexOf("CurrentCheckPointTime[", end) + "CurrentCheckPointTime[".Length;
				end = data.IndexOf("]", start);
				playerData.CreatChildData("CurrentCheckPointTime", int.Parse(data.Substring(start, end - start)));
				start = data.IndexOf("CurrentCheckPointID[", end) + "CurrentCheckPointID[".Length;
				end = data.IndexOf("]", start);
				playerData.CreatChildData("CurrentCheckPointID", int.Parse(data.Substring(start, end - start)));
			}
		}

		/// <summary>
		/// Replaces the list with the players that still exist, so the loops in JudgePlaying stop
		/// seeing destroyed racers.
		/// </summary>
		private void OnDestroyBattlePlayer(params object[] args)
		{
			battlePlayers = new List<BattlePlayerRace>(GetAllPlayers<BattlePlayerRace>());
		}

		private void UNetVersion()
		{
		}

		public long NetworkmTime
		{
			get
			{
				return mTime;
			}
			[param: In]
			set
			{
				long num = value;
				ref long reference = ref mTime;
				int dirtyBit = 1;
				// A host's local client gets no deserialize for its own changes, so the hook runs
				// here. The guard stops the hook's own assignment from running the hook again.
				if (NetworkServer.localClientActive && !syncVarHookGuard)
				{
					syncVarHookGuard = true;
					TimeChange(value);
					syncVarHookGuard = false;
				}
				// Bit 1 marks mTime as dirty. OnSerialize and OnDeserialize test this same bit.
				SetSyncVar(num, ref reference, (uint)dirtyBit);
			}
		}

		public bool NetworkmIsRaceOver
		{
			get
			{
				return mIsRaceOver;
			}
			[param: In]
			set
			{
				bool value2 = value;
				ref bool reference = ref mIsRaceOver;
				// Bit 2 marks mIsRaceOver as dirty, the bit tested by OnSerialize and
				// OnDeserialize.
				int dirtyBit = 2;
				if (NetworkServer.localClientActive && !syncVarHookGuard)
				{
					syncVarHookGuard = true;
					SetIsRaceOVer(value);
					syncVarHookGuard = false;
				}
				SetSyncVar(value2, ref reference, (uint)dirtyBit);
			}
		}

		protected static void InvokeRpcRpcUpdateRealTimeRankUI(NetworkBehaviour obj, NetworkReader reader)
		{
			// RPC bodies run only where a client is active.
			if (!NetworkClient.active)
			{
				Debug.LogError("RPC RpcUpdateRealTimeRankUI called on server.");
				return;
			}
			((BattleJudgeRace)obj).RpcUpdateRealTimeRankUI(reader.ReadString());
		}

		protected static void InvokeRpcRpcInitRealTimeRankUI(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError("RPC RpcInitRealTimeRankUI called on server.");
				return;
			}
			((BattleJudgeRace)obj).RpcInitRealTimeRankUI(reader.ReadString());
		}

		protected static void InvokeRpcRpcFinalCountDown(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError("RPC RpcFinalCountDown called on server.");
				return;
			}
			((BattleJudgeRace)obj).RpcFinalCountDown((int)reader.ReadPackedUInt32());
		}

		protected static void InvokeRpcRpcSynchronousResult(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError("RPC RpcSynchronousResult called on server.");
				return;
			}
			((BattleJudgeRace)obj).RpcSynchronousResult((int)reader.ReadPackedUInt32(), reader.ReadString());
		}

		public void CallRpcUpdateRealTimeRankUI(string data)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError("RPC Function RpcUpdateRealTimeRankUI called on client.");
				return;
			}
			// The message holds two header shorts, then the RPC id, then this object's netId, then
			// the arguments. The matching Invoke method reads the arguments in the same order.
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)2);
			networkWriter.WritePackedUInt32((uint)kRpcRpcUpdateRealTimeRankUI);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.Write(data);
			SendRPCInternal(networkWriter, 0, "RpcUpdateRealTimeRankUI");
		}

		public void CallRpcInitRealTimeRankUI(string data)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError("RPC Function RpcInitRealTimeRankUI called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)2);
			networkWriter.WritePackedUInt32((uint)kRpcRpcInitRealTimeRankUI);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.Write(data);
			SendRPCInternal(networkWriter, 0, "RpcInitRealTimeRankUI");
		}

		public void CallRpcFinalCountDown(int count)
		{
			if (!NetworkServer.active)
			{
				Debug.LogError("RPC Function RpcFinalCountDown called on client.");
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)2);
			networkWriter.WritePackedUInt32((uint)kRpcRpcFinalCountDown);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			// The count is packed as unsigned, and InvokeRpcRpcFinalCountDown casts it back to
			// int.
			networkWriter.WritePackedUInt32((uint)count);
			SendRPCInternal(networkWriter, 0, "RpcFinalCountDown");
		}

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

		static BattleJudgeRace()
		{
			// Assigns each RPC its id and registers the static invoker that decodes messages with
			// that id.
			kRpcRpcUpdateRealTimeRankUI = -949191398;
			NetworkBehaviour.RegisterRpcDelegate(typeof(BattleJudgeRace), kRpcRpcUpdateRealTimeRankUI, InvokeRpcRpcUpdateRealTimeRankUI);
			kRpcRpcInitRealTimeRankUI = -291628383;
			NetworkBehaviour.RegisterRpcDelegate(typeof(BattleJudgeRace), kRpcRpcInitRealTimeRankUI, InvokeRpcRpcInitRealTimeRankUI);
			kRpcRpcFinalCountDown = -85192511;
			NetworkBehaviour.RegisterRpcDelegate(typeof(BattleJudgeRace), kRpcRpcFinalCountDown, InvokeRpcRpcFinalCountDown);
			kRpcRpcSynchronousResult = -1943084096;
			NetworkBehaviour.RegisterRpcDelegate(typeof(BattleJudgeRace), kRpcRpcSynchronousResult, InvokeRpcRpcSynchronousResult);
			NetworkCRC.RegisterBehaviour("BattleJudgeRace", 0);
		}

		public override bool OnSerialize(NetworkWriter writer, bool forceAll)
		{
			bool flag = base.OnSerialize(writer, forceAll);
			// A full snapshot writes both values with no dirty mask. OnDeserialize reads it when
			// initialState is true.
			if (forceAll)
			{
				writer.WritePackedUInt64((ulong)mTime);
				writer.Write(mIsRaceOver);
				return true;
			}
			bool flag2 = false;
			if ((base.syncVarDirtyBits & 1u) != 0u)
			{
				if (!flag2)
				{
					// The dirty mask is written once, ahead of the first changed field.
					writer.WritePackedUInt32(base.syncVarDirtyBits);
					flag2 = true;
				}
				writer.WritePackedUInt64((ulong)mTime);
			}
			if ((base.syncVarDirtyBits & 2u) != 0u)
			{
				if (!flag2)
				{
					writer.WritePackedUInt32(base.syncVarDirtyBits);
					flag2 = true;
				}
				writer.Write(mIsRaceOver);
			}
			// When nothing is dirty, a zero mask is still written so the reader always finds one.
			// The return value then depends only on the base class.
			if (!flag2)
			{
				writer.WritePackedUInt32(base.syncVarDirtyBits);
			}
			return flag2 || flag;
		}

		public override void OnDeserialize(NetworkReader reader, bool initialState)
		{
			base.OnDeserialize(reader, initialState);
			// The initial state sets the fields directly, without hooks. This matches the forceAll
			// layout.
			if (initialState)
			{
				mTime = (long)reader.ReadPackedUInt64();
				mIsRaceOver = reader.ReadBoolean();
				return;
			}
			int num = (int)reader.ReadPackedUInt32();
			if ((num & 1) != 0)
			{
				// Incremental changes go through the hooks, so clients raise the time change event
				// and the battle end event.
				TimeChange((long)reader.ReadPackedUInt64());
			}
			if ((num & 2) != 0)
			{
				SetIsRaceOVer(reader.ReadBoolean());
			}
		}

		public override void PreStartClient()
		{
			base.PreStartClient();
		}

		private static int kRpcRpcUpdateRealTimeRankUI;

		private static int kRpcRpcInitRealTimeRankUI;

		private static int kRpcRpcFinalCountDown;

		private static int kRpcRpcSynchronousResult;
	}
}
