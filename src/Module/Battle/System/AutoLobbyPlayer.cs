/*
 * Holds one player's room seat as synced fields that the server sets and every copy of the seat
 * receives. The local seat sends its name, avatar, readiness and team to the server as commands.
 * The server's setters store each value, mark its dirty bit and, on a host, run the change hook
 * for its own client. Each hook stores the seat into BattleData/LocalPlayerData and tells the room
 * UI to refresh. Commands and the ready reply travel as hand-built messages whose hash keys the
 * static constructor registers, and only the host keeps the judge data its room UI edits.
 */
using System.Runtime.InteropServices;
using Base.AppService;
using Base.TOOL;
using COMMON;
using LOGIC;
using UnityEngine;
using UnityEngine.Networking;

namespace Module.Battle.System
{
    /// <summary>
    /// A player's seat in a battle room: its name, team, readiness and, once the room starts, the
    /// player id the manager hands out. The local seat takes the room UI's requests and keeps
    /// BattleData/LocalPlayerData, which the battle player starts from.
    /// </summary>
    public class AutoLobbyPlayer : NetworkLobbyPlayer
    {
        /// <summary>
        /// -1 until an id is handed out; while negative, SaveLocalPlayerData keeps TeamNum at 0.
        /// </summary>
        [SyncVar(hook = "OnChangeID")]
        private int mID = -1;
        /// <summary>
        /// -1 until set; TeamNum is computed only when this is above zero, so 16 / mTeamCount never
        /// divides by zero.
        /// </summary>
        [SyncVar(hook = "OnChangeTeamCount")]
        private int mTeamCount = -1;
        /// <summary>
        /// Set by the server in OnStartServer from the slot, and later by CmdChangeTeam.
        /// </summary>
        [SyncVar(hook = "OnChangeTeamID")]
        private int mTeamID = 0;
        [SyncVar(hook = "OnChangeName")]
        private string mPlayerName = "";
        [SyncVar(hook = "OnChangeAvatarID")]
        private int mAvatarID = 0;
        [SyncVar(hook = "OnChangeReady")]
        private bool mIsReady = false;
        /// <summary>
        /// The only synced field without a hook, so a change of it does not refresh the seat data
        /// or the room UI.
        /// </summary>
        [SyncVar]
        private bool mIsSimulator = false;

        public int ID
        {
            get { return mID; }
        }

        public int TeamID
        {
            get { return mTeamID; }
        }

        public int TeamCount
        {
            get { return mTeamCount; }
        }

        public string PlayerName
        {
            get { return mPlayerName; }
        }

        public bool IsReady
        {
            get { return mIsReady; }
        }

        /// <summary>
        /// A new seat's team: in Team mode blue and red by turns, else a team of its own, so that
        /// every player of Arena and Race is the others' enemy.
        /// </summary>
        public override void OnStartServer()
        {
            base.OnStartServer();
            // A missing Mode entry counts as not Team.
            Data mode = DataPool.FindChild("BattleData", "HostInfo", "Mode");
            // For example, slot 3 gets team 3 % 2 = 1 in Team mode and team 3 otherwise; slots 0,
            // 2, 4 share team 0 in Team mode.
            NetworkmTeamID = mode != null && mode.GetValue<string>() == "Team" ? slot % 2 : slot;
        }

        /// <summary>
        /// Seats live under the manager, where it looks for them.
        /// </summary>
        public override void OnStartClient()
        {
            if (NetworkManager.singleton != null)
            {
                // The parent is set before base.OnStartClient and the refresh event, so the room
                // UI finds the seat under the manager when it updates.
                transform.SetParent(NetworkManager.singleton.transform, false);
            }
            base.OnStartClient();
            EventMachine.SendEvent(BattleEventID.EventID_UpdateLobbyPlayer);
        }

        public override void OnStartLocalPlayer()
        {
            base.OnStartLocalPlayer();
            // Only the local seat takes the room UI's requests; OnDestroy unregisters these on
            // every seat.
            EventMachine.Register(BattleEventID.EventID_UI2RoomReady, OnUIRoomReady);
            EventMachine.Register(BattleEventID.EventID_UI2RoomChangeTeam, OnUIRoomChangeTeam);

            // Name "Player" and avatar 0 stand when no user is logged in.
            string name = "Player";
            int avatarID = 0;
            AccountManager account = Singleton<AccountManager>.Instance;
            if (account.CheckIsLogin())
            {
                name = account.GetCurrentUserName();
                avatarID = account.GetCurrentUserAvatarId();
            }
            // On a host the command body runs at once; on a client it is sent and the values
            // arrive back through the hooks.
            CallCmdSetPlayerInfo(name, avatarID);
            // Writes the values held now; each hook writes them again as synced values arrive.
            SaveLocalPlayerData();
            ApplyRoomRules();

            // Sent after the player info, seat data and room rules are in place.
            EventMachine.SendEvent(BattleEventID.EventID_EnterRoom);
        }

