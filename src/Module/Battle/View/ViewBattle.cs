using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

using COMMON;
using UI;
using Module.Battle.System;

namespace Module.Battle.View
{
    /// <summary>
    /// The battle's screens, one panel a state of the module: the lobby (create a room of a
    /// battle type, the rooms found, the multiplayer configuration, back to the menu), the room
    /// (its seats, team, ready, the team judge's options, back to the lobby) and the battle (the
    /// robot's controls, the time, HP, score and rank, the race's or team judge's state). The
    /// result shows over them once the judge has sent it.
    /// </summary>
    public class ViewBattle : UIView
    {
        private const int MaxPlayers = 4;

        // An arena rank entry: ID[..]TeamID[..]Rank[..]ColorID[..]Name[..]Score[..].
        private static readonly Regex RankEntry = new Regex(@"(?<!Team)ID\[(-?\d+)\].*?Rank\[(\d+)\].*?Score\[(-?\d+)\]");

        /// <summary>
        /// The rooms found, by address, as the discovery reports them.
        /// </summary>
        private readonly Dictionary<string, string[]> mRooms = new Dictionary<string, string[]>();

        private int mCheckPoints = 1;
        private int mLaps = 0;

        private void Awake()
        {
            EventMachine.Register(BattleEventID.EventID_EnterLobby, OnEnterLobby);
            EventMachine.Register(BattleEventID.EventID_UpdateRoomInfo, OnUpdateRoomInfo);
            EventMachine.Register(BattleEventID.EventID_EnterRoom, OnEnterRoom);
            EventMachine.Register(BattleEventID.EventID_ReturnToRoom, OnEnterRoom);
            EventMachine.Register(BattleEventID.EventID_UpdateLobbyPlayer, OnUpdateSeats);
            EventMachine.Register(BattleEventID.EventID_DestroyLobbyPlayer, OnUpdateSeats);
            EventMachine.Register(BattleEventID.EventID_RoomAllReady, OnRoomAllReady);
            EventMachine.Register(BattleEventID.EventID_EnterBattle, OnEnterBattle);
            EventMachine.Register(BattleEventID.EventID_BattleTimeChange, OnBattleTimeChange);
            EventMachine.Register(CommonEventID.Event_RobotHPChange, OnRobotHPChange);
            EventMachine.Register(BattleArenaEventID.EventID_UpdateRankUI, OnUpdateRankUI);
            EventMachine.Register(BattleTeamEventID.EventID_JudgeScore, OnJudgeScore);
            EventMachine.Register(BattleTeamEventID.EventID_InitStrongholdStatus, OnInitStrongholdStatus);
            EventMachine.Register(BattleTeamEventID.EventID_HoldStrongholdResult, OnHoldStrongholdResult);
            EventMachine.Register(BattleRaceEventID.EventID_InitRealTimeRankUI, OnRaceRank);
            EventMachine.Register(BattleRaceEventID.EventID_UpdateRealTimeRankUI, OnRaceRank);
            EventMachine.Register(BattleRaceEventID.EventID_InitCheckPointUI, OnInitCheckPoint);
            EventMachine.Register(BattleRaceEventID.EventID_InitLapNumUI, OnInitLapNum);
            EventMachine.Register(BattleRaceEventID.EventID_GetChekcPointUI, OnGetCheckPoint);
            EventMachine.Register(BattleRaceEventID.EventID_ShowLapNumUI, OnShowLapNum);
            EventMachine.Register(BattleRaceEventID.EventID_FinalCountDown, OnFinalCountDown);
            EventMachine.Register(BattleEventID.EventID_BattleEnd, OnBattleEnd);
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(BattleEventID.EventID_EnterLobby, OnEnterLobby);
            EventMachine.Unregister(BattleEventID.EventID_UpdateRoomInfo, OnUpdateRoomInfo);
            EventMachine.Unregister(BattleEventID.EventID_EnterRoom, OnEnterRoom);
            EventMachine.Unregister(BattleEventID.EventID_ReturnToRoom, OnEnterRoom);
            EventMachine.Unregister(BattleEventID.EventID_UpdateLobbyPlayer, OnUpdateSeats);
            EventMachine.Unregister(BattleEventID.EventID_DestroyLobbyPlayer, OnUpdateSeats);
            EventMachine.Unregister(BattleEventID.EventID_RoomAllReady, OnRoomAllReady);
            EventMachine.Unregister(BattleEventID.EventID_EnterBattle, OnEnterBattle);
            EventMachine.Unregister(BattleEventID.EventID_BattleTimeChange, OnBattleTimeChange);
            EventMachine.Unregister(CommonEventID.Event_RobotHPChange, OnRobotHPChange);
            EventMachine.Unregister(BattleArenaEventID.EventID_UpdateRankUI, OnUpdateRankUI);
            EventMachine.Unregister(BattleTeamEventID.EventID_JudgeScore, OnJudgeScore);
            EventMachine.Unregister(BattleTeamEventID.EventID_InitStrongholdStatus, OnInitStrongholdStatus);
            EventMachine.Unregister(BattleTeamEventID.EventID_HoldStrongholdResult, OnHoldStrongholdResult);
            EventMachine.Unregister(BattleRaceEventID.EventID_InitRealTimeRankUI, OnRaceRank);
            EventMachine.Unregister(BattleRaceEventID.EventID_UpdateRealTimeRankUI, OnRaceRank);
            EventMachine.Unregister(BattleRaceEventID.EventID_InitCheckPointUI, OnInitCheckPoint);
            EventMachine.Unregister(BattleRaceEventID.EventID_InitLapNumUI, OnInitLapNum);
            EventMachine.Unregister(BattleRaceEventID.EventID_GetChekcPointUI, OnGetCheckPoint);
            EventMachine.Unregister(BattleRaceEventID.EventID_ShowLapNumUI, OnShowLapNum);
            EventMachine.Unregister(BattleRaceEventID.EventID_FinalCountDown, OnFinalCountDown);
            EventMachine.Unregister(BattleEventID.EventID_BattleEnd, OnBattleEnd);
        }

