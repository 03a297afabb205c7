/*
 * Runs the host in its own process from a first start to the main menu and drives the menu's
 * parts: profiles, options, links, credits, the back key and the story shown on a first Start.
 * Four of the tests call Run a second time on the same folder to check what the first run saved,
 * and that second run begins at the intro because the first-start steps are already done. Screens
 * splits the output into the dumps printed by each screen command, and the assertions read these
 * dumps, the saved files, and the output's sound, url and scene lines.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class MainMenuTests
    {
        /// <summary>A first start in English up to the main menu, the intro skipped and the hint closed.</summary>
        internal static readonly string[] ToMainMenu =
        {
            "wait 1", "click Toggle", "wait 0.5", "click Accept", "wait 1", "click English", "wait 1",
            "click Skip", "wait 1", "key Space", "wait 1", "click OK", "wait 1",
        };

        /// <summary>
        /// Puts ToMainMenu first, so the given commands start at the main menu after a first start.
        /// </summary>
        static List<string> Run(HostProcess host, params string[] commands) => host.Run(ToMainMenu.Concat(commands).ToArray());

        /// <summary>
        /// The folder names under Users, one per profile, sorted so the comparison doesn't depend
        /// on disk order.
        /// </summary>
        static string[] Profiles(HostProcess host) => Directory.GetDirectories(Path.Combine(host.DataDir, "Users")).Select(Path.GetFileName).OrderBy(n => n).ToArray();

        [Fact]
        public void ProfilesAreAddedSwitchedAndDeletedWithTheirMessages()
        {
            using var host = new HostProcess();
            // Four names are tried in turn: \b and Name are refused as invalid, default is refused
            // as taken, and Ana is added and becomes the player, as last_user.txt then shows.
            var output = Run(host,
                "click Profiles", "wait 1",
                "click Add Player", "wait 1", "type Name \\b", "click OK", "wait 1", "screen", "click OK", "wait 1",
                "click Add Player", "wait 1", "type Name Name", "click OK", "wait 1", "screen", "click OK", "wait 1",
                "click Add Player", "wait 1", "type Name default", "click OK", "wait 1", "screen", "click OK", "wait 1",
                "click Add Player", "wait 1", "type Name Ana", "click OK", "wait 1", "screen");

            var messages = output.Where(l => l.Contains("  Text  ")).Select(l => l.Trim()).ToList();
            Assert.Equal(new[]
            {
                "Text  \"Please type a valid name.\"",
                "Text  \"Please type a valid name.\"",
                "Text  \"There is already a player with this name. Please choose another name.\"",
            }, messages);
            Assert.Contains("    Player Name  \"Hello, Ana!\"", output);
            Assert.Equal(new[] { "Ana", "default" }, Profiles(host));
            Assert.Equal("Ana", host.Read("Internal/last_user.txt"));

            // Ana can't be deleted while it is the current player, so the run switches to default
            // and then deletes Ana after the Yes.
            output = host.Run("wait 1", "click Skip", "wait 1", "key Space", "wait 1", "click OK", "wait 1",
                "click Profiles", "wait 1", "click Ana/Delete", "wait 1", "screen", "click OK", "wait 1",
                "click default/Player", "wait 1",
                "click Profiles", "wait 1", "click Ana/Delete", "wait 1", "screen", "click Yes", "wait 1", "screen");

            Assert.Contains(output, l => l.Contains("\"You can't delete the player who is playing now."));
            Assert.Contains(output, l => l.Contains("\"Do you really want to delete this player?\\nAna\""));
            Assert.Equal(new[] { "default" }, Profiles(host));
            Assert.Equal("default", host.Read("Internal/last_user.txt"));
            Assert.Contains("    Player Name  \"Hello, default!\"", output);
            // Only one player item is left in the final dump.
            Assert.Single(Screens(output).Last(), l => l.Trim().StartsWith("Player Item(Clone)"));
        }

        [Fact]
        public void OptionsChangeTheProfileAreSavedOnCloseAndSeenAfterARestart()
        {
            using var host = new HostProcess();
            // Clicking Options a second time closes the menu, which saves the profile that is read
            // next.
            Run(host,
                "click Options", "wait 1",
                "send OptionsMenuController.OnChangeMasterVolume 40",
                "send OptionsMenuController.OnChangeMetronomeVolume 10",
                "send OptionsMenuController.OnChangeDelay 47",
                "click Microphone", "click Rests Have Voices",
                "send OptionsMenuController.OnMicrophoneDropdownValueChange 1",
                "send OptionsMenuController.OnChangeDifficulty 2",
                "click Options", "wait 1");

            var profile = host.Read("Users/default/profile.json");
            Assert.Contains("\"MasterVolume\": 0.4,", profile);
            Assert.Contains("\"MetronomeVolume\": 0.2,", profile);        // held at the 20 minimum
            Assert.Contains("\"UseMicrophone\": true,", profile);
            Assert.Contains("\"SoundDelay\": -0.12,", profile);          // the microphone's delay swapped in
            Assert.Contains("\"SoundDelay2\": 0.04,", profile);          // 47 ms kept as 40
            Assert.Contains("\"RestsHaveVoices\": false", profile);
            Assert.Contains("\"SelectedMicrophone\": \"Stand-in Microphone\",", profile);
            Assert.Contains("\"Difficulty\": \"Hard\",", profile);

            // The second run dumps the saved options, then the menu in German, then the values
            // after Reset; Reset keeps the language but restores the volume, microphone and delay.
            var output = host.Run("wait 1", "click Skip", "wait 1", "key Space", "wait 1", "click OK", "wait 1",
                "click Options", "wait 1", "screen",
                "click Language", "wait 1", "click Deutsch", "wait 1", "screen",
                "click Reset", "wait 1", "click Yes", "wait 1", "screen", "click Options", "wait 1");

            var screens = Screens(output);
            Assert.Contains("    Master Volume  [value 40]", screens[0]);
            Assert.Contains("    Metronome Volume  [value 20]", screens[0]);
            Assert.Contains("    Instruments Volume  [value 0] [not interactable]", screens[0]);
            Assert.Contains("    Microphone  [on]", screens[0]);
            Assert.Contains("    delayValue  \"-120 ms\"", screens[0]);
            Assert.Contains("    difficultyValue  \"Hard\"", screens[0]);
            Assert.Contains("    Unlock Full Game", screens[0]);  // a free user's licence block
            Assert.Contains("    languageName  \"Deutsch\"", screens[1]);
            Assert.Contains("    difficultyValue  \"Schwer\"", screens[1]);
            Assert.Contains("    microphoneStateText  \"An\"", screens[1]);
            Assert.Contains("    Master Volume  [value 100]", screens[2]);
            Assert.Contains("    Microphone  [off]", screens[2]);
            Assert.DoesNotContain(screens[2], l => l.Contains("WarningVolume"));

            profile = host.Read("Users/default/profile.json");
            Assert.Contains("\"LanguageZone\": \"german\",", profile);
            Assert.Contains("\"MasterVolume\": 1.0,", profile);
            Assert.Contains("\"SoundDelay\": 0.0,", profile);
        }

        [Fact]
        public void LinksOpenTheirAddressesWithTheGermanPublisherForAGermanProfile()
        {
            using var host = new HostProcess();
            // The publisher link follows the profile's language, English and then German after the
            // switch, while the website link has a single address.
            var output = Run(host, "click Links", "wait 1", "click Publisher", "click Website", "click Close", "wait 1",
                "click Options", "wait 1", "click Language", "wait 1", "click Deutsch", "wait 1", "click Options", "wait 1",
                "click Links", "wait 1", "click Publisher");

            Assert.Equal(new[]
            {
                "open url: https://www.music-apps.example/redirect/app-link/publisher-en",
                "open url: https://www.music-apps.example",
                "open url: https://www.music-apps.example/redirect/app-link/publisher-de",
            }, output.Where(l => l.StartsWith("open url")));
        }

        [Fact]
        public void CreditsScrollUntilTheirMusicEndsOrASkipKeyThenReturnToTheMenu()
        {
            using var host = new HostProcess();
            // Dumps are taken 2, 59 and 62 seconds into the credits: still on the credits at 59
            // and back at the menu by 62. A second visit leaves straight away on Escape.
            var output = Run(host, "click Credits", "wait 2", "screen", "wait 57", "screen", "wait 3", "screen",
                "click Credits", "wait 2", "key Escape", "wait 1", "screen");

            var screens = Screens(output);
            Assert.Equal("scene: Credits", screens[0][0]);
            Assert.Contains(screens[0], l => l.Contains("<size=80>Totem Rhythms</size>") && l.Contains("Programming"));
            Assert.Equal("scene: Credits", screens[1][0]);
            Assert.Equal("scene: Main Menu", screens[2][0]);
            Assert.Equal("scene: Main Menu", screens[3][0]);
            // Credits is loaded twice, once per visit.
            Assert.Equal(2, output.Count(l => l == "scene loaded: Credits"));
        }

        [Fact]
        public void TheBackKeyClosesTheTopmostMenuOrDialogAndWithNothingOpenAsksToExit()
        {
            using var host = new HostProcess();
            // Escape closes Profiles, then Options; with nothing open it brings up the exit
            // dialog, and a further press closes it; the last Escape asks again, and Yes quits.
            var output = Run(host, "click Exit", "wait 1", "click No", "wait 1",
                "click Profiles", "wait 1", "key Escape", "wait 1", "screen",
                "click Options", "wait 1", "key Escape", "wait 1", "screen",
                "key Escape", "wait 1", "screen", "key Escape", "wait 1", "screen",
                "key Escape", "wait 1", "click Yes", "wait 1", "screen");

            var screens = Screens(output);
            foreach (var i in new[] { 0, 1, 3 })
                Assert.DoesNotContain(screens[i], l => l.Contains("[dialog") || l == "  Players Menu" || l == "  Options Menu");
            Assert.Contains("ConfirmationDialog(Clone)  [dialog ConfirmationDialog]", screens[2]);
            Assert.Contains("  Text  \"Do you really want to leave Totem Rhythms?\"", screens[2]);
            Assert.Equal(4, screens.Count);  // the game quit before the last screen
            Assert.Equal("quit", output.Last());

            // Escape is the intro's skip key too: it skips the intro without asking, and then closes the hint.
            screens = Screens(host.Run("wait 1", "click Skip", "wait 1", "key Escape", "wait 1", "screen", "key Escape", "wait 1", "screen"));
            Assert.Equal(new[] { "InformationDialog(Clone)  [dialog InformationDialog]" }, screens[0].Where(l => l.Contains("[dialog")));
            Assert.DoesNotContain(screens[1], l => l.Contains("[dialog"));
        }

        [Fact]
        public void AFirstTimeStartGoesThroughTheStoryToLevelSelection()
        {
            using var host = new HostProcess();
            // On a first play, Start opens the story: Space moves on one section and LeftArrow
            // goes back one, so four Spaces from section 1 reach section 5, and one more goes to
            // the level selection.
            var output = Run(host, "click Start", "wait 1", "screen", "key Space", "wait 1", "screen", "key LeftArrow", "wait 1", "screen",
                "key Space", "key Space", "key Space", "key Space", "wait 1", "screen", "key Space", "wait 1");

            // Takes the single Section line from each dump.
            var sections = Screens(output).Select(s => s.Single(l => l.StartsWith("    Section ")).Trim()).ToArray();
            Assert.Equal(new[] { "Section 1", "Section 2", "Section 1", "Section 5" }, sections);
            Assert.Equal("scene loaded: Level Selection", output.Last(l => l.StartsWith("scene loaded")));

            // A later start is no longer a first one, so Start goes straight to the level
            // selection without loading a story scene.
            output = host.Run("wait 1", "click Skip", "wait 1", "key Space", "wait 1", "click OK", "wait 1",
                "click Start", "wait 1");
            Assert.Equal(new[] { "scene loaded: Startup", "scene loaded: Main Menu", "scene loaded: Level Selection" },
                output.Where(l => l.StartsWith("scene loaded")));
        }

        /// <summary>The lines of each `screen` in the output.</summary>
        static List<List<string>> Screens(List<string> output)
        {
            // A screen begins at each "scene: " line; "scene loaded" lines lack that prefix and
            // are skipped along with sound and quit lines, and any lines before the first dump are
            // dropped.
            var screens = new List<List<string>>();
            foreach (var line in output)
            {
                if (line.StartsWith("scene: ")) screens.Add(new List<string>());
                if (screens.Count > 0 && !line.StartsWith("scene loaded") && !line.StartsWith("sound:") && line != "quit") screens.Last().Add(line);
            }
            return screens;
        }
    }
}
