using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

using Base.CONTROL;
using Base.TOOL;
using COMMON;
using LOGIC;
using Module.Battle;
using Module.Battle.System;
using RobotStandIn;

namespace Tests
{
    /// <summary>
    /// Battle through the menu, the logic root, the event bus, the in-process UNet stand-in and the
    /// robot stand-in. This process hosts the room and plays its first seat; a second client of
    /// the process stands for another player's device, whose commands (its robot's reports) the
    /// tests send for it.
    /// </summary>
    public class BattleTests
    {
        private NetworkClient mSecond;
        private readonly List<(Enum id, BaseEventMachine.OnEvent handler)> mCaptures = new List<(Enum, BaseEventMachine.OnEvent)>();

        private static void EnterBattle()
        {
            Robot.Attach();
            Robot.Connect();
            EngineConsole.Run(new StringReader("click \"UIViewRoot/ViewMenu/Scroll View/Viewport/Content/ButtonEnterBattle\"\n"), TextWriter.Null);
            EngineLoop.Run(2f);
            Assert.Equal(ModuleType.MT_Battle, LogicRoot.Instance.CurrentModule);
            Assert.NotNull(NatDiscovery.Instance);
        }

        private const string View = "UIViewRoot/ViewBattle/";

        /// <summary>
        /// A room of the battle type, its match that many seconds long (HP 1200, 4 seats).
        /// </summary>
        private static void CreateRoom(string mode, int seconds)
        {
            Ui.Command("set " + View + "Lobby/Time " + seconds);
            Ui.Click(View + "Lobby/Create" + mode);
            EngineLoop.Run(1f);
            Assert.True(NetworkServer.active);
            Assert.Equal("Default Room  " + mode, Ui.TextOf(View + "Room/Info"));
        }

        private static AutoLobbyPlayer[] Seats()
        {
            return NetworkManager.singleton.GetComponentsInChildren<AutoLobbyPlayer>();
        }

