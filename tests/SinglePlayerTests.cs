using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

using Base.CONTROL;
using Base.TOOL;
using BRIREREL;
using COMMON;
using LOGIC;
using Module.InnerTools.View;
using RecordAudio;
using RobotStandIn;
using UI;

namespace Tests
{
    /// <summary>
    /// Single player through the menu, the logic root, the event bus, the controllers and the robot
    /// stand-in: video, driving, hits, vision follow and voice clips.
    /// </summary>
    public class SinglePlayerTests
    {
        /// <summary>
        /// Root path of the single-player screen, used as a prefix for every object lookup and UI
        /// command in SinglePlayerTests.
        /// </summary>
        private const string View = "UIViewRoot/ViewSinglePlayer";

        internal static void EnterSinglePlayer()
        {
            Robot.Attach();
            Robot.Connect();
            Ui.Click("UIViewRoot/ViewMenu/Scroll View/Viewport/Content/ButtonEnterSinglePlayer");
            EngineLoop.Run(1f);
            Assert.Equal(ModuleType.MT_SinglePlayer, LogicRoot.Instance.CurrentModule);
        }

        /// <summary>
        /// Clicks back and runs half a second of frames, then asserts that the logic root is at the
        /// menu again.
        /// </summary>
        internal static void Leave()
        {
            Ui.Click(View + "/BackButton");
            EngineLoop.Run(0.5f);
            Assert.Equal(ModuleType.MT_Menu, LogicRoot.Instance.CurrentModule);
        }

        /// <summary>That many photos, then a recording of that many seconds, from the single-player screen.</summary>
        internal static void PhotoAndRecording(int photos, float seconds)
        {
            // Each click takes one photo, and no frames run between the clicks.
            for (int i = 0; i < photos; i++)
            {
                Ui.Click(View + "/PhotoButton");
            }
            // The frames run between start and stop set the recording's length. The final Step
            // lets the stop take effect.
            Ui.Command("set " + View + "/Record true");
            EngineLoop.Run(seconds);
            Ui.Command("set " + View + "/Record false");
            EngineLoop.Step();
        }

        private static JToken[] Told(string key)
        {
            // A message with no JSON becomes a null entry, so index positions still match the
            // messages received.
            return Robot.Received.Where(c => c.Key == key).Select(c => c.Json == null ? null : JToken.Parse(c.Json)).ToArray();
        }

        private static string HPText()
        {
            // The label reads "current / total", for example "150 / 200".
            return GameObject.Find(View + "/InfoLine/HPLine/Num").GetComponent<Text>().text;
        }

        [Fact]
        public void EnteringFromTheMenuSendsTheJudgeTableUnlocksAndShowsVideoAndHP()
        {
            MainThread.InApp(() =>
            {
                int frames = 0;
                // This counts video frames delivered through the controller's receive event. It is
                // removed before leaving so it does not outlive the test.
                Action<IntPtr, int> count = (data, length) => frames++;
                BRIRERELVideoController.Instance().mVideoDataRecvEvent += count;
                Robot.Attach();
                // Clearing here makes the judge-table message asserted below come from entering
                // the screen.
                Robot.ClearReceived();

                EnterSinglePlayer();
                Assert.NotEmpty(Told("BRIRERELRobomasterSystemGameConfigList"));
                Assert.False(RealController.Instance.ControlLock);
                Assert.False(RealController.Instance.GunLock);
                int before = frames;
                EngineLoop.Run(0.5f);
                // Half a second of frames should deliver about 15 video frames, roughly 30 per
                // second, with one frame of slack either way.
                Assert.InRange(frames - before, 14, 16);
                Sprite shown = GameObject.Find(View + "/FPV").GetComponent<FPVScreen>().mImageTex.sprite;
                Assert.Equal(Robot.VideoWidth * Robot.VideoHeight, shown.texture.width * shown.texture.height);

                // Total HP is set before current HP. One Step then updates the label to "150 /
                // 200".
                Robot.Set("BRIRERELRobomasterSystemTotalHP", "200");
                Robot.Set("BRIRERELRobomasterSystemCurrentHP", "150");
                EngineLoop.Step();
                Assert.Equal("150 / 200", HPText());

                BRIRERELVideoController.Instance().mVideoDataRecvEvent -= count;
                Leave();
                // Leaving the screen has to stop the robot's video.
                Assert.False(Robot.VideoOn);
            });
        }

