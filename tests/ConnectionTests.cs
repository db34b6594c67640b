using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using UnityEngine;
using UnityEngine.UI;
using Xunit;

using Base.CONTROL;
using Base.TOOL;
using BRIREREL;
using COMMON;
using RobotStandIn;

namespace Tests
{
    public class ConnectionTests
    {
        /// <summary>
        /// Root of the connection view; GameObject.Find on it returns null once the view is closed,
        /// which the tests use as the sign that it closed.
        /// </summary>
        private const string ViewPath = "UIViewRoot/ViewRMConnection";

        [Fact]
        public void ConnectionViewJoinsTheRobotAccessPointAfterAnEmptyPasswordIsRefused()
        {
            MainThread.InApp(() =>
            {
                // Collects every toast text shown during the test so the success toast can be
                // checked after the view has closed.
                List<string> toasts = new List<string>();
                BaseEventMachine.OnEvent onToast = args => toasts.Add(((ToastEntity)args[0]).content);
                // Unregistered in the finally block so the handler does not outlive the test.
                EventMachine.Register(CommonEventID.Event_UIView_Toast, onToast);
                try
                {
                    // Starts from a disconnected state; waits up to 3 s of frames for the
                    // controller to notice before asserting it.
                    Robot.LeaveWiFi();
                    EngineLoop.RunUntil(() => !RealController.Instance.IsConnect(), 3f);
                    Assert.False(RealController.Instance.IsConnect());

                    Ui.Click("UIViewRoot/ViewMenu/RMConnectionButton");
                    EngineLoop.Run(0.1f);
                    // Keeps the view's transform so children can be searched with Transform.Find,
                    // which also reaches inactive children.
                    Transform view = GameObject.Find(ViewPath).transform;
                    Ui.Click(ViewPath + "/SelectPage/APModeCell");
                    EngineLoop.Run(0.2f);

                    string robotAP = Robot.VisibleNetworks()[0].Name;
                    Transform content = view.Find("ModePage/APPanel/Step2/SSIDScroll/Viewport/Content");
                    // ShownItems counts only active rows, so hidden pooled rows in the scroll
                    // content do not break the order check.
                    Assert.Equal(new[] { "Home-Router", "Office-5G", robotAP }, ShownItems(content));

                    string pop = ViewPath + "/ModePage/APPanel/ConnectPop";
                    Ui.Click(ViewPath + "/ModePage/APPanel/Step2/SSIDScroll/Viewport/Content/" + robotAP);
                    // The command ends with a space after the field path, so the field is set to
                    // nothing before confirming.
                    Ui.Command("set " + pop + "/PasswordInput/InputField ");
                    Ui.Click(pop + "/PasswordInput/ComfirmBtn");
                    // The confirm button becomes interactable again once the attempt is over, so
                    // the wait ends on failure without a fixed delay.
                    EngineLoop.RunUntil(() => GameObject.Find(pop + "/ConnectSubPage/ComfirmBtn").GetComponent<Button>().interactable, 2f);
                    Assert.NotNull(GameObject.Find(pop + "/ConnectSubPage/Failure"));
                    Assert.Equal("Retry", Ui.TextOf(pop + "/ConnectSubPage/ComfirmBtn/Text"));
                    // The refused attempt must leave the robot unlinked.
                    Assert.False(Robot.IsConnected);

                    // Retry asks for the password again.
                    Ui.Click(pop + "/ConnectSubPage/ComfirmBtn");
                    // Same path as the first attempt, this time with a non-empty password.
                    Ui.Command("set " + pop + "/PasswordInput/InputField 12341234");
                    Ui.Click(pop + "/PasswordInput/ComfirmBtn");
                    // On success the view closes by itself; waiting for that is what gives the
                    // connection up to 3 s.
                    EngineLoop.RunUntil(() => GameObject.Find(ViewPath) == null, 3f);

                    Assert.Equal(robotAP, Robot.MachineSSID);
                    Assert.True(Robot.IsConnected);
                    Assert.True(RealController.Instance.IsConnect());
                    // The toast text is looked up through the language table, so the check follows
                    // the current language.
                    Assert.Contains(Languages.GetTextByKey("common_connect_sucess_toast"), toasts);
                    Assert.Null(GameObject.Find(ViewPath));
                }
                finally
                {
                    // Unregistered before the cleanup runs, so toasts raised by reconnecting are
                    // not recorded.
                    EventMachine.Unregister(CommonEventID.Event_UIView_Toast, onToast);
                    CloseViewAndReturnToTheRobotAP();
                }
            });
        }

