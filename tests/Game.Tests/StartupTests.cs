using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class StartupTests
    {
        static readonly string[] FirstRun =
        {
            "wait 1", "screen",
            "click Accept", // refused: the accept button shows only once the toggle is on
            "click Toggle", "wait 0.5", "click Accept", "wait 1", "screen",
            "click Deutsch", "wait 1", "screen",
            "click Skip", "wait 1", "screen", "wait 7", "screen",
        };

        [Fact]
        public void FirstRunShowsPrivacyPolicyLanguageChooserAndUnlockDialogThenTheMainMenuIntro()
        {
            using var host = new HostProcess();
            var output = host.Run(FirstRun);

            var steps = output.Where(l => l.Contains("[dialog ") || l.StartsWith("scene loaded") || l.StartsWith("[host]") || l.Trim().StartsWith("Exit") && !l.Contains("dialog")).ToList();
            Assert.Equal(new[]
            {
                "scene loaded: Startup",
                "PrivacyPolicyDialog(Clone)  [dialog PrivacyPolicyDialog]",
                "[host] no active object Accept",
                "LanguageChooserDialog(Clone)  [dialog LanguageChooserDialog]",
                "UnlockFullVersionDialog(Clone)  [dialog UnlockFullVersionDialog]",
                "  Exit",
                "scene loaded: Main Menu",
                "  Exit",  // the exit button appears once the intro has run its 7 seconds
                "InformationDialog(Clone)  [dialog InformationDialog]",  // a first-time profile's microphone hint
            }, steps);
            Assert.DoesNotContain(output, l => l.StartsWith("[error]") || l.StartsWith("[exception]"));
            Assert.Contains(output, l => l.Contains("\"So schaltest du Totem Rhythms frei\""));

            Assert.Equal("21901", host.Read("Internal/version.txt"));
            Assert.Equal("default", host.Read("Internal/last_user.txt"));
            Assert.Contains("\"LanguageZone\": \"german\"", host.Read("Users/default/profile.json"));
        }

        [Fact]
        public void SecondRunGoesStraightToTheUnlockDialogWithTheLastUser()
        {
            using var host = new HostProcess();
            host.Run(FirstRun);
            var output = host.Run("wait 1", "screen", "click Close", "wait 1");

            Assert.DoesNotContain(output, l => l.Contains("PrivacyPolicyDialog") || l.Contains("LanguageChooserDialog"));
            Assert.Contains(output, l => l.Contains("\"So schaltest du Totem Rhythms frei\""));
            Assert.Equal("scene loaded: Main Menu", output.Last(l => l.StartsWith("scene loaded")));
        }

        /// <summary>The old installs' folders, as AppStartup names them, under the home folder.</summary>
        static string[] LegacyFolders(HostProcess host)
        {
            var source = File.ReadAllText(Path.Combine(RepositoryRoot(), "src", "AppStartup.cs"));
            // On Linux the personal folder that AppStartup starts from is the home's Documents.
            return Regex.Matches(source, "\"(/Library/Application Support/[^\"]+)\"")
                .Select(m => host.Home + "/Documents" + m.Groups[1].Value).ToArray();
        }

        static string RepositoryRoot()
        {
            var directory = new DirectoryInfo(System.AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(directory.FullName, "Game.sln")))
                directory = directory.Parent;
            return directory.FullName;
        }

        static void WriteProfile(string folder, string name)
        {
            Directory.CreateDirectory(Path.Combine(folder, "Users", name));
            File.WriteAllText(Path.Combine(folder, "Users", name, "profile.json"), "{\"Name\":\"" + name + "\",\"ProgramVersion\":21800}");
        }

        [Fact]
        public void AnOldInstallsDataIsCopiedOnceFromTheNewestFolderOfEachMove()
        {
            using var host = new HostProcess();
            var legacy = LegacyFolders(host);
            Assert.Equal(3, legacy.Length);
            WriteProfile(legacy[0], "first");
            WriteProfile(legacy[1], "older");   // used only when the first folder is missing
            WriteProfile(legacy[2], "third");   // a folder that the data folder has by then is not merged
            Directory.CreateDirectory(Path.Combine(legacy[2], "Internal"));
            File.WriteAllText(Path.Combine(legacy[2], "Internal", "last_user.txt"), "first");

            var output = host.Run("wait 1", "click Toggle", "wait 0.5", "click Accept", "wait 1", "click Skip", "wait 1");

            Assert.Equal(new[] { "first" }, Directory.GetDirectories(Path.Combine(host.DataDir, "Users")).Select(Path.GetFileName));
            // The last user copied from the third folder is loaded, so no language is asked for.
            Assert.DoesNotContain(output, l => l.Contains("LanguageChooserDialog"));
            Assert.Equal("scene loaded: Main Menu", output.Last(l => l.StartsWith("scene loaded")));

            WriteProfile(legacy[0], "later");
            host.Run("wait 1");
            Assert.False(Directory.Exists(Path.Combine(host.DataDir, "Users", "later")));
        }

        [Fact]
        public void TheOlderFolderIsCopiedWhenTheNewerOneIsMissing()
        {
            using var host = new HostProcess();
            WriteProfile(LegacyFolders(host)[1], "older");

            host.Run("wait 1");

            Assert.True(File.Exists(Path.Combine(host.DataDir, "Users", "older", "profile.json")));
            // Quit while the privacy policy is still open: the version is written only after every update.
            Assert.False(File.Exists(Path.Combine(host.DataDir, "Internal", "version.txt")));
        }
    }
}