        [Fact]
        public void SticksFromTheBridgeFireZoomAndClawReachTheRobot()
        {
            MainThread.InApp(() =>
            {
                EnterSinglePlayer();
                Robot.ClearReceived();

                // The sticks come through the WebSocket stick bridge, as "lv lh rv rh".
                WSController.Start();
                using (ClientWebSocket socket = ConnectToBridge())
                {
                    // The first exchange only waits for the bridge's opening message. The second
                    // sends one stick frame and waits for its reply.
                    Exchange(socket, null);
                    Exchange(socket, "0.5 0 -0.5 0");
                }
                // lv is negated; each axis maps -1..1 onto 364..1684, 11 bits a channel, then the
                // left and right control flags.
                ulong expected = 694UL | 1024UL << 11 | 694UL << 22 | 1024UL << 33 | 1UL << 44 | 1UL << 45;
                // The stick value arrives on the bridge's thread, so this waits up to five seconds
                // for a message before reading the last one.
                Assert.True(SpinUntil(() => Told("BRIRERELMainControllerVirtualStick").Length > 0));
                Assert.Equal(expected, (ulong)Told("BRIRERELMainControllerVirtualStick").Last()["value"]);

                // Fire while the button is held: on when pressed, off when let go; paused, neither fires.
                Ui.Command("set " + View + "/Pause true");
                Ui.Click(View + "/FireButton");
                Ui.Command("set " + View + "/Pause false");
                Ui.Click(View + "/FireButton");
                // Each click sends a press and then a release. The paused click gives false twice,
                // and the unpaused click gives true then false.
                Assert.Equal(new[] { false, false, true, false }, Told("BRIRERELRobomasterWaterGunWaterGunFire").Select(v => (bool)v["value"]));

                Ui.Command("set " + View + "/Zoom 200");
                Ui.Command("set " + View + "/Claw 0.5");
                Ui.Command("set " + View + "/ClawHeight -0.5");
                // One second of frames lets the controllers send the zoom and claw values set
                // above.
                EngineLoop.Run(1f);
                Assert.Equal(200, (int)Told("BRIRERELCameraDigitalZoomFactor").Last()["value"]);
                JToken claw = Told("BRIRERELRobomasterClawCtrl").Last();
                // The claw uses the same 364..1684 range: 0.5 gives 364 + 0.75 × 1320 = 1354, and
                // -0.5 gives 694.
                Assert.Equal(1354, (int)claw["OpenAndClose"]);
                Assert.Equal(694, (int)claw["UpAndDown"]);
                Leave();
            });
        }