        #region Lobby

        /// <summary>
        /// mode is the battle type: Arena, Race or Team. The time is typed in seconds; Team rooms
        /// are blue against red, in the others every seat is a team of its own.
        /// </summary>
        public void OnClickCreateRoom(string mode)
        {
            EventMachine.SendEvent(BattleEventID.EventID_UI2CreateRoom, InputText("Lobby/RoomName"), mode, int.Parse(InputText("Lobby/Time")) * 1000,
                int.Parse(InputText("Lobby/HP")), MaxPlayers, mode == "Team" ? 2 : MaxPlayers, Guid.NewGuid().ToString("N"), GlobeValue.BattleVersion);
        }

        public void OnClickConfigurationDone()
        {
            EventMachine.SendEvent(BattleEventID.EventID_UIConfigurationDone);
        }

        public void OnClickConfigurationRestore()
        {
            EventMachine.SendEvent(BattleEventID.EventID_UIConfigurationRestore);
        }

        public void OnClickBackToMenu()
        {
            EventMachine.SendEvent(BattleEventID.EventID_UI2BackToMenu);
        }

        private void OnEnterLobby(params object[] args)
        {
            StopAllCoroutines();
            mRooms.Clear();
            ClearList(transform.Find("Lobby/Rooms"));
            transform.Find("Result").gameObject.SetActive(false);
            Show("Lobby");
        }

        /// <summary>
        /// One item a room found (named by its address), which enters it.
        /// </summary>
        private void OnUpdateRoomInfo(params object[] args)
        {
            string[] room = ((string)args[0]).Split(new[] { "@@@" }, StringSplitOptions.None);
            Transform list = transform.Find("Lobby/Rooms");
            if (!mRooms.ContainsKey(room[0]))
            {
                GameObject item = Instantiate(list.Find("Room").gameObject, list);
                item.name = room[0];
                item.GetComponent<Button>().onClick.AddListener(() => EnterRoom(mRooms[item.name]));
                item.SetActive(true);
            }
            mRooms[room[0]] = room;
            list.Find(room[0]).GetComponent<Text>().text = room[1] + "  " + room[2] + "  " + room[10] + " / " + room[5];
        }

