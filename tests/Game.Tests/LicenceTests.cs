/*
 * Runs the host in its own process through a first start up to the unlock dialog, and checks
 * licence handling: a licence the server refuses, an expired licence stored before the run with no
 * server reachable to refresh it, and the Buy and Exit choices in the unlock dialog and the trial
 * banner. Dialog messages come from the lines that screen prints, and the data folder shows what
 * was stored.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Sharing the in-process collection keeps these tests from running alongside those.
    /// </summary>
    [Collection("In-process game")]
    public class LicenceTests
    {
        /// <summary>A first start in English, up to the unlock dialog.</summary>
        static readonly string[] ToUnlockDialog = { "wait 1", "click Toggle", "wait 0.5", "click Accept", "wait 1", "click English", "wait 1" };

        /// <summary>
        /// The trimmed lines that start with a two-space indent and then Text, which carry the
        /// dialogs' messages.
        /// </summary>
        static string[] Messages(List<string> output) => output.Where(l => l.StartsWith("  Text  ")).Select(l => l.Trim()).ToArray();

        [Fact]
        public void ALicenceThatTheServerRefusesShowsItsMessageAndNothingIsStored()
        {
            // A server on a free port, whose URL the game is given.
            using var server = new LicenseServerProcess();
            using var host = new HostProcess { LicenseServer = server.Url };
            var output = host.Run(ToUnlockDialog.Concat(new[]
            {
                "click Licence", "wait 1", "type ID abc-123", "type Key XYZ", "click OK", "wait 1", "screen",
                "click OK", "wait 1", "click Cancel", "wait 1", "click Skip", "wait 1", "screen",
            }).ToArray());

            Assert.Equal(new[] { "Text  \"This licence ID and key are not valid.\"" }, Messages(output));
            // A refused licence leaves no userdata.dat, and the game stays on trial.
            Assert.False(File.Exists(Path.Combine(host.DataDir, "Internal/userdata.dat")));
            Assert.Contains("  Trial Banner", output);
        }

        [Fact]
        public void AnExpiredLicenceGivesNoFeatureAndItsRefreshWithTheServerDownSaysSo()
        {
            // Nothing listens on the port FreePort returns, so the refresh fails with connection
            // refused.
            using var host = new HostProcess { LicenseServer = "http://127.0.0.1:" + LicenseServerProcess.FreePort() };
            Directory.CreateDirectory(Path.Combine(host.DataDir, "Internal"));
            var licence = "{\"License\":{\"ID\":\"abc-123\",\"Key\":\"XYZ\",\"Features\":[0,2],\"ExpirationDate\":\"2020-01-31T00:00:00\"}}";
            // The expired licence is written to userdata.dat before the run, in the form the game
            // reads back, as the expiry shown in Options confirms.
            File.WriteAllText(Path.Combine(host.DataDir, "Internal/userdata.dat"), Obfuscation.Xor(licence, ProtectedData.GetUserdataXorKey()));

            var output = host.Run(ToUnlockDialog.Concat(new[]
            {
                "screen", "click Skip", "wait 1", "key Space", "wait 1", "click OK", "wait 1",
                "click Options", "wait 1", "click Refresh Licence", "wait 1", "screen",
            }).ToArray());

            // The expired licence grants no feature: the unlock dialog still opens, and Options
            // shows Unlock Full Game instead of Change Licence, next to the expiry date.
            Assert.Contains(output, l => l.StartsWith("UnlockFullVersionDialog(Clone)"));
            Assert.Contains("    Unlock Full Game", output);
            Assert.DoesNotContain("    Change Licence", output);
            Assert.Contains("      Licence Text  \"Licence expiry date:\\n2020-01-31\\n\"", output);
            Assert.Contains("[warning] Licence check failed: Connection refused", output);
            Assert.Equal("Text  \"Could not reach the licence server. Check your internet connection and try again.\"", Messages(output).Last());
        }

        [Fact]
        public void TheUnlockDialogsBuyAsksAndOpensThePageAndExitAsksAndQuitsAlsoFromTheTrialBanner()
        {
            using var host = new HostProcess();
            var output = host.Run(ToUnlockDialog.Concat(new[]
            {
                "click Buy", "wait 1", "click Yes", "wait 1",
                "click Exit", "wait 1", "click No", "wait 1",
                "click Skip", "wait 1", "key Space", "wait 1", "click OK", "wait 1",
                "click Trial Banner", "wait 1", "screen", "click Exit", "wait 1", "click Yes", "wait 1", "screen",
            }).ToArray());

            Assert.Contains("open url: https://www.vendor.example/rhythmicvillage/iap-purchase/rhythmicvillage", output);
            Assert.Contains(output, l => l.StartsWith("UnlockFullVersionDialog(Clone)"));
            // The Yes after Exit quits the game, so the last screen never prints and only one Main
            // Menu dump appears.
            Assert.Equal(1, output.Count(l => l.StartsWith("scene: Main Menu")));
            Assert.Equal("quit", output.Last());
        }
    }
}