        private static ClientWebSocket ConnectToBridge()
        {
            // The bridge may still be starting, so the loop retries 100 ms apart. The exception
            // filter lets the failure on attempt 20, the 21st try, propagate.
            for (int attempt = 0; ; attempt++)
            {
                ClientWebSocket socket = new ClientWebSocket();
                try
                {
                    socket.ConnectAsync(new Uri("ws://127.0.0.1:8181/"), CancellationToken.None).Wait(5000);
                    return socket;
                }
                catch (AggregateException) when (attempt < 20)
                {
                    socket.Dispose();
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>Sends a message (if any) and waits for the bridge's answer.</summary>
        private static string Exchange(ClientWebSocket socket, string message)
        {
            if (message != null)
            {
                socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(message)), WebSocketMessageType.Text, true, CancellationToken.None).Wait(5000);
            }
            byte[] buffer = new byte[256];
            var received = socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
            // A missing answer fails the test after five seconds instead of hanging.
            Assert.True(received.Wait(5000));
            return Encoding.UTF8.GetString(buffer, 0, received.Result.Count);
        }

        /// <summary>
        /// This busy-waits without stepping frames, so it only suits work done on other threads. It
        /// returns false on timeout.
        /// </summary>
        private static bool SpinUntil(Func<bool> done)
        {
            return SpinWait.SpinUntil(done, 5000);
        }

        [Fact]
        public void AHitShowsItsEffectAndLowersHPZeroHPShowsTheRobotDeadAndReviveBringsTheHPBack()
        {
            MainThread.InApp(() =>
            {
                EnterSinglePlayer();
                // A total of 100 and a hit on armor 2 followed by a current HP of 90 should show
                // armor 2 hit and the label "90 / 100" after one Step.
                Robot.Set("BRIRERELRobomasterSystemTotalHP", "100");
                Robot.Set("BRIRERELArmorUnderAttack", "{\"index\":2,\"attackType\":0,\"damage\":10,\"playerID\":1}");
                Robot.Set("BRIRERELRobomasterSystemCurrentHP", "90");
                EngineLoop.Step();
                Assert.Equal(2, U3DSingleton<EffectScreen>.Instance.HitArmor);
                Assert.Equal("90 / 100", HPText());

                Robot.Set("BRIRERELRobomasterSystemCurrentHP", "0");
                EngineLoop.Step();
                Assert.True(U3DSingleton<EffectScreen>.Instance.IsDead);
                // The round goes on until it is left: the robot stays in play, shown dead.
                Assert.Equal(ModuleType.MT_SinglePlayer, LogicRoot.Instance.CurrentModule);
                // Revive restores current HP to the total of 100 and clears the dead state.
                Ui.Click(View + "/ReviveButton");
                EngineLoop.Step();
                Assert.Equal("100 / 100", HPText());
                Assert.False(U3DSingleton<EffectScreen>.Instance.IsDead);

                Ui.Command("set " + View + "/Pause true");
                Assert.True(RealController.Instance.ControlLock);
                // Clearing before leaving makes the last safe-mode message come from leaving.
                // Pause locks control at once, and leaving also locks the gun.
                Robot.ClearReceived();
                Leave();
                Assert.True(RealController.Instance.GunLock);
                Assert.Equal((long)BRIRERELSystemSafeMode.ShootForbidden, (long)Told("BRIRERELRobomasterSystemSafeMode").Last()["value"]);
            });
        }

        [Fact]
        public void VisionFollowSelectsConfirmsAndFollows()
        {
            MainThread.InApp(() =>
            {
                EnterSinglePlayer();
                Robot.ClearReceived();
                // This is the tail of a tracking-status JSON holding one target rectangle. Each
                // Set below prepends a status and exception code to it.
                const string target = "\"Rects\":[{\"X\":0.5,\"Y\":0.6,\"Width\":0.2,\"Height\":0.4}]}";

                Ui.Command("set " + View + "/AutoFollow true");
                Ui.Command("tap 960 432");
                // Waiting-for-confirmation status shows the confirm button. After the click,
                // Running status switches the view to follow.
                Robot.Set("BRIRERELVisionTrackingRunningStatus", "{\"Status\":" + (int)BRIRERELVisionRunningStatus.WaitingConfirm + ",\"ExceptionCode\":0," + target);
                EngineLoop.Step();
                Ui.Click(View + "/FollowState/Lock/ConfirmButton");
                Robot.Set("BRIRERELVisionTrackingRunningStatus", "{\"Status\":" + (int)BRIRERELVisionRunningStatus.Running + ",\"ExceptionCode\":0," + target);
                EngineLoop.Step();

                Assert.Equal((int)BRIRERELDetectionType.HumanTracking, (int)Told("BRIRERELVisionDetectionEnable").Last()["type"]);
                // Single requires exactly one tap rectangle and exactly one confirmation.
                JToken tapped = Told("BRIRERELVisionUserTrackingRect").Single();
                Assert.Equal(0.5f, (float)tapped["X"]);
                Assert.Equal(0.6f, (float)tapped["Y"], 3);
                Assert.Equal((long)BRIRERELDetectionType.HumanTracking, (long)Told("BRIRERELVisionUserConfirm").Single()["value"]);
                Assert.NotNull(GameObject.Find(View + "/FollowState/Follow"));
                // The drawn target takes its size from the reported Width and Height.
                Assert.Equal(new Vector2(0.2f, 0.4f), GameObject.Find(View + "/TargetRect").GetComponent<ViewDrawRect>().mSize);

                Ui.Command("set " + View + "/AutoFollow false");
                // Turning auto follow off sends the Off detection type.
                Assert.Equal((int)BRIRERELDetectionType.Off, (int)Told("BRIRERELVisionDetectionEnable").Last()["type"]);
                Leave();
            });
        }
    }

