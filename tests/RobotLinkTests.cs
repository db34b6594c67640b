using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

using BRIREREL;
using Base.CONTROL;
using RobotStandIn;

namespace Tests
{
    public class RobotLinkTests
    {
        private const BRIRERELKeys Battery = BRIRERELKeys.BRIRERELRobomasterBatteryPowerPercent;
        private const BRIRERELKeys Headlight = BRIRERELKeys.BRIRERELRobomasterSystemLeftHeadlightBrightness;

        private static JToken Last(string key)
        {
            RobotCommand command = Robot.Received.Last(c => c.Key == key);
            return JToken.Parse(command.Json);
        }

        [Fact]
        public void KeyValueCommandsRoundTripThroughTheBridge()
        {
            MainThread.InApp(() =>
            {
                Robot.Connect();
                BRIRERELCommandController commands = BRIRERELCommandController.Instance();
                List<BRIRERELResult> results = new List<BRIRERELResult>();

                Robot.Set(Battery.ToString(), "77");
                commands.GetValueForKey(Battery, results.Add);
                commands.SetValueForKey(Headlight, new BRIRERELLongParamValue(40), results.Add);
                EngineLoop.Step();
                // Results come back through callbacks on the engine step, in the order the
                // requests were made.
                Assert.Equal(77, results[0].Value.LongValue);
                Assert.True(results[1].Succeeded);
                Assert.Equal(40, (long)JToken.Parse(Robot.Get(Headlight.ToString()))["value"]);

                // The failure is set only around this one call and cleared before the step, so the
                // rejection is expected to apply to the command as it was sent, and later commands
                // on the key succeed.
                Robot.Fail(Headlight.ToString(), RobotError.Rejected);
                commands.SetValueForKey(Headlight, new BRIRERELLongParamValue(50), results.Add);
                Robot.Fail(Headlight.ToString(), 0);
                EngineLoop.Step();
                Assert.Equal(RobotError.Rejected, results[2].ErrorCode);

                object listener = new object();
                List<long> pushed = new List<long>();
                commands.StartListeningOnKey(Battery, listener, r => pushed.Add(r.Value.LongValue), false);
                Robot.Set(Battery.ToString(), "55");
                EngineLoop.Step();
                // Only the value pushed while listening is collected; the update to 56 after
                // StopListening must not arrive.
                commands.StopListening(Battery, listener);
                Robot.Set(Battery.ToString(), "56");
                EngineLoop.Step();
                Assert.Equal(new long[] { 55 }, pushed);
                // The battery goes back to full for later tests.
                Robot.Set(Battery.ToString(), "100");
            });
        }

        [Fact]
        public void ControllerCommandsReachTheRobotPacked()
        {
            MainThread.InApp(() =>
            {
                Robot.Connect();
                IControl control = ControllerFactory.GetControl(ConnectMode.Real);

                control.SendRobotColor(new Color(1f, 0.5f, 0f));
                JToken color = Last("BRIRERELRobomasterSystemGameColorConfig");
                // 0.5 of 255 is 127.5, and the expected green is 127, so the channel is truncated,
                // not rounded.
                Assert.Equal(new[] { 255, 127, 0 }, new[] { (int)color["R"], (int)color["G"], (int)color["B"] });

                // Speed rotation is switched on first; a speed of 30 on the first axis is expected
                // as yaw 300 with pitch 0.
                control.SendGimbalSpeedPose(30, 1);
                Assert.True((bool)Last("BRIRERELGimbalSpeedRotationEnabled")["value"]);
                JToken speed = Last("BRIRERELGimbalSpeedRotation");
                Assert.Equal(0, (int)speed["pitch"]);
                Assert.Equal(300, (int)speed["yaw"]);

                control.SendUnderpanMode(UnderpanMode.UnderpanModeAngularVelocity);
                control.SendUnderpanMove(1.5f, -2f, 90f);
                // The expected word holds 1 in bits 0 to 1, 50 from bit 2, 15 from bit 9 and 4500
                // from bit 16: 1 + 200 + 7680 + 294912000 = 294919881.
                uint packed = 1u | (50u << 2) | (15u << 9) | (4500u << 16);
                Assert.Equal(packed, (uint)Last("BRIRERELMainControllerChassisSpeedMode")["value"]);

                control.ControlLock = false;
                control.GunLockCoundown = 0;
                // While the gun is locked, a fire request goes out as 0; once unlocked, it goes
                // out as 1.
                control.GunLock = true;
                control.SendFire(1);
                Assert.Equal(0, (long)Last("BRIRERELRobomasterWaterGunWaterGunFire")["value"]);
                control.GunLock = false;
                control.SendFire(1);
                Assert.Equal(1, (long)Last("BRIRERELRobomasterWaterGunWaterGunFire")["value"]);
                // Fire is turned back off, so the robot is not left firing.
                control.SendFire(0);
            });
        }
    }
}
