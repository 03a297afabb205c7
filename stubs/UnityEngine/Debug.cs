// Stand-in for UnityEngine.Debug: every log line goes to the stand-in player's output.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Player.Log("[log] " + message);

        public static void LogWarning(object message) => Player.Log("[warning] " + message);

        public static void LogError(object message) => Player.Log("[error] " + message);

        public static void LogException(Exception exception) => Player.Log("[exception] " + exception);
    }
}