    /// <summary>
    /// The voice-clip panel of the single-player screen: record with the microphone, send to the
    /// robot's speaker, play once or looped.
    /// </summary>
    public class VoiceClipTests
    {
        private const string Panel = "UIViewRoot/ViewSinglePlayer/RecordAudio";

        private static string ClipFolder
        {
            // EnterWithClips empties this folder and refills it before each test.
            get { return Common.DataPath + "RecordAudio/"; }
        }

        private static void EnterWithClips(params string[] clips)
        {
            // Two-byte files are enough for the panel to list the named clips when the screen is
            // entered.
            Directory.CreateDirectory(ClipFolder);
            foreach (string file in Directory.GetFiles(ClipFolder))
            {
                File.Delete(file);
            }
            foreach (string clip in clips)
            {
                File.WriteAllBytes(ClipFolder + clip, new byte[] { 0, 0 });
            }
            SinglePlayerTests.EnterSinglePlayer();
            Robot.ClearReceived();
        }

        private static void Leave()
        {
            SinglePlayerTests.Leave();
        }

        private static RecordAudioPanel ThePanel()
        {
            return GameObject.Find(Panel).GetComponent<RecordAudioPanel>();
        }

        /// <summary>
        /// Down and up are sent as separate events so hold-to-record buttons can have frames run
        /// between them.
        /// </summary>
        private static void Pointer(string button, bool down)
        {
            GameObject target = GameObject.Find(Panel + "/" + button);
            PointerEventData data = new PointerEventData(EventSystem.current);
            if (down)
            {
                ExecuteEvents.Execute(target, data, ExecuteEvents.pointerDownHandler);
            }
            else
            {
                ExecuteEvents.Execute(target, data, ExecuteEvents.pointerUpHandler);
            }
        }

        /// <summary>A tap on the floating record button opens the clip list.</summary>
        private static void OpenList()
        {
            Pointer("RecordAudioBtn", true);
            EngineLoop.Step();
            Pointer("RecordAudioBtn", false);
            EngineLoop.Step();
        }

        /// <summary>Holds the list's record button down for that long.</summary>
        private static void Record(float seconds)
        {
            // The time the button is held sets the clip's length.
            Pointer("Root/RecordBtn", true);
            EngineLoop.Run(seconds);
            Pointer("Root/RecordBtn", false);
            EngineLoop.Step();
        }

        private static JToken[] Told(string key)
        {
            // Unlike SinglePlayerTests.Told, this parses every payload, so only keys carrying JSON
            // can be read here.
            return Robot.Received.Where(c => c.Key == key).Select(c => JToken.Parse(c.Json)).ToArray();
        }

