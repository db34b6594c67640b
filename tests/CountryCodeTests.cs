/*
 * Checks, on the engine thread, that the country-code context takes its code first from the cache,
 * then from the network, then from the SIM card and then from the GPS position, and that a
 * connection QR message carries the manager's forced code. RunUntil pumps engine frames while
 * background look-ups finish. The test records the coroutine tools and area-code getters that
 * exist before it starts, so that its cleanup removes only the ones it created.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;

using UnityEngine;
using Xunit;

using Base.TOOL;
using BRIREREL;
using BRIREREL.CountryCode;
using BRIREREL.Features;
using BRIREREL.Features.Internal;
using RobotStandIn;
using ServerStandIn;

namespace Tests
{
    public class CountryCodeTests
    {
        /// <summary>Runs frames until done, in real time too: the GPS look-up runs on its own thread.</summary>
        private static void RunUntil(Func<bool> done, double seconds = 5)
        {
            // The timeout is measured in wall-clock time because the look-up advances on another
            // thread. On timeout it returns silently, and the assert that follows reports the
            // failure.
            Stopwatch clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed.TotalSeconds < seconds)
            {
                EngineLoop.Step();
                Thread.Sleep(5);
            }
        }

        [Fact]
        public void CountryCodeFollowsItsSourcesPriorityAndGoesIntoTheRobotsQRCode()
        {
            MainThread.InApp(() =>
            {
                Robot.Attach();
                // These snapshots let the cleanup below delete only the tools and getters that the
                // two contexts add.
                CoroutineTool[] tools = UnityEngine.Object.FindObjectsOfType<CoroutineTool>();
                BRIRERELAreaCodeGetter[] getters = LOGIC.LogicRoot.Instance.GetComponents<BRIRERELAreaCodeGetter>();
                Environment.SetEnvironmentVariable(Servers.CountryCodeSetting, "JP");
                // Clearing first makes the request count waited on below count only this test's
                // requests.
                Servers.ClearReceived();
                BRIRERELPlayerPrefs.SetString("kCountryCodeCacheKey", "US");

                // No SIM card, no position: the cached code, then the network's.
                BRIRERELContryCodeContext byNetwork = new BRIRERELContryCodeContext();
                // The cached "US" is shown at once, and the network's "JP" replaces it once the
                // look-up returns.
                Assert.Equal("US", byNetwork.CountryCode);
                RunUntil(() => byNetwork.CountryCode == "JP");
                Assert.Equal("JP", byNetwork.CountryCode);

                // A SIM card and a position in Manchester: the SIM's code at once, then the
                // position's through the border data; the network's and a later position's
                // never beat them, nor a custom code.
                Environment.SetEnvironmentVariable(Robot.SimCountryCodeSetting, "DE");
                Input.location.isEnabledByUser = true;
                Input.location.lastData = new LocationInfo { latitude = 53.48f, longitude = -2.24f };
                BRIRERELContryCodeContext byGPS = new BRIRERELContryCodeContext();
                List<string> changes = new List<string>();
                // The handler is subscribed after construction, so the initial "DE" is not
                // recorded in changes.
                byGPS.OnCountryCodeChanged += changes.Add;
                Assert.Equal("DE", byGPS.CountryCode);
                // The wait also requires two requests at the country-code path, not just the "GB"
                // code.
                RunUntil(() => byGPS.CountryCode == "GB" && Servers.Received(Servers.CountryCodePath).Count == 2);
                byGPS.UpdateCountryCodeWithString("FR");
                byGPS.UpdateCountryCodeWithLocation(35.68f, 139.65f);
                // This runs half a second of frames with no stop condition, so any late update
                // lands before the list is checked.
                RunUntil(() => false, 0.5);
                // Only GB and then FR are recorded, and the second position adds nothing.
                Assert.Equal(new[] { "GB", "FR" }, changes);

                Environment.SetEnvironmentVariable(Robot.SimCountryCodeSetting, null);
                Input.location.isEnabledByUser = false;
                Input.location.lastData = new LocationInfo();
                Environment.SetEnvironmentVariable(Servers.CountryCodeSetting, null);
                foreach (CoroutineTool tool in UnityEngine.Object.FindObjectsOfType<CoroutineTool>().Except(tools))
                {
                    CoroutineTool.DeleteCoroutineTool(tool);
                }
                foreach (BRIRERELAreaCodeGetter getter in LOGIC.LogicRoot.Instance.GetComponents<BRIRERELAreaCodeGetter>().Except(getters))
                {
                    // Unity defers Destroy to the end of the frame, so the final Step lets these
                    // getters actually go.
                    UnityEngine.Object.Destroy(getter);
                }

                // The QR code the robot reads to join a router carries the current code.
                BRIRERELCountryCodeManager.defaultManager().ForceUpdateWithString("FR");
                string qr = BRIRERELConnectionController.Instance().GetQRMessage("home-pass-2468", "Home-Router");
                // The QR text is Base64 of bytes passed through SimpleDecrypt, and the code sits
                // in the two bytes at offset 10.
                byte[] data = BRIRERELCommonAlgorithm.SimpleDecrypt(Convert.FromBase64String(qr));
                Assert.Equal("FR", Encoding.UTF8.GetString(data, 10, 2));
                EngineLoop.Step();
            });
        }
    }
}