        /// <summary>
        /// Back in the room after a battle: every seat has to get ready again.
        /// </summary>
        public override void OnClientEnterLobby()
        {
            base.OnClientEnterLobby();
            // Only the server writes the field; its setter syncs false to every client, whose hook
            // refreshes the seat.
            if (isServer)
            {
                NetworkmIsReady = false;
            }
        }

        void OnDestroy()
        {
            EventMachine.Unregister(BattleEventID.EventID_UI2RoomReady, OnUIRoomReady);
            EventMachine.Unregister(BattleEventID.EventID_UI2RoomChangeTeam, OnUIRoomChangeTeam);
            // Only the host's local seat registered these two, in ApplyRoomRules.
            EventMachine.Unregister(BattleTeamEventID.EventID_UI2ChangeReviveEnable, OnUIChangeReviveEnable);
            EventMachine.Unregister(BattleTeamEventID.EventID_UI2ChangeStronghold, OnUIChangeStronghold);
            // The slot tells listeners which seat is gone.
            EventMachine.SendEvent(BattleEventID.EventID_DestroyLobbyPlayer, slot);
        }

        void OnUIRoomReady(params object[] args)
        {
            CallCmdSetReady((bool)args[0]);
        }

        void OnUIRoomChangeTeam(params object[] args)
        {
            CallCmdChangeTeam((int)args[0]);
        }

        void OnUIChangeReviveEnable(params object[] args)
        {
            // Reached only on the host, where ApplyRoomRules has created LocalJudgeData before
            // registering this handler.
            DataPool.FindChild("BattleData", "LocalJudgeData", "ReviveEnable").Value = (bool)args[0];
        }

        void OnUIChangeStronghold(params object[] args)
        {
            DataPool.FindChild("BattleData", "LocalJudgeData", "Stronghold").Value = (int)args[0];
        }

        /// <summary>
        /// The room's rules on this device: its match time (in ms, as the judge configuration
        /// holds it) and HP. The host also keeps the judge seat's data, which its room UI changes:
        /// whether killed robots may revive, and the strongholds in play (bits A = 1 to D = 8).
        /// </summary>
        void ApplyRoomRules()
        {
            // Without HostInfo nothing is applied and the judge handlers are not registered.
            Data host = DataPool.FindChild("BattleData", "HostInfo");
            if (host == null)
            {
                return;
            }
            ConfigurationManager.SetValue(host.FindChild("Time").GetValue<int>(), "MultiPlayerConfigurationData", "JudgeConfiguration", "Time", "value");
            ConfigurationManager.SetValue(host.FindChild("HPMax").GetValue<int>(), "MultiPlayerConfigurationData", "JudgeConfiguration", "MaxHP", "value");
            // Clients stop here; only the host owns and edits the judge data.
            if (!isServer)
            {
                return;
            }
            // Created only when absent, so the host's earlier choices are kept; the defaults are
            // no revive and Stronghold 15 = 1 + 2 + 4 + 8, all four strongholds.
            if (DataPool.FindChild("BattleData", "LocalJudgeData") == null)
            {
                Data judge = DataPool.FindChild("BattleData").CreatChildData("LocalJudgeData", "LocalJudgeData");
                judge.CreatChildData("ReviveEnable", false);
                judge.CreatChildData("Stronghold", 15);
            }
            EventMachine.Register(BattleTeamEventID.EventID_UI2ChangeReviveEnable, OnUIChangeReviveEnable);
            EventMachine.Register(BattleTeamEventID.EventID_UI2ChangeStronghold, OnUIChangeStronghold);
        }

        /// <summary>
        /// The seat as the battle player reads it. TeamNum is the place within the team, from the
        /// id's block of 16 / TeamCount.
        /// </summary>
        void SaveLocalPlayerData()
        {
            // Every seat's hooks call this, but only the local seat writes, and only once
            // BattleData exists.
            if (!isLocalPlayer || DataPool.FindChild("BattleData") == null)
            {
                return;
            }
            int teamNum = 0;
            if (mTeamCount > 0 && mID >= 0)
            {
                // 16 / mTeamCount is taken first, then multiplied by the team id: with TeamCount
                // 2, TeamID 1 and ID 9, 9 - 8 × 1 gives TeamNum 1; with TeamCount 4, TeamID 2 and
                // ID 10, 10 - 4 × 2 gives 2.
                teamNum = mID - 16 / mTeamCount * mTeamID;
            }
            Data local = DataPool.FindChild("BattleData").CreatChildData("LocalPlayerData", "LocalPlayerData");
            local.CreatChildData("ID", mID);
            local.CreatChildData("TeamID", mTeamID);
            local.CreatChildData("TeamCount", mTeamCount);
            local.CreatChildData("TeamNum", teamNum);
            local.CreatChildData("Name", mPlayerName);
            local.CreatChildData("AvatarID", mAvatarID);
        }

