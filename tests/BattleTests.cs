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

        private static void CreateRoom(string mode, int timeMs, int teamCount)
        {
            EventMachine.SendEvent(BattleEventID.EventID_UI2CreateRoom, "Room", mode, timeMs, 1200, 4, teamCount, "guid", GlobeValue.BattleVersion);
            EngineLoop.Run(1f);
            Assert.True(NetworkServer.active);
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
            EventMachine.SendEvent(BattleEventID.EventID_UI2RoomReady, true);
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
        /// A player's entry in the results the judge sent at the end.
        /// </summary>
        private static Data Result(int playerID)
        {
            Data results = DataPool.FindChild("BattleData", "JudgeData");
            return results == null ? null : results.Children.FirstOrDefault(c => c.Key.StartsWith("Player") && c.GetValue<int>() == playerID);
        }

        /// <summary>
        /// Leaving the room (from a battle or not) goes back to the lobby, leaving the lobby to the
        /// menu; the network is shut down.
        /// </summary>
        private void LeaveToMenu()
        {
            foreach (var (id, handler) in mCaptures)
            {
                EventMachine.Unregister(id, handler);
            }
            EventMachine.SendEvent(BattleEventID.EventID_UI2EnterLobby);
            EngineLoop.Run(2f);
            Assert.False(NetworkServer.active);
            EventMachine.SendEvent(BattleEventID.EventID_UI2BackToMenu);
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
                CreateRoom("Arena", 8000, 4);
                Robot.ClearReceived();
                var (local, remote) = JoinAndStart();
                Assert.NotEmpty(Told("BRIRERELRobomasterSystemGameConfigList"));
                Assert.Equal(new[] { 2, 0, 1101, 1102, 4, 1101, 1102 }, Told("BRIRERELRobomasterSystemCarAndSkillID").Last()["list"].Select(v => (int)v));
                Assert.NotEmpty(Told("BRIRERELRobomasterSystemGameStart"));
                Assert.False(RealController.Instance.ControlLock);

                // Skill A goes to the robot; a buff the robot reports reaches every player.
                List<object[]> buffs = Capture(BattleEventID.EventID_RobotBuff);
                EventMachine.SendEvent(BattleEventID.EventID_UI2RobotInfraredRay, 0);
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
                LeaveToMenu();
            });
        }

        [Fact]
        public void RaceTakesCheckpointsOnlyInOrderRanksLiveAndCountsDownAfterTheFirstFinisher()
        {
            MainThread.InApp(() =>
            {
                EnterBattle();
                CreateRoom("Race", 180000, 4);
                var (local, remote) = JoinAndStart();
                BattlePlayerRace me = (BattlePlayerRace)local;
                List<object[]> ranks = Capture(BattleRaceEventID.EventID_UpdateRealTimeRankUI);
                List<object[]> countdown = Capture(BattleRaceEventID.EventID_FinalCountDown);

                // Marker 2 before the start line does not count.
                EventMachine.SendEvent(BattleTeamEventID.EventID_GetStrongholdMarker, (int)EMarkerId.EMarkerId_2);
                Assert.Equal(-1, me.CurrentCheckPointID);

                // The other racer crosses the start line first and leads; two checkpoints put this one ahead.
                Remote(remote, "CmdPassCheckPoint", 0);
                EngineLoop.Run(0.2f);
                Assert.StartsWith("Second,0,", (string)ranks.Last()[0]);
                EventMachine.SendEvent(BattleTeamEventID.EventID_GetStrongholdMarker, (int)EMarkerId.EMarkerId_1);
                EventMachine.SendEvent(BattleTeamEventID.EventID_GetStrongholdMarker, (int)EMarkerId.EMarkerId_2);
                EngineLoop.Run(0.2f);
                Assert.Equal(1, me.CurrentCheckPointID);
                Assert.StartsWith("Player,1,", (string)ranks.Last()[0]);

                // Three laps end at the start line: the first finisher starts 10 seconds for the rest.
                for (int i = 2; i <= BattlePlayerRace.LapNum * 2; i++)
                {
                    EventMachine.SendEvent(BattleTeamEventID.EventID_GetStrongholdMarker, (int)(i % 2 == 0 ? EMarkerId.EMarkerId_1 : EMarkerId.EMarkerId_2));
                    EngineLoop.Run(0.2f);
                }
                Assert.True(me.IsRaceOver);
                EngineLoop.RunUntil(() => Result(me.ID) != null, 15f);
                Assert.Equal(new[] { 10, 9, 8, 7, 6, 5, 4, 3, 2, 1, 0 }, countdown.Select(a => (int)a[0]));
                Assert.Equal(1, Result(me.ID).FindChild("FinalRank").GetValue<int>());
                Assert.Equal(-2, Result(remote.ID).FindChild("FinalRank").GetValue<int>());
                LeaveToMenu();
            });
        }

        [Fact]
        public void TeamCapturesAStrongholdRevivesAtTheRevivePointAndTheJudgeSeatPauses()
        {
            MainThread.InApp(() =>
            {
                EnterBattle();
                CreateRoom("Team", 60000, 2);
                // The room's judge settings: stronghold A only, killed robots may revive.
                EventMachine.SendEvent(BattleTeamEventID.EventID_UI2ChangeStronghold, 1);
                EventMachine.SendEvent(BattleTeamEventID.EventID_UI2ChangeReviveEnable, true);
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
                EventMachine.SendEvent(BattleTeamEventID.EventID_GetStrongholdMarker, (int)EMarkerId.EMarkerId_Reviver);
                Assert.Equal(PlayerStateInBattle.ENormal, me.LifeState);
                Assert.Equal(RobotState.ReviveWithWudi, (RobotState)(long)Told("BRIRERELRobomasterSystemRevive").Last()["value"]);
                Robot.Set("BRIRERELRobomasterSystemCurrentHP", "100");

                // The judge seat pauses: controls locked, clock held; then play goes on.
                BattleJudgeTeam judge = (BattleJudgeTeam)UnityEngine.Object.FindObjectOfType<BattleJudge>();
                EventMachine.SendEvent(BattleTeamEventID.EventID_UI2JudgePlay, false);
                EngineLoop.Step();
                int time = judge.NetworkmTime;
                EngineLoop.Run(2f);
                Assert.Equal(time, judge.NetworkmTime);
                Assert.True(RealController.Instance.ControlLock);
                EventMachine.SendEvent(BattleTeamEventID.EventID_UI2JudgePlay, true);
                EngineLoop.Run(2f);
                Assert.True(judge.NetworkmTime < time);
                Assert.False(RealController.Instance.ControlLock);

                // Blue stays on A (its robot reads the marker every 0.2 s): after 50 steps of 2 A is
                // blue's, all strongholds in play are held and blue wins.
                List<object[]> captured = Capture(BattleTeamEventID.EventID_HoldStrongholdResult);
                for (int i = 0; i < 60 && judge.NetworkmWinTeamID == -1000; i++)
                {
                    EventMachine.SendEvent(BattleTeamEventID.EventID_GetStrongholdMarker, (int)EMarkerId.EMarkerId_A);
                    EngineLoop.Run(0.2f);
                }
                Assert.Equal(1f, (float)captured.Last()[4]);
                Assert.Equal((int)ETeamType.EBlue, judge.NetworkmWinTeamID);
                EngineLoop.RunUntil(() => DataPool.FindChild("BattleData", "JudgeData") != null, 5f);
                Assert.Equal(1, DataPool.FindChild("BattleData", "JudgeData", "BlueStrongHoldCount").GetValue<int>());
                Assert.Equal((int)ETeamType.EBlue, DataPool.FindChild("BattleData", "JudgeData", "WinTeam").GetValue<int>());
                LeaveToMenu();
            });
        }

        [Fact]
        public void ARoomOfAnotherBattleVersionIsFoundButCannotBeJoined()
        {
            MainThread.InApp(() =>
            {
                EnterBattle();
                // Another device's room on this machine, of a newer battle version, is found...
                List<object[]> rooms = Capture(BattleEventID.EventID_UpdateRoomInfo);
                NetworkDiscovery other = new GameObject("OtherRoom").AddComponent<NetworkDiscovery>();
                other.broadcastData = "Room@@@Arena@@@180000@@@1200@@@4@@@4@@@True@@@guid@@@" + (GlobeValue.BattleVersion + 1) + "@@@1@@@False";
                other.Initialize();
                other.StartAsServer();
                EngineLoop.RunUntil(() => rooms.Count > 0, 3f);
                UnityEngine.Object.Destroy(other.gameObject);
                string[] room = ((string)rooms[0][0]).Split("@@@");
                Assert.Equal("127.0.0.1", room[0]);

                // ...but joining it is refused with the prompt; this device stays in the lobby.
                EventMachine.SendEvent(BattleEventID.EventID_UI2EnterRoom, room[0], room[1], room[2], int.Parse(room[3]), int.Parse(room[4]), int.Parse(room[5]), int.Parse(room[6]), bool.Parse(room[7]), room[8], int.Parse(room[9]));
                EngineLoop.Run(1f);
                Assert.Equal(Languages.GetTextByKey("battle_lobby_version_mismatch_lower"), GameObject.Find("UIViewRoot/ViewInfoShow/InfoShowNode/BackGround/ContentText").GetComponent<UnityEngine.UI.Text>().text);
                Assert.Null(DataPool.FindChild("BattleData", "HostInfo"));
                Assert.Null(NetworkManager.singleton.client);
                EngineConsole.Run(new StringReader("click \"UIViewRoot/ViewInfoShow/InfoShowNode/BackGroundCopy/Panel/OKButton\"\n"), TextWriter.Null);
                LeaveToMenu();
            });
        }
    }
}