        private static void EnterRoom(string[] room)
        {
            EventMachine.SendEvent(BattleEventID.EventID_UI2EnterRoom, room[0], room[1], room[2], int.Parse(room[3]), int.Parse(room[4]),
                int.Parse(room[5]), int.Parse(room[6]), bool.Parse(room[7]), room[8], int.Parse(room[9]));
        }

        #endregion

        #region Room

        public void OnClickChangeTeam(int teamID)
        {
            EventMachine.SendEvent(BattleEventID.EventID_UI2RoomChangeTeam, teamID);
        }

        public void OnReady(bool isReady)
        {
            EventMachine.SendEvent(BattleEventID.EventID_UI2RoomReady, isReady);
        }

        public void OnReviveEnable(bool enable)
        {
            EventMachine.SendEvent(BattleTeamEventID.EventID_UI2ChangeReviveEnable, enable);
        }

        /// <summary>
        /// The strongholds in play, from the toggles A to D: bits 1 to 8.
        /// </summary>
        public void OnStronghold(bool on)
        {
            int strongholds = 0;
            for (int i = 0; i < 4; i++)
            {
                if (transform.Find("Room/Team/Stronghold" + (char)('A' + i)).GetComponent<Toggle>().isOn)
                {
                    strongholds |= 1 << i;
                }
            }
            EventMachine.SendEvent(BattleTeamEventID.EventID_UI2ChangeStronghold, strongholds);
        }

        public void OnClickBackToLobby()
        {
            EventMachine.SendEvent(BattleEventID.EventID_UI2EnterLobby);
        }

        /// <summary>
        /// Entering the room, or back in it after a battle: every seat gets ready again.
        /// </summary>
        private void OnEnterRoom(params object[] args)
        {
            Data host = DataPool.FindChild("BattleData", "HostInfo");
            transform.Find("Room/Info").GetComponent<Text>().text = host.FindChild("Name").GetValue<string>() + "  " + Mode();
            transform.Find("Room/Team").gameObject.SetActive(Mode() == "Team");
            transform.Find("Room/Ready").GetComponent<Toggle>().SetIsOnWithoutNotify(false);
            SetText("Room/Countdown", "");
            Show("Room");
            OnUpdateSeats();
        }

        /// <summary>
        /// One item a seat: its name and team, ready or not. A seat that leaves (args[0], its
        /// slot) is still there while it goes.
        /// </summary>
        private void OnUpdateSeats(params object[] args)
        {
            Transform list = transform.Find("Room/Players");
            ClearList(list);
            if (NetworkManager.singleton == null)
            {
                return;
            }
            foreach (AutoLobbyPlayer seat in NetworkManager.singleton.GetComponentsInChildren<AutoLobbyPlayer>())
            {
                if (args.Length > 0 && seat.slot.Equals(args[0]))
                {
                    continue;
                }
                GameObject item = Instantiate(list.Find("Player").gameObject, list);
                item.GetComponent<Text>().text = seat.PlayerName + "  " + seat.TeamID;
                item.GetComponent<Toggle>().SetIsOnWithoutNotify(seat.IsReady);
                item.SetActive(true);
            }
        }

        private void OnRoomAllReady(params object[] args)
        {
            SetText("Room/Countdown", args[0].ToString());
        }

        #endregion

        #region Battle

        /// <summary>
        /// One shot: the trigger is pulled for a frame. The sticks reach the robot through the
        /// stick bridge.
        /// </summary>
        public void OnClickFire()
        {
            SendControl(true);
            StartCoroutine(ReleaseTrigger());
        }

        public void OnZoom(float zoom)
        {
            EventMachine.SendEvent(BattleEventID.EventID_UI2RobotCameraDigitalZoom, (int)zoom);
        }

        public void OnCustomSkill(bool start)
        {
            EventMachine.SendEvent(BattleEventID.EventID_UI2RobotCustomSkill, start, null);
        }