        /// <summary>
        /// The common path of every hook: store the seat data, then let the room UI redraw.
        /// </summary>
        void OnSeatChange()
        {
            SaveLocalPlayerData();
            EventMachine.SendEvent(BattleEventID.EventID_UpdateLobbyPlayer);
        }

        #region command

        [Command]
        void CmdChangeID(int id)
        {
            // Command bodies run on the server and set through the Network properties, so the
            // dirty bit is marked and a host's own hook runs.
            NetworkmID = id;
        }

        [Command]
        void CmdChangeTeamCount(int count)
        {
            NetworkmTeamCount = count;
        }

        [Command]
        void CmdSetSimulator()
        {
            // The body runs on the server, so GlobeValue.IsSimulator is read where the server
            // runs.
            NetworkmIsSimulator = GlobeValue.IsSimulator;
        }

        [Command]
        void CmdChangeTeam(int teamID)
        {
            NetworkmTeamID = teamID;
        }

        [Command]
        void CmdSetPlayerInfo(string name, int avatarID)
        {
            NetworkmPlayerName = name;
            NetworkmAvatarID = avatarID;
        }

        [Command]
        void CmdSetReady(bool isReady)
        {
            NetworkmIsReady = isReady;
            // The reply goes out after the value is stored, to every client's copy of this seat.
            CallRpcRoomReadySuccess(isReady);
        }

        [ClientRpc]
        void RpcRoomReadySuccess(bool isReady)
        {
            // Only the owning client gets RoomReadySuccess; every client, the owner included, gets
            // RPCRoomReadySuccess.
            if (isLocalPlayer)
            {
                EventMachine.SendEvent(BattleEventID.EventID_RoomReadySuccess, isReady);
            }
            EventMachine.SendEvent(BattleEventID.EventID_RPCRoomReadySuccess, isReady);
        }

        #endregion

        #region hook

        void OnChangeID(int id)
        {
            // A hook runs in place of storing the synced value, so each hook stores it through the
            // setter; on a host the guard set around the hook call keeps the setter from calling
            // the hook again.
            NetworkmID = id;
            OnSeatChange();
        }

        void OnChangeTeamCount(int count)
        {
            NetworkmTeamCount = count;
            OnSeatChange();
        }

        void OnChangeTeamID(int teamID)
        {
            NetworkmTeamID = teamID;
            OnSeatChange();
        }

        void OnChangeName(string name)
        {
            NetworkmPlayerName = name;
            OnSeatChange();
        }

        void OnChangeAvatarID(int avatarID)
        {
            NetworkmAvatarID = avatarID;
            OnSeatChange();
        }

        void OnChangeReady(bool isReady)
        {
            NetworkmIsReady = isReady;
            OnSeatChange();
        }

        #endregion

        #region Network

        // The SyncVar setters, commands and RPCs as UNet's weaver writes them: on a host its own
        // client's hook is called by the setter, a command of the server's own object runs at once.

        public int NetworkmID
        {
            get { return mID; }
            [param: In]
            set
            {
                // On a host the hook runs before SetSyncVar, and the hook's own assignment stores
                // the value while the guard is up.
                if (NetworkServer.localClientActive && !syncVarHookGuard)
                {
                    syncVarHookGuard = true;
                    OnChangeID(value);
                    syncVarHookGuard = false;
                }
                // Each synced field has its own dirty bit, doubling in declaration order from 1
                // for mID to 64 for mIsSimulator.
                SetSyncVar(value, ref mID, 1u);
            }
        }

        public int NetworkmTeamCount
        {
            get { return mTeamCount; }
            [param: In]
            set
            {
                if (NetworkServer.localClientActive && !syncVarHookGuard)
                {
                    syncVarHookGuard = true;
                    OnChangeTeamCount(value);
                    syncVarHookGuard = false;
                }
                SetSyncVar(value, ref mTeamCount, 2u);
            }
        }