        [Fact]
        public void RouterModeQRCodeCarriesSsidAndPasswordAndTheRobotPairsOnTheRouter()
        {
            MainThread.InApp(() =>
            {
                // Taken before the try so the finally block can delete the saved password for this
                // router.
                WiFiNetwork router = Robot.Routers[0];
                try
                {
                    Ui.Click("UIViewRoot/ViewMenu/RMConnectionButton");
                    EngineLoop.Run(0.1f);
                    Ui.Click(ViewPath + "/SelectPage/StationModeCell");
                    EngineLoop.Run(0.2f);

                    string station = ViewPath + "/ModePage/StationPanel";
                    string pwdPop = station + "/ConnectPopPassWordInput/PasswordInput";
                    string connectPop = station + "/ConnectPopConnectToWifi/ConnectSubPage";
                    // Picking the router by its row name opens the password pop; a wrong password
                    // first checks the failure path.
                    Ui.Click(station + "/Step1/IntroText/WirelessOrWire/WirelessPanel/Viewport/Content/" + router.Name);
                    Ui.Command("set " + pwdPop + "/InputField wrong-pass");
                    Ui.Click(pwdPop + "/ComfirmBtn");
                    // Waits for the Failure node to appear rather than for a fixed time; 2 s at
                    // most.
                    EngineLoop.RunUntil(() => GameObject.Find(connectPop + "/Failure") != null, 2f);
                    Assert.Equal("Retry", Ui.TextOf(connectPop + "/ComfirmBtn/Text"));

                    // Retry with the right password: the PC joins the router.
                    Ui.Click(connectPop + "/ComfirmBtn");
                    Ui.Command("set " + pwdPop + "/InputField " + router.Password);
                    Ui.Click(pwdPop + "/ComfirmBtn");
                    EngineLoop.RunUntil(() => GameObject.Find(connectPop + "/Success") != null, 2f);
                    // By now the machine itself has joined the router.
                    Assert.Equal(router.Name, Robot.MachineSSID);
                    // The app notices the machine's new network within a second.
                    EngineLoop.Run(1.5f);

                    // The robot reads the code shown: it joins the router only with the right SSID and password.
                    Ui.Click(connectPop + "/ComfirmBtn");
                    Ui.Command("robot scan");
                    // Runs frames at wall-clock pace because the robot's datagrams and sockets
                    // need real time; it returns silently on timeout and the asserts report the
                    // failure.
                    RunRealTimeUntil(() => Robot.Paired && RealController.Instance.IsConnect(), 6f);

                    Assert.True(Robot.Paired);
                    // The robot must have been pointed at the router's address, not left on its
                    // own access point.
                    Assert.Equal(Robot.RouterAddress, Robot.TargetAddress);
                    Assert.True(RealController.Instance.IsConnect());
                    BRIRERELConnectionController connection = BRIRERELControllerManager.Instance().GetConnectionController();
                    // The app stores the password per SSID, so the joined router returns it and
                    // the second router, never joined, returns the connection controller's
                    // InvalidPassword value.
                    Assert.Equal(router.Password, connection.GetWiFiPassword(router.Name));
                    Assert.Equal(connection.InvalidPassword, connection.GetWiFiPassword(Robot.Routers[1].Name));
                }
                finally
                {
                    // Removes the stored password keyed by the router name so later tests see no
                    // saved password.
                    BRIRERELPlayerPrefs.DeleteKey(router.Name);
                    CloseViewAndReturnToTheRobotAP();
                }
            });
        }

