using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Game.Tests
{
    /// <summary>
    /// Runs the host in a process of its own, as a player's launch would, on a data folder and a home
    /// folder of the test's; the game's static state starts fresh with each run.
    /// </summary>
    sealed class HostProcess : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

        public string DataDir => Path.Combine(Root, "data");

        public string Home => Path.Combine(Root, "home");

        /// <summary>The licence server's URL that the game is given (GAME_LICENSE_SERVER), if any.</summary>
        public string LicenseServer;

        public HostProcess()
        {
            Directory.CreateDirectory(DataDir);
            Directory.CreateDirectory(Home);
        }

        /// <summary>The output lines of one run of the typed commands, which ends with a quit.</summary>
        public List<string> Run(params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            start.ArgumentList.Add(typeof(Host.GameHost).Assembly.Location);
            start.Environment["GAME_DATA_DIR"] = DataDir;
            start.Environment["HOME"] = Home;
            start.Environment["GAME_SEED"] = "1";
            if (LicenseServer != null) start.Environment["GAME_LICENSE_SERVER"] = LicenseServer;
            using var process = Process.Start(start);
            process.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
            process.StandardInput.Close();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return new List<string>(output.Split('\n', StringSplitOptions.RemoveEmptyEntries));
        }

        public string Read(string path) => File.ReadAllText(Path.Combine(DataDir, path));

        public void Dispose() => Directory.Delete(Root, true);
    }
}
