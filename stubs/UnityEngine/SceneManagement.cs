// Stand-in for UnityEngine.SceneManagement: scenes are built by the host's scene table at the end
// of the frame in which they are loaded; every root object not kept by DontDestroyOnLoad goes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public struct Scene : IEquatable<Scene>
    {
        internal Scene(string name, int handle)
        {
            this.name = name;
            this.handle = handle;
        }

        public string name { get; }
        public int handle { get; }

        public bool IsValid() => handle != 0;

        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static Scene active;
        static int nextHandle = 1;
        static string requested;
        static AsyncOperation requestOperation;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        /// <summary>
        /// The mode is ignored, so an additive load still unloads the active scene's unkept root
        /// objects at the end of the frame, unlike Unity, which keeps the open scenes.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Request(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Request(sceneName);
            // Progress stays at 0.9 until the switch at the end of the frame completes the
            // operation.
            return requestOperation = new AsyncOperation { progress = 0.9f };
        }

        static void Request(string sceneName)
        {
            requested = sceneName;
            requestOperation = null;
        }

        internal static void SwitchIfRequested()
        {
            if (requested == null || (requestOperation != null && !requestOperation.allowSceneActivation)) return;
            var name = requested;
            var operation = requestOperation;
            requested = null;
            requestOperation = null;
            Switch(name);
            operation?.Complete();
        }

        /// <summary>Unloads the active scene and builds the named one now (the host's first scene).</summary>
        public static void Switch(string name)
        {
            var old = active;
            if (old.IsValid())
            {
                foreach (var root in Player.RootObjects.Where(go => !go.persistent).ToList()) Object.DestroyObject(root);
            }
            active = new Scene(name, nextHandle++);
            Player.Log("scene loaded: " + name);
            Player.BeginLoad();
            bool known;
            try
            {
                known = Player.SceneBuilder?.Invoke(name) ?? false;
            }
            finally
            {
                Player.EndLoad();
            }
            if (!known) Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
            activeSceneChanged?.Invoke(old, active);
        }

        internal static void Reset()
        {
            active = default;
            requested = null;
            requestOperation = null;
            sceneLoaded = null;
            activeSceneChanged = null;
        }
    }
}