        [Fact]
        public void ARecordedClipIsSentToTheRobotAndPlaysOnceThenLooped()
        {
            MainThread.InApp(() =>
            {
                EnterWithClips();
                RecordAudioPanel panel = ThePanel();
                OpenList();
                Record(2f);

                // The new clip plus the hint row gives two items, with the new clip at index 0.
                Assert.Equal(2, panel.GetRecordItemListCount());
                uint id = panel.GetRecordAudioItemDataByIndex(0).fileID;
                Assert.Equal(id, (uint)Told("BRIRERELRobomasterSystemPushFile").Single()["FileID"]);
                Assert.Contains(id, Robot.VoiceClips);
                Assert.Equal(1, (int)Told("BRIRERELRobomasterSystemPlaySound").Last()["PlayTimes"]);
                Assert.Equal(EAudioItemStatus.EPlaying, panel.MGlobalAudioItemStatus);
                // 2.5 seconds outlasts the 2-second clip, so the status returns to normal.
                EngineLoop.Run(2.5f);
                Assert.Equal(EAudioItemStatus.ENormal, panel.MGlobalAudioItemStatus);

                // The hint row, last, has no Play or Loop.
                Assert.False(GameObject.Find(Panel + "/Root/AudioMsgPanel/Left/ScrollView/Viewport/Content").transform.GetChild(1).Find("PlayBtn").gameObject.activeSelf);
                string loop = Panel + "/Root/AudioMsgPanel/Left/ScrollView/Viewport/Content/RecordAudioItem(Clone)[0]/LoopBtn";
                Ui.Click(loop);
                Assert.Equal(0, (int)Told("BRIRERELRobomasterSystemPlaySound").Last()["PlayTimes"]);
                Assert.Equal(EAudioItemStatus.EPlayLooping, panel.MGlobalAudioItemStatus);
                Assert.Equal(id, Robot.PlayingClip);
                Ui.Click(loop);
                Assert.Equal(0u, Robot.PlayingClip);

                // The list closed before the robot's reply: the clip sent under its own ID stays listed.
                Robot.HoldAnswers("BRIRERELRobomasterSystemPushFile");
                Record(2f);
                Ui.Click(Panel + "/Root/AudioMsgPanel/CloseBtn");
                Robot.ReleaseAnswers();
                EngineLoop.Run(0.2f);
                Assert.Equal(3, panel.GetRecordItemListCount());
                Assert.True(File.Exists(panel.GetRecordAudioItemDataByIndex(0).fileName));
                Leave();
            });
        }

        [Fact]
        public void TheListKeepsTheTenNewestClips()
        {
            MainThread.InApp(() =>
            {
                // This writes the clips 100_1.opus to 109_1.opus, which with the hint row list as
                // 11 items before recording.
                EnterWithClips(Enumerable.Range(100, 10).Select(id => id + "_1.opus").ToArray());
                RecordAudioPanel panel = ThePanel();
                Assert.Equal(11, panel.GetRecordItemListCount());
                OpenList();
                Record(1.5f);

                // Ten clips and the hint item; the oldest clip's file is gone.
                Assert.Equal(11, panel.GetRecordItemListCount());
                Assert.False(File.Exists(ClipFolder + "100_1.opus"));
                Assert.True(File.Exists(ClipFolder + "101_1.opus"));
                Leave();
            });
        }

        [Fact]
        public void TooShortAClipIsDroppedWithItsToast()
        {
            MainThread.InApp(() =>
            {
                EnterWithClips();
                List<string> toasts = new List<string>();
                // Toast texts are collected from the event bus only while the button is held, and
                // the handler is unregistered right after.
                BaseEventMachine.OnEvent onToast = args => toasts.Add(((ToastEntity)args[0]).content);
                EventMachine.Register(CommonEventID.Event_UIView_Toast, onToast);
                // A long press on the floating button records until it is let go.
                Pointer("RecordAudioBtn", true);
                // The button is held for 0.7 seconds in total, which the asserts show is too short
                // to keep.
                EngineLoop.Run(0.2f + 0.5f);
                Pointer("RecordAudioBtn", false);
                EngineLoop.Step();
                EventMachine.Unregister(CommonEventID.Event_UIView_Toast, onToast);

                // Exactly one toast appears, nothing is pushed, and only the hint row stays
                // listed.
                Assert.Equal(new[] { Languages.GetTextByKey("record_audio_length_limit") }, toasts);
                Assert.Empty(Told("BRIRERELRobomasterSystemPushFile"));
                Assert.Equal(1, ThePanel().GetRecordItemListCount());
                Leave();
            });
        }

        [Fact]
        public void LoopFromThePopUpWithNoClipChosenPlaysNothing()
        {
            MainThread.InApp(() =>
            {
                EnterWithClips("100_1.opus");
                OpenList();
                // A clip is listed but none is chosen, so the pop-up button sends no PlaySound.
                Ui.Click(Panel + "/Root/AudioMsgPanel/PopBtn");
                Assert.Empty(Told("BRIRERELRobomasterSystemPlaySound"));
                Leave();
            });
        }
    }