        /// <summary>
        /// skill is 0 for the player's skill A, 1 for B.
        /// </summary>
        public void OnClickInfraredRay(int skill)
        {
            EventMachine.SendEvent(BattleEventID.EventID_UI2RobotInfraredRay, skill);
        }

        public void OnAutoAim(bool on)
        {
            EventMachine.SendEvent(BattleEventID.EventID_UI2RobotAutoAimed, on);
        }

        public void OnPause(bool pause)
        {
            EventMachine.SendEvent(BattleEventID.EventID_UI2Pause, pause);
        }

        /// <summary>
        /// The team judge (the host) holds or goes on with the match.
        /// </summary>
        public void OnJudgePlay(bool play)
        {
            EventMachine.SendEvent(BattleTeamEventID.EventID_UI2JudgePlay, play);
        }

        private IEnumerator ReleaseTrigger()
        {
            yield return null;
            SendControl(false);
        }

        private static void SendControl(bool fire)
        {
            EventMachine.SendEvent(BattleEventID.EventID_UI2Control, fire, 0f, 0f, 0f, 0f, false, false);
        }

        private void OnEnterBattle(params object[] args)
        {
            foreach (string label in new[] { "Time", "HP", "Score", "Rank", "Race/FinalCountDown" })
            {
                SetText("Battle/" + label, "");
            }
            transform.Find("Battle/Race").gameObject.SetActive(Mode() == "Race");
            transform.Find("Battle/Team").gameObject.SetActive(Mode() == "Team");
            transform.Find("Battle/Zoom").GetComponent<Slider>().SetValueWithoutNotify(100);
            transform.Find("Battle/CustomSkill").GetComponent<Toggle>().SetIsOnWithoutNotify(false);
            transform.Find("Battle/AutoAim").GetComponent<Toggle>().SetIsOnWithoutNotify(false);
            transform.Find("Battle/Pause").GetComponent<Toggle>().SetIsOnWithoutNotify(false);
            transform.Find("Battle/Team/JudgePlay").GetComponent<Toggle>().SetIsOnWithoutNotify(true);
            Show("Battle");
        }

        /// <summary>
        /// The arena and team judges count seconds down, the race judge milliseconds up.
        /// </summary>
        private void OnBattleTimeChange(params object[] args)
        {
            long seconds = args[0] is long ms ? ms / 1000 : (int)args[0];
            SetText("Battle/Time", string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60));
        }

        private void OnRobotHPChange(params object[] args)
        {
            SetText("Battle/HP", (int)(float)args[0] + " / " + (int)(float)args[1]);
        }

        /// <summary>
        /// The arena judge's ranking: args[0] players, args[1] their entries.
        /// </summary>
        private void OnUpdateRankUI(params object[] args)
        {
            foreach (Match entry in RankEntry.Matches((string)args[1]))
            {
                if (int.Parse(entry.Groups[1].Value) == LocalID())
                {
                    SetText("Battle/Rank", entry.Groups[2].Value + " / " + args[0]);
                    SetText("Battle/Score", entry.Groups[3].Value);
                }
            }
        }

        /// <summary>
        /// The team judge's score of a player: id, team, score.
        /// </summary>
        private void OnJudgeScore(params object[] args)
        {
            if ((int)args[0] == LocalID())
            {
                SetText("Battle/Score", args[2].ToString());
            }
        }

        /// <summary>
        /// Strongholds A to D: in play (1) or not (0).
        /// </summary>
        private void OnInitStrongholdStatus(params object[] args)
        {
            for (int i = 0; i < 4; i++)
            {
                SetText("Battle/Team/" + (char)('A' + i), (int)args[i] == 0 ? "-" : "0  " + ETeamType.ENone);
            }
        }

        /// <summary>
        /// A stronghold's capture (args[3] its marker, args[4] the bar from -1 red to 1 blue,
        /// args[7] the team holding it).
        /// </summary>
        private void OnHoldStrongholdResult(params object[] args)
        {
            char stronghold = (char)('A' + (int)args[3] - (int)EMarkerId.EMarkerId_A);
            SetText("Battle/Team/" + stronghold, Convert.ToInt32((float)args[4] * 100) + "  " + (ETeamType)(int)args[7]);
        }