        [Fact]
        public void StatusBadgeShowsTheLinkBatterySignalAndGamePad()
        {
            MainThread.InApp(() =>
            {
                // The badge lives in the menu and stays in place through the test, so its
                // transform is read once.
                Transform badge = GameObject.Find("UIViewRoot/ViewMenu/RobotInfoSpawner/RobotInfo").transform;
                try
                {
                    Robot.LeaveWiFi();
                    EngineLoop.RunUntil(() => !RealController.Instance.IsConnect(), 3f);
                    // Disconnected and Connecting are sibling nodes, and exactly one of them is
                    // expected active in each state.
                    Assert.True(badge.Find("Disconnected").gameObject.activeSelf);
                    Assert.False(badge.Find("Connecting").gameObject.activeSelf);

                    Robot.ResetWiFi();
                    // Waits until the link is back and the badge switches to its Connecting node.
                    EngineLoop.RunUntil(() => badge.Find("Connecting").gameObject.activeSelf, 3f);
                    Assert.False(badge.Find("Disconnected").gameObject.activeSelf);

                    // Values are set as text; the badge picks them up within the 0.2 s of frames
                    // that follows.
                    Robot.Set("BRIRERELRobomasterBatteryPowerPercent", "15");
                    Robot.Set("BRIRERELAirLinkSignalQuality", "35");
                    Robot.Set("BRIRERELRobomasterGamePadConnection", "true");
                    Robot.Set("BRIRERELRobomasterGamePadBatteryPercent", "55");
                    EngineLoop.Run(0.2f);

                    Text battery = badge.Find("Connecting/Battery/Text").GetComponent<Text>();
                    Assert.Equal("15%", battery.text);
                    // At 15% the battery text is expected in red: red above 0.8 and green below
                    // 0.1.
                    Assert.True(battery.color.r > 0.8f && battery.color.g < 0.1f);
                    Image signal = badge.Find("Connecting/Signal/APSignal").GetComponent<Image>();
                    Assert.True(signal.gameObject.activeSelf);
                    // A signal quality of 35 is expected to select the sprite whose name ends in
                    // phone-level3.
                    Assert.EndsWith("phone-level3", signal.sprite.name);
                    Assert.True(badge.Find("Connecting/GamePad").gameObject.activeSelf);
                    // Gamepad battery 55 becomes an image fill of 0.55, compared to 3 decimal
                    // places.
                    Assert.Equal(0.55f, badge.Find("Connecting/GamePad/BatteryBg/BatteryImage").GetComponent<Image>().fillAmount, 3);

                    Robot.Set("BRIRERELRobomasterBatteryPowerPercent", "60");
                    EngineLoop.Run(0.2f);
                    Assert.Equal("60%", battery.text);
                    // At 60% the text is expected in green, green above 0.9.
                    Assert.True(battery.color.g > 0.9f);
                }
                finally
                {
                    // Puts battery, signal and gamepad back to the values the other tests expect.
                    Robot.Set("BRIRERELRobomasterBatteryPowerPercent", "100");
                    Robot.Set("BRIRERELAirLinkSignalQuality", "100");
                    Robot.Set("BRIRERELRobomasterGamePadConnection", "false");
                    CloseViewAndReturnToTheRobotAP();
                }
            });
        }