        public int NetworkmTeamID
        {
            get { return mTeamID; }
            [param: In]
            set
            {
                if (NetworkServer.localClientActive && !syncVarHookGuard)
                {
                    syncVarHookGuard = true;
                    OnChangeTeamID(value);
                    syncVarHookGuard = false;
                }
                SetSyncVar(value, ref mTeamID, 4u);
            }
        }

        public string NetworkmPlayerName
        {
            get { return mPlayerName; }
            [param: In]
            set
            {
                if (NetworkServer.localClientActive && !syncVarHookGuard)
                {
                    syncVarHookGuard = true;
                    OnChangeName(value);
                    syncVarHookGuard = false;
                }
                SetSyncVar(value, ref mPlayerName, 8u);
            }
        }

        public int NetworkmAvatarID
        {
            get { return mAvatarID; }
            [param: In]
            set
            {
                if (NetworkServer.localClientActive && !syncVarHookGuard)
                {
                    syncVarHookGuard = true;
                    OnChangeAvatarID(value);
                    syncVarHookGuard = false;
                }
                SetSyncVar(value, ref mAvatarID, 16u);
            }
        }

        public bool NetworkmIsReady
        {
            get { return mIsReady; }
            [param: In]
            set
            {
                if (NetworkServer.localClientActive && !syncVarHookGuard)
                {
                    syncVarHookGuard = true;
                    OnChangeReady(value);
                    syncVarHookGuard = false;
                }
                SetSyncVar(value, ref mIsReady, 32u);
            }
        }

        /// <summary>
        /// No hook call here, matching the hookless field.
        /// </summary>
        public bool NetworkmIsSimulator
        {
            get { return mIsSimulator; }
            [param: In]
            set { SetSyncVar(value, ref mIsSimulator, 64u); }
        }

        /// <summary>
        /// Keys tying each command and RPC to its invoke method: the sender writes them into the
        /// message header and the static constructor registers them, so both sides must use the
        /// same value.
        /// </summary>
        static int kCmdCmdChangeID = 1404398101;
        static int kCmdCmdChangeTeamCount = -1630946871;
        static int kCmdCmdSetSimulator = 1258720611;
        static int kCmdCmdChangeTeam = -744823306;
        static int kCmdCmdSetPlayerInfo = 2016473518;
        static int kCmdCmdSetReady = -1367281955;
        static int kRpcRpcRoomReadySuccess = 883156370;

        /// <summary>
        /// Runs once for the type before first use, so incoming messages with these keys find their
        /// invoke methods.
        /// </summary>
        static AutoLobbyPlayer()
        {
            RegisterCommandDelegate(typeof(AutoLobbyPlayer), kCmdCmdChangeID, InvokeCmdCmdChangeID);
            RegisterCommandDelegate(typeof(AutoLobbyPlayer), kCmdCmdChangeTeamCount, InvokeCmdCmdChangeTeamCount);
            RegisterCommandDelegate(typeof(AutoLobbyPlayer), kCmdCmdSetSimulator, InvokeCmdCmdSetSimulator);
            RegisterCommandDelegate(typeof(AutoLobbyPlayer), kCmdCmdChangeTeam, InvokeCmdCmdChangeTeam);
            RegisterCommandDelegate(typeof(AutoLobbyPlayer), kCmdCmdSetPlayerInfo, InvokeCmdCmdSetPlayerInfo);
            RegisterCommandDelegate(typeof(AutoLobbyPlayer), kCmdCmdSetReady, InvokeCmdCmdSetReady);
            RegisterRpcDelegate(typeof(AutoLobbyPlayer), kRpcRpcRoomReadySuccess, InvokeRpcRpcRoomReadySuccess);
            NetworkCRC.RegisterBehaviour("AutoLobbyPlayer", 0);
        }

        /// <summary>
        /// The header of a command or RPC message: size, type, hash, then the object's netId.
        /// </summary>
        NetworkWriter MessageWriter(short msgType, int hash)
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write(msgType);
            networkWriter.WritePackedUInt32((uint)hash);
            // The netId picks which object on the receiving side gets the call.
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            return networkWriter;
        }