        /// <summary>
        /// The race order: "name,checkpoint,color,id/" a racer, the leader first.
        /// </summary>
        private void OnRaceRank(params object[] args)
        {
            string[] racers = ((string)args[0]).TrimEnd('/').Split('/');
            for (int i = 0; i < racers.Length; i++)
            {
                if (racers[i].Substring(racers[i].LastIndexOf(',') + 1) == LocalID().ToString())
                {
                    SetText("Battle/Rank", (i + 1) + " / " + racers.Length);
                }
            }
        }

        private void OnInitCheckPoint(params object[] args)
        {
            mCheckPoints = (int)args[0];
            SetText("Battle/Race/CheckPoint", "- / " + mCheckPoints);
        }

        private void OnInitLapNum(params object[] args)
        {
            mLaps = (int)args[0];
            SetText("Battle/Race/Lap", "0 / " + mLaps);
        }

        /// <summary>
        /// Checkpoints passed, the start line as 0; each lap passes every checkpoint once.
        /// </summary>
        private void OnGetCheckPoint(params object[] args)
        {
            SetText("Battle/Race/CheckPoint", (int)args[0] % mCheckPoints + " / " + mCheckPoints);
        }

        private void OnShowLapNum(params object[] args)
        {
            SetText("Battle/Race/Lap", args[0] + " / " + mLaps);
        }

        private void OnFinalCountDown(params object[] args)
        {
            SetText("Battle/Race/FinalCountDown", args[0].ToString());
        }

        #endregion

        #region Result

        public void OnClickCloseResult()
        {
            EventMachine.SendEvent(BattleEventID.EventID_UI2ClearJudgeData);
            transform.Find("Result").gameObject.SetActive(false);
        }

        /// <summary>
        /// The judge sends its results after the end: they are shown when they come.
        /// </summary>
        private void OnBattleEnd(params object[] args)
        {
            StartCoroutine(ShowResult(DataPool.FindChild("BattleData", "JudgeData")));
        }

        /// <summary>
        /// The match's values (time, winner, ...) and one item a player, as the judge sent them.
        /// </summary>
        private IEnumerator ShowResult(Data before)
        {
            Data result = null;
            yield return new WaitUntil(() => (result = DataPool.FindChild("BattleData", "JudgeData")) != null && result != before);
            Transform list = transform.Find("Result/Players");
            ClearList(list);
            foreach (Data player in result.Children.Where(c => c.Children.Count > 0))
            {
                GameObject item = Instantiate(list.Find("Player").gameObject, list);
                item.GetComponent<Text>().text = string.Join("  ", player.Children.Select(c => c.Key + " " + c.Value));
                item.SetActive(true);
            }
            SetText("Result/Summary", string.Join("  ", result.Children.Where(c => c.Children.Count == 0).Select(c => c.Key + " " + c.Value)));
            transform.Find("Result").gameObject.SetActive(true);
        }

        #endregion

        private void Show(string panel)
        {
            foreach (string name in new[] { "Lobby", "Room", "Battle" })
            {
                transform.Find(name).gameObject.SetActive(name == panel);
            }
        }

        /// <summary>
        /// Removes a list's items; its first child is the item template.
        /// </summary>
        private static void ClearList(Transform list)
        {
            for (int i = list.childCount - 1; i >= 1; i--)
            {
                Destroy(list.GetChild(i).gameObject);
            }
        }

        private void SetText(string path, string text)
        {
            transform.Find(path).GetComponent<Text>().text = text;
        }

        private string InputText(string path)
        {
            return transform.Find(path).GetComponent<InputField>().text;
        }

        private static string Mode()
        {
            return DataPool.FindChild("BattleData", "HostInfo", "Mode").GetValue<string>();
        }

        private static int LocalID()
        {
            Data id = DataPool.FindChild("BattleData", "LocalPlayerData", "ID");
            return id == null ? -1 : id.GetValue<int>();
        }
    }
}