        /// <summary>
        /// The second device joins the room, gets ready, and so does this one; returns the battle
        /// players (this device's, the other's) once the match is going.
        /// </summary>
        private (BattlePlayer local, BattlePlayer remote) JoinAndStart()
        {
            mSecond = new NetworkClient();
            mSecond.Connect("127.0.0.1", NetworkServer.listenPort);
            EngineLoop.Step();
            EngineLoop.Step();
            ClientScene.AddPlayer(mSecond.connection, 0);
            EngineLoop.Step();
            AutoLobbyPlayer seat = Seats().Single(s => !s.isLocalPlayer);
            seat.CallCmdSetPlayerInfo("Second", 1);
            seat.CallCmdSetReady(true);
            Ui.Command("set " + View + "Room/Ready true");
            EngineLoop.Run(4f);
            Assert.Equal("BattleScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

            BattlePlayer[] players = UnityEngine.Object.FindObjectsOfType<BattlePlayer>();
            BattlePlayer local = players.Single(p => p.isLocalPlayer);
            BattlePlayer remote = players.Single(p => !p.isLocalPlayer);
            Remote(remote, "CmdSetID", seat.ID);
            Remote(remote, "CmdSetTeamCount", seat.TeamCount);
            Remote(remote, "CmdSetName", "Second");
            Remote(remote, "CmdSetMaxHP", 1200f);
            Remote(remote, "CmdSetHP", 1200f);
            for (int s = (int)BattlePlayer.state.ClientReady; s <= (int)BattlePlayer.state.BattleInfoReady; s++)
            {
                Remote(remote, "CmdSetState", s);
                EngineLoop.Run(1.5f);
            }
            EngineLoop.Run(3f);
            Assert.Equal(BattleJudge.state.Playing, UnityEngine.Object.FindObjectOfType<BattleJudge>().State);
            Assert.Equal(BattlePlayer.state.Playing, local.State);
            return (local, remote);
        }

        /// <summary>
        /// A command of the other device's player, as it reaches the server.
        /// </summary>
        private static void Remote(BattlePlayer player, string command, params object[] args)
        {
            for (Type t = player.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(command, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (method != null)
                {
                    method.Invoke(player, args);
                    return;
                }
            }
            throw new MissingMethodException(command);
        }

        private List<object[]> Capture(Enum id)
        {
            List<object[]> seen = new List<object[]>();
            BaseEventMachine.OnEvent handler = args => seen.Add(args);
            EventMachine.Register(id, handler);
            mCaptures.Add((id, handler));
            return seen;
        }

        private static JToken[] Told(string key)
        {
            return Robot.Received.Where(c => c.Key == key).Select(c => c.Json == null ? null : JToken.Parse(c.Json)).ToArray();
        }

        /// <summary>
        /// The robot's camera reads the marker (at x tenths across the image).
        /// </summary>
        private static void See(EMarkerId marker, int x = 5)
        {
            Ui.Command("robot set BRIRERELVisionMarkerRunningStatus {\"Rects\":[{\"X\":0." + x + ",\"Y\":0.5,\"Width\":0.1,\"Height\":0.2,\"ID\":" + (int)marker + "}]}");
        }

        /// <summary>
        /// A player's entry in the results the judge sent at the end.
        /// </summary>
        private static Data Result(int playerID)
        {
            Data results = DataPool.FindChild("BattleData", "JudgeData");
            return results == null ? null : results.Children.FirstOrDefault(c => c.Key.StartsWith("Player") && c.GetValue<int>() == playerID);
        }

        /// <summary>
        /// Leaving the room or the battle shown (panel; none in the lobby) goes back to the lobby,
        /// leaving the lobby to the menu; the network is shut down.
        /// </summary>
        private void LeaveToMenu(string panel)
        {
            foreach (var (id, handler) in mCaptures)
            {
                EventMachine.Unregister(id, handler);
            }
            if (panel != null)
            {
                Ui.Click(View + panel + "/BackButton");
            }
            EngineLoop.Run(2f);
            Assert.False(NetworkServer.active);
            Ui.Click(View + "Lobby/BackButton");
            EngineLoop.Run(2f);
            Assert.Equal(ModuleType.MT_Menu, LogicRoot.Instance.CurrentModule);
            Assert.Null(NetworkManager.singleton);
            if (mSecond != null)
            {
                mSecond.Shutdown();
            }
            Robot.Set("BRIRERELRobomasterSystemCurrentHP", "100");
        }

        [Fact]
        public void ArenaReadiesTheRobotsCreditsHitsAndRanksByScoreThenKillsAtTimeOut()
        {
            MainThread.InApp(() =>
            {
                EnterBattle();
                CreateRoom("Arena", 8);
                Robot.ClearReceived();
                var (local, remote) = JoinAndStart();
                Assert.NotEmpty(Told("BRIRERELRobomasterSystemGameConfigList"));
                Assert.Equal(new[] { 2, 0, 1101, 1102, 4, 1101, 1102 }, Told("BRIRERELRobomasterSystemCarAndSkillID").Last()["list"].Select(v => (int)v));
                Assert.NotEmpty(Told("BRIRERELRobomasterSystemGameStart"));
                Assert.False(RealController.Instance.ControlLock);

                // Skill A goes to the robot; a buff the robot reports reaches every player.
                List<object[]> buffs = Capture(BattleEventID.EventID_RobotBuff);
                Ui.Click(View + "Battle/SkillA");
                Robot.Set("BRIRERELRobomasterSystemBuffs", "{\"Buffs\":[{\"buffID\":1502,\"fromPlayer\":" + remote.ID + ",\"fromSkill\":1101}]}");
                EngineLoop.Step();
                Assert.Equal(1101, (int)Told("BRIRERELRobomasterSystemLaunchMultiPlayerSkill").Last()["value"]);
                Assert.Equal(new object[] { 1502, true, local.ID, local.TeamID, remote.ID }, buffs.Single());
                Robot.Set("BRIRERELRobomasterSystemBuffs", "{\"Buffs\":[]}");

                // This robot hits the other 16 times (its device reports the damage), 10 points each.
                for (int i = 0; i < 16; i++)
                {
                    Remote(remote, "CmdSetDamageDone", local.ID, 10f);
                }
                // The other robot's one hit kills this one: a hit and a kill for it, a death here.
                Robot.Set("BRIRERELArmorUnderAttack", "{\"index\":1,\"attackType\":0,\"damage\":-100,\"playerID\":" + remote.ID + "}");
                Robot.Set("BRIRERELRobomasterSystemCurrentHP", "0");
                EngineLoop.Run(0.5f);
                BattlePlayerArena me = (BattlePlayerArena)local;
                BattlePlayerArena other = (BattlePlayerArena)remote;
                Assert.Equal(160f, me.DamageDone);
                Assert.Equal(100f, other.DamageDone);
                Assert.Equal((1, 1), (other.KillCount, me.DeadCount));
                Assert.Equal(me.Score, other.Score);
                Assert.Equal(RobotState.Dead, (RobotState)(long)Told("BRIRERELRobomasterSystemRevive").Last()["value"]);
                Assert.StartsWith("0 / ", Ui.TextOf(View + "Battle/HP"));
                Assert.Equal((me.Score.ToString(), "2 / 2"), (Ui.TextOf(View + "Battle/Score"), Ui.TextOf(View + "Battle/Rank")));

                // Equal scores: more kills (then fewer deaths) rank before more damage.
                EngineLoop.RunUntil(() => Result(remote.ID) != null, 10f);
                Assert.Equal(1, Result(remote.ID).FindChild("Rank").GetValue<int>());
                Assert.Equal(2, Result(local.ID).FindChild("Rank").GetValue<int>());

                // The results are shown, then everyone is back in the room, not ready.
                EngineLoop.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "RoomScene", 5f);
                EngineLoop.Run(0.5f);
                Assert.Equal("RoomScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.Null(UnityEngine.Object.FindObjectOfType<BattleJudge>());
                Assert.All(Seats(), s => Assert.False(s.IsReady));
                // The results stay over the room until closed.
                UnityEngine.UI.Text[] results = GameObject.Find(View + "Result/Players").GetComponentsInChildren<UnityEngine.UI.Text>();
                Assert.Contains(results, t => t.text.Contains("Name Second") && t.text.EndsWith("Rank 1"));
                Assert.False(GameObject.Find(View + "Room/Ready").GetComponent<UnityEngine.UI.Toggle>().isOn);
                LeaveToMenu("Room");
            });
        }

        [Fact]
        public void RaceTakesCheckpointsOnlyInOrderRanksLiveAndCountsDownAfterTheFirstFinisher()
        {
            MainThread.InApp(() =>
            {
                EnterBattle();
                CreateRoom("Race", 180);
                var (local, remote) = JoinAndStart();
                BattlePlayerRace me = (BattlePlayerRace)local;
                List<object[]> ranks = Capture(BattleRaceEventID.EventID_UpdateRealTimeRankUI);
                List<object[]> countdown = Capture(BattleRaceEventID.EventID_FinalCountDown);

                // Marker 2 before the start line does not count.
                See(EMarkerId.EMarkerId_2);
                Assert.Equal(-1, me.CurrentCheckPointID);

                // The other racer crosses the start line first and leads; two checkpoints put this one ahead.
                Remote(remote, "CmdPassCheckPoint", 0);
                EngineLoop.Run(0.2f);
                Assert.StartsWith("Second,0,", (string)ranks.Last()[0]);
                See(EMarkerId.EMarkerId_1);
                See(EMarkerId.EMarkerId_2);
                EngineLoop.Run(0.2f);
                Assert.Equal(1, me.CurrentCheckPointID);
                Assert.StartsWith("Player,1,", (string)ranks.Last()[0]);
                Assert.Equal(("1 / 2", "1 / 2"), (Ui.TextOf(View + "Battle/Race/CheckPoint"), Ui.TextOf(View + "Battle/Rank")));

                // Three laps end at the start line: the first finisher starts 10 seconds for the rest.
                for (int i = 2; i <= BattlePlayerRace.LapNum * 2; i++)
                {
                    See(i % 2 == 0 ? EMarkerId.EMarkerId_1 : EMarkerId.EMarkerId_2);
                    EngineLoop.Run(0.2f);
                }
                Assert.True(me.IsRaceOver);
                Assert.Equal("3 / 3", Ui.TextOf(View + "Battle/Race/Lap"));
                EngineLoop.RunUntil(() => Result(me.ID) != null, 15f);
                Assert.Equal(new[] { 10, 9, 8, 7, 6, 5, 4, 3, 2, 1, 0 }, countdown.Select(a => (int)a[0]));
                Assert.Equal(1, Result(me.ID).FindChild("FinalRank").GetValue<int>());
                Assert.Equal(-2, Result(remote.ID).FindChild("FinalRank").GetValue<int>());
                LeaveToMenu("Battle");
            });
        }

        [Fact]
        public void TeamCapturesAStrongholdRevivesAtTheRevivePointAndTheJudgeSeatPauses()
        {
            MainThread.InApp(() =>
            {
                EnterBattle();
                CreateRoom("Team", 60);
                // The room's judge settings: stronghold A only, killed robots may revive.
                Ui.Command("set " + View + "Room/Team/StrongholdB false");
                Ui.Command("set " + View + "Room/Team/StrongholdC false");
                Ui.Command("set " + View + "Room/Team/StrongholdD false");
                Ui.Command("set " + View + "Room/Team/ReviveEnable true");
                Robot.ClearReceived();
                var (local, remote) = JoinAndStart();
                BattlePlayerTeam me = (BattlePlayerTeam)local;
                Assert.Equal((int)ETeamType.EBlue, me.TeamID);
                Assert.Equal((int)ETeamType.ERed, remote.TeamID);

                // Red kills blue: blue is out, injured after a while, and revives at the revive point.
                Robot.Set("BRIRERELArmorUnderAttack", "{\"index\":1,\"attackType\":0,\"damage\":-1200,\"playerID\":" + remote.ID + "}");
                Robot.Set("BRIRERELRobomasterSystemCurrentHP", "0");
                EngineLoop.Run(0.5f);
                Assert.Equal(1, ((BattlePlayerTeam)remote).mKillCount);
                Assert.Equal(PlayerStateInBattle.EDead, me.LifeState);
                EngineLoop.Run(3.5f);
                Assert.Equal(PlayerStateInBattle.BadInjured, me.LifeState);
                See(EMarkerId.EMarkerId_Reviver);
                Assert.Equal(PlayerStateInBattle.ENormal, me.LifeState);
                Assert.Equal(RobotState.ReviveWithWudi, (RobotState)(long)Told("BRIRERELRobomasterSystemRevive").Last()["value"]);
                EngineLoop.Step();
                Assert.Equal("1200 / 1200", Ui.TextOf(View + "Battle/HP"));

                // The judge seat pauses: controls locked, clock held; then play goes on.
                BattleJudgeTeam judge = (BattleJudgeTeam)UnityEngine.Object.FindObjectOfType<BattleJudge>();
                Ui.Command("set " + View + "Battle/Team/JudgePlay false");
                int time = judge.NetworkmTime;
                EngineLoop.Run(2f);
                Assert.Equal(time, judge.NetworkmTime);
                Assert.True(RealController.Instance.ControlLock);
                Ui.Command("set " + View + "Battle/Team/JudgePlay true");
                EngineLoop.Run(2f);
                Assert.True(judge.NetworkmTime < time);
                Assert.False(RealController.Instance.ControlLock);

                // Blue stays on A (its robot reads the marker every 0.2 s, moving across the image): after 50 steps of 2 A is
                // blue's, all strongholds in play are held and blue wins.
                List<object[]> captured = Capture(BattleTeamEventID.EventID_HoldStrongholdResult);
                for (int i = 0; i < 60 && judge.NetworkmWinTeamID == -1000; i++)
                {
                    See(EMarkerId.EMarkerId_A, 4 + i % 2);
                    EngineLoop.Run(0.2f);
                }
                Assert.Equal(1f, (float)captured.Last()[4]);
                Assert.Equal(("100  EBlue", "-"), (Ui.TextOf(View + "Battle/Team/A"), Ui.TextOf(View + "Battle/Team/B")));
                Assert.Equal((int)ETeamType.EBlue, judge.NetworkmWinTeamID);
                EngineLoop.RunUntil(() => DataPool.FindChild("BattleData", "JudgeData") != null, 5f);
                Assert.Equal(1, DataPool.FindChild("BattleData", "JudgeData", "BlueStrongHoldCount").GetValue<int>());
                Assert.Equal((int)ETeamType.EBlue, DataPool.FindChild("BattleData", "JudgeData", "WinTeam").GetValue<int>());
                LeaveToMenu("Battle");
            });
        }

        [Fact]
        public void ARoomOfAnotherBattleVersionIsFoundButCannotBeJoined()
        {
            MainThread.InApp(() =>
            {
                EnterBattle();
                // Another device's room on this machine, of a newer battle version, is listed...
                NetworkDiscovery other = new GameObject("OtherRoom").AddComponent<NetworkDiscovery>();
                other.broadcastData = "Room@@@Arena@@@180000@@@1200@@@4@@@4@@@True@@@guid@@@" + (GlobeValue.BattleVersion + 1) + "@@@1@@@False";
                other.Initialize();
                other.StartAsServer();
                EngineLoop.RunUntil(() => GameObject.Find(View + "Lobby/Rooms/127.0.0.1") != null, 3f);
                UnityEngine.Object.Destroy(other.gameObject);
                Assert.Equal("Room  Arena  1 / 4", Ui.TextOf(View + "Lobby/Rooms/127.0.0.1"));

                // ...but joining it is refused with the prompt; this device stays in the lobby.
                Ui.Click(View + "Lobby/Rooms/127.0.0.1");
                EngineLoop.Run(1f);
                Assert.Equal(Languages.GetTextByKey("battle_lobby_version_mismatch_lower"), GameObject.Find("UIViewRoot/ViewInfoShow/InfoShowNode/BackGround/ContentText").GetComponent<UnityEngine.UI.Text>().text);
                Assert.Null(DataPool.FindChild("BattleData", "HostInfo"));
                Assert.Null(NetworkManager.singleton.client);
                Ui.Click("UIViewRoot/ViewInfoShow/InfoShowNode/BackGroundCopy/Panel/OKButton");
                LeaveToMenu(null);
            });
        }
    }
}
