// Stand-in for UnityEngine.Application and Screen: data folder from the setting GAME_DATA_DIR,
// URLs logged, Quit ends the host; a 1920x1080 screen, which SetResolution resizes.
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Application
    {
        static string dataPath;

        /// <summary>GAME_DATA_DIR, or a folder in the user's local application data.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    var setting = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                    dataPath = string.IsNullOrEmpty(setting)
                        ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "StandInPlayer")
                        : Path.GetFullPath(setting);
                    Directory.CreateDirectory(dataPath);
                }
                return dataPath;
            }
        }

        /// <summary>Forgets the data folder so that the next read takes GAME_DATA_DIR again.</summary>
        internal static void Reset() => dataPath = null;

        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url) => Player.Log("open url: " + url);

        public static void Quit() => Player.Quit();
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 },
        };

        /// <summary>The screen takes the size given; ScreenManager sees the change on its next Update.</summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }
}