        [Fact]
        public void StickBridgeSendsThePackedSticksAndRepliesWithTheGimbalAttitude()
        {
            MainThread.InApp(() =>
            {
                // Sets the attitude the bridge replies with; the reply carries pitch, yaw and
                // yawOpposite, so 10, -45 and 135.
                Robot.Set("BRIRERELGimbalAttitude", "{\"pitch\":10,\"yaw\":-45,\"roll\":0,\"yawOpposite\":135,\"pitchSpeed\":0,\"yawSpeed\":0,\"rollSpeed\":0}");
                Robot.ClearReceived();
                using (ClientWebSocket client = new ClientWebSocket())
                {
                    // Await steps frames while waiting because the app answers the socket on the
                    // main thread.
                    Await(client.ConnectAsync(new Uri("ws://127.0.0.1:8181"), CancellationToken.None));
                    // The first message after connecting is a greeting starting with UID:.
                    Assert.StartsWith("UID:", Receive(client));

                    // Each message holds four stick values separated by spaces; the reply to this
                    // first send is read and dropped.
                    Send(client, "1 0 -1 0.5");
                    Receive(client);
                    Send(client, "1 0 -1 0.5");
                    // Only the reply to the second send is checked: three numbers separated by
                    // spaces, then a newline.
                    Assert.Equal("10 -45 135\n", Receive(client));

                    // lv is inverted; each axis maps -1..1 to 364..1684 in 11 bits; both control flags set.
                    ulong expected = 364UL | (1024UL << 11) | (364UL << 22) | (1354UL << 33) | (1UL << 44) | (1UL << 45);
                    // Both sends produce a stick command, so the last one with this key is taken.
                    // Tracing 1 0 -1 0.5 over the range 364 to 1684 with centre 1024 and 660 per
                    // unit: lv 1 is inverted to -1 giving 364, 0 gives 1024, -1 gives 364, and 0.5
                    // gives 1024 + 330 = 1354; each value sits in its own 11-bit field, with flags
                    // at bits 44 and 45.
                    RobotCommand stick = Robot.Received.Last(c => c.Key == "BRIRERELMainControllerVirtualStick");
                    // The packed value appears as decimal text inside the command's JSON, so a
                    // substring check is enough.
                    Assert.Contains(expected.ToString(), stick.Json);

                    Await(client.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None));
                }
            });
        }

        /// <summary>
        /// Returns the names of the active direct children in child order; rows switched off stay
        /// out.
        /// </summary>
        private static string[] ShownItems(Transform content)
        {
            List<string> names = new List<string>();
            for (int i = 0; i < content.childCount; i++)
            {
                // activeSelf is the child's own flag, regardless of whether its parents are
                // active.
                if (content.GetChild(i).gameObject.activeSelf)
                {
                    names.Add(content.GetChild(i).name);
                }
            }
            return names.ToArray();
        }

        /// <summary>Closes the connection view if open; this machine and the robot back on the robot's access point, linked.</summary>
        private static void CloseViewAndReturnToTheRobotAP()
        {
            // Closes through the UI close event only when the view is still open, so calling this
            // after a test that closed it is harmless.
            if (GameObject.Find(ViewPath) != null)
            {
                EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_RMConnection);
            }
            Robot.ResetWiFi();
            EngineLoop.RunUntil(() => Robot.IsConnected && RealController.Instance.IsConnect(), 5f);
            // A few more frames let the UI settle after the link returns.
            EngineLoop.Run(0.2f);
        }

        /// <summary>Runs frames at about real time (datagrams and sockets take real time) until done.</summary>
        private static void RunRealTimeUntil(Func<bool> done, float maxSeconds)
        {
            // Uses the wall clock, not frame time, so the limit matches real seconds even when
            // frames run quickly.
            DateTime end = DateTime.Now.AddSeconds(maxSeconds);
            // done is checked before each step, so an already true condition runs no frame.
            while (!done() && DateTime.Now < end)
            {
                EngineLoop.Step();
                Thread.Sleep(10);
            }
        }

        /// <summary>Waits for a socket task while the frame loop runs (the app answers on the main thread).</summary>
        private static T Await<T>(Task<T> task)
        {
            // The non-generic overload waits and rethrows any fault, so Result here returns
            // without blocking.
            Await((Task)task);
            return task.Result;
        }

        private static void Await(Task task)
        {
            // Allows 150 steps of about 10 ms each, roughly 1.5 s plus the time each frame takes.
            for (int i = 0; i < 150 && !task.IsCompleted; i++)
            {
                EngineLoop.Step();
                Thread.Sleep(10);
            }
            // Fails the test with a clear message on timeout; GetResult then rethrows the task's
            // exception if it faulted.
            Assert.True(task.IsCompleted, "socket timed out");
            task.GetAwaiter().GetResult();
        }

        private static void Send(ClientWebSocket client, string text)
        {
            Await(client.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None));
        }

        private static string Receive(ClientWebSocket client)
        {
            // A single ReceiveAsync into 256 bytes; a longer message would come back cut at the
            // first chunk.
            byte[] buffer = new byte[256];
            // result.Count bounds the decode, so unused buffer bytes are not turned into text.
            WebSocketReceiveResult result = Await(client.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None));
            return Encoding.UTF8.GetString(buffer, 0, result.Count);
        }
    }
}