        public void CallCmdChangeID(int id)
        {
            // A command needs an active client; on a server-only instance it is logged and
            // dropped.
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdChangeID called on server.");
                return;
            }
            // On a host the body runs directly, with no message sent.
            if (isServer)
            {
                CmdChangeID(id);
                return;
            }
            NetworkWriter networkWriter = MessageWriter(MsgType.Command, kCmdCmdChangeID);
            // Ints go as packed unsigned values: -1 is sent as 4294967295 and the invoke's cast
            // back to int restores -1.
            networkWriter.WritePackedUInt32((uint)id);
            SendCommandInternal(networkWriter, 0, "CmdChangeID");
        }

        public void CallCmdChangeTeamCount(int count)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdChangeTeamCount called on server.");
                return;
            }
            if (isServer)
            {
                CmdChangeTeamCount(count);
                return;
            }
            NetworkWriter networkWriter = MessageWriter(MsgType.Command, kCmdCmdChangeTeamCount);
            networkWriter.WritePackedUInt32((uint)count);
            SendCommandInternal(networkWriter, 0, "CmdChangeTeamCount");
        }

        public void CallCmdSetSimulator()
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdSetSimulator called on server.");
                return;
            }
            if (isServer)
            {
                CmdSetSimulator();
                return;
            }
            // No arguments, so the header alone is sent.
            SendCommandInternal(MessageWriter(MsgType.Command, kCmdCmdSetSimulator), 0, "CmdSetSimulator");
        }

        public void CallCmdChangeTeam(int teamID)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdChangeTeam called on server.");
                return;
            }
            if (isServer)
            {
                CmdChangeTeam(teamID);
                return;
            }
            NetworkWriter networkWriter = MessageWriter(MsgType.Command, kCmdCmdChangeTeam);
            networkWriter.WritePackedUInt32((uint)teamID);
            SendCommandInternal(networkWriter, 0, "CmdChangeTeam");
        }

        public void CallCmdSetPlayerInfo(string name, int avatarID)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdSetPlayerInfo called on server.");
                return;
            }
            if (isServer)
            {
                CmdSetPlayerInfo(name, avatarID);
                return;
            }
            NetworkWriter networkWriter = MessageWriter(MsgType.Command, kCmdCmdSetPlayerInfo);
            // The name goes first and the avatar second; InvokeCmdCmdSetPlayerInfo must read them
            // in the same order.
            networkWriter.Write(name);
            networkWriter.WritePackedUInt32((uint)avatarID);
            SendCommandInternal(networkWriter, 0, "CmdSetPlayerInfo");
        }

        public void CallCmdSetReady(bool isReady)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdSetReady called on server.");
                return;
            }
            if (isServer)
            {
                CmdSetReady(isReady);
                return;
            }
            NetworkWriter networkWriter = MessageWriter(MsgType.Command, kCmdCmdSetReady);
            networkWriter.Write(isReady);
            SendCommandInternal(networkWriter, 0, "CmdSetReady");
        }

        public void CallRpcRoomReadySuccess(bool isReady)
        {
            // RPCs go out only from the server; a client's call is logged and dropped.
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcRoomReadySuccess called on client.");
                return;
            }
            NetworkWriter networkWriter = MessageWriter(MsgType.Rpc, kRpcRpcRoomReadySuccess);
            networkWriter.Write(isReady);
            SendRPCInternal(networkWriter, 0, "RpcRoomReadySuccess");
        }

        /// <summary>
        /// Server side of a command: unpacks the arguments in the order the caller wrote them and
        /// runs the body on this seat.
        /// </summary>
        protected static void InvokeCmdCmdChangeID(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdChangeID called on client.");
                return;
            }
            ((AutoLobbyPlayer)obj).CmdChangeID((int)reader.ReadPackedUInt32());
        }

        protected static void InvokeCmdCmdChangeTeamCount(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdChangeTeamCount called on client.");
                return;
            }
            ((AutoLobbyPlayer)obj).CmdChangeTeamCount((int)reader.ReadPackedUInt32());
        }

        protected static void InvokeCmdCmdSetSimulator(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetSimulator called on client.");
                return;
            }
            ((AutoLobbyPlayer)obj).CmdSetSimulator();
        }

        protected static void InvokeCmdCmdChangeTeam(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdChangeTeam called on client.");
                return;
            }
            ((AutoLobbyPlayer)obj).CmdChangeTeam((int)reader.ReadPackedUInt32());
        }

        protected static void InvokeCmdCmdSetPlayerInfo(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetPlayerInfo called on client.");
                return;
            }
            ((AutoLobbyPlayer)obj).CmdSetPlayerInfo(reader.ReadString(), (int)reader.ReadPackedUInt32());
        }

        protected static void InvokeCmdCmdSetReady(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetReady called on client.");
                return;
            }
            ((AutoLobbyPlayer)obj).CmdSetReady(reader.ReadBoolean());
        }

        /// <summary>
        /// Client side of the RPC: reads the bool and runs the body on this client's copy of the
        /// seat.
        /// </summary>
        protected static void InvokeRpcRpcRoomReadySuccess(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcRoomReadySuccess called on server.");
                return;
            }
            ((AutoLobbyPlayer)obj).RpcRoomReadySuccess(reader.ReadBoolean());
        }

        #endregion
    }
}