    /// <summary>
    /// The robot's streams and the phone's motion data.
    /// </summary>
    public class MediaStreamTests
    {
        [Fact]
        public void AnAudioBlockAddsOnlyTheSamplesItCarries()
        {
            MainThread.InApp(() =>
            {
                SinglePlayerTests.EnterSinglePlayer();
                BRIRERELAudioController audio = BRIRERELAudioController.Instance();
                // The private output buffer is read by reflection so its sample count can be
                // checked directly.
                BasicBuffer<float> samples = (BasicBuffer<float>)typeof(BRIRERELAudioController)
                    .GetField("outputAudioSamples", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(audio);
                Assert.True(Robot.AudioBlocksSent > 0);
                Assert.True(samples.Available() > 0);

                // An index and 480 samples.
                float[] block = new float[481];
                // The callback takes a pointer and a length, so the block is copied to unmanaged
                // memory and freed right after the call.
                IntPtr data = Marshal.AllocHGlobal(block.Length * sizeof(float));
                Marshal.Copy(block, 0, data, block.Length);
                int before = samples.Available();
                audio.OnEventCallback(new BRIRERELUnityEvent(BRIRERELUnityEventType.AudioDataRecv), data, block.Length, 0);
                Marshal.FreeHGlobal(data);
                // The length passed is 481 floats, but only 480 are added because the leading
                // index is not a sample.
                Assert.Equal(before + 480, samples.Available());

                SinglePlayerTests.Leave();
            });
        }

        [Fact]
        public void WhenTheRobotAsksForTheGyroItGetsThePhonesAttitude()
        {
            MainThread.InApp(() =>
            {
                Robot.Attach();
                Robot.Connect();
                Robot.ClearReceived();
                // The attitude is set before subscribing so the first reply carries it. The angles
                // are checked to 3 decimals.
                Input.gyro.attitude = Quaternion.Euler(10, 20, 30);
                Robot.Set("BRIRERELRobomasterSystemEnableGyroAttitudeAngleSubscribe", "true");
                // One Step is enough for the subscription to turn the gyro on and for the app to
                // reply.
                EngineLoop.Step();
                Assert.True(Input.gyro.enabled);
                JToken told = JToken.Parse(Robot.Received.Last(c => c.Key == "BRIRERELRobomasterSystemMobileGyroAttitudeAngleInfo").Json);
                Assert.Equal(10f, (float)told["X"], 3);
                Assert.Equal(20f, (float)told["Y"], 3);
                Assert.Equal(30f, (float)told["Z"], 3);

                Robot.Set("BRIRERELRobomasterSystemEnableGyroAttitudeAngleSubscribe", "false");
                EngineLoop.Step();
                Assert.False(Input.gyro.enabled);
                // The attitude is reset so later tests see identity.
                Input.gyro.attitude = Quaternion.identity;
            });
        }
    }

    /// <summary>
    /// The local album's listing of the videos the robot sends.
    /// </summary>
    public class AlbumTests
    {
        [Fact]
        public void AVideoNamedWithoutADurationStaysAndOneWithAZeroDurationGoes()
        {
            MainThread.InApp(() =>
            {
                Robot.Attach();
                BRIRERELLocalAlbumController album = BRIRERELControllerManager.Instance().GetLocalAlbumController();
                // The test starts from an empty album: the thumbnail folder exists and every
                // listed file is deleted.
                Directory.CreateDirectory(album.mThumbnailFile);
                album.DeleteFiles(album.LoadAlbumFiles());
                foreach (string name in new[] { "holiday", "20240101120000_7_16_2_0" })
                {
                    File.WriteAllBytes(album.mBaseFile + name + ".mp4", new byte[16]);
                    File.WriteAllBytes(album.mThumbnailFile + name + ".jpg", new byte[4]);
                }

                // Loading lists only the plain name and deletes the other video from disk, as the
                // next assert checks.
                Assert.Equal("holiday", album.LoadAlbumFiles().Single().fileName);
                Assert.False(File.Exists(album.mBaseFile + "20240101120000_7_16_2_0.mp4"));
                // This cleans up the kept file.
                album.DeleteFiles(album.LoadAlbumFiles());
            });
        }
    }
}
