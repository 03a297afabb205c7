// Stand-in for the Unity player loop. Unity is not on these machines: the host drives this
// headless player one frame at a time and supplies the scenes and prefabs that Unity would load.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    /// <summary>The headless player: frame loop, message dispatch and the host's hooks.</summary>
    public static class Player
    {
        /// <summary>Builds the named scene's objects; false when the table has no such scene.</summary>
        public static Func<string, bool> SceneBuilder;

        /// <summary>Builds the prefab at a Resources path (as an asset), or null.</summary>
        public static Func<string, GameObject> PrefabProvider;

        /// <summary>Folder of the text assets that Resources.Load reads.</summary>
        public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Where log lines, played sounds and opened URLs are written.</summary>
        public static Action<string> Output = Console.WriteLine;

        /// <summary>Raised every frame after Update and before the coroutines resume (tweens, audio
        /// and UI advance here), with the scaled and unscaled delta. Reset keeps its subscribers.</summary>
        public static event Action<float, float> Tick;

        public static bool HasQuit { get; private set; }

        internal static readonly List<GameObject> SceneObjects = new List<GameObject>();
        internal static readonly List<Behaviour> Behaviours = new List<Behaviour>();
        static readonly List<Component> pendingAwake = new List<Component>();
        static int loading;
        static readonly List<(Object target, float time)> destroyQueue = new List<(Object, float)>();

        /// <summary>Starts a batch of object creation (a scene or a prefab) whose Awake and OnEnable
        /// wait until <see cref="EndLoad"/>, as Unity does while it deserializes a scene.</summary>
        public static void BeginLoad() => loading++;

        public static void EndLoad()
        {
            if (--loading > 0) return;
            // In the scripts' execution order, then in creation order.
            var batch = pendingAwake.OrderBy(c => (Attribute.GetCustomAttribute(c.GetType(), typeof(DefaultExecutionOrder)) as DefaultExecutionOrder)?.order ?? 0).ToList();
            pendingAwake.Clear();
            foreach (var c in batch)
                if (!c.destroyed && !c.gameObject.isAsset && c.gameObject.activeInHierarchy)
                    c.SendAwakeAndEnable();
        }

        /// <summary>Awake and OnEnable now, or at EndLoad while a batch is loading.</summary>
        internal static void Awaken(Component c)
        {
            if (loading > 0) pendingAwake.Add(c);
            else c.SendAwakeAndEnable();
        }

        /// <summary>Resets the player to a fresh start (used between tests).</summary>
        public static void Reset()
        {
            foreach (var go in SceneObjects.ToList()) if (go.transform.parent == null) Object.DestroyObject(go);
            SceneObjects.Clear();
            Behaviours.Clear();
            pendingAwake.Clear();
            destroyQueue.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Application.Reset();
            Random.Reset();
            loading = 0;
            HasQuit = false;
            Time.Reset();
            Input.Reset();
            Resources.Clear();
            SceneManager.Reset();
            ResetHooks?.Invoke();
        }

        /// <summary>Other stand-in assemblies clear their static state here on Reset.</summary>
        public static event Action ResetHooks;

        /// <summary>Runs the [RuntimeInitializeOnLoadMethod] methods of an assembly of the given kind.</summary>
        public static void RunInitializeMethods(Assembly assembly, RuntimeInitializeLoadType when)
        {
            foreach (var type in assembly.GetTypes())
                foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var attribute = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (attribute != null && attribute.loadType == when)
                        Messages.Invoke(null, m, null);
                }
        }

        /// <summary>Advances the player by one frame of the given length in seconds.</summary>
        public static void Frame(float seconds)
        {
            Time.Advance(seconds);
            // Start for every behaviour that has not started yet, before its first Update.
            for (var round = 0; round < 10; round++)
            {
                var starting = Behaviours.Where(b => !b.started && b.awoken && b.isActiveAndEnabled).ToList();
                if (starting.Count == 0) break;
                foreach (var b in starting)
                {
                    if (b.started || !b.isActiveAndEnabled) continue;
                    b.started = true;
                    var result = Messages.Send(b, "Start");
                    if (result is System.Collections.IEnumerator routine && b is MonoBehaviour mb)
                        mb.StartCoroutine(routine);
                }
            }
            foreach (var b in Behaviours.ToList())
                if (b.started && b.isActiveAndEnabled) Messages.Send(b, "Update");
            Tick?.Invoke(Time.deltaTime, Time.unscaledDeltaTime);
            Coroutines.Run(CoroutinePhase.Update);
            Invokes.Run();
            Animator.AdvanceAll(Time.deltaTime);
            Animation.AdvanceAll(Time.deltaTime);
            foreach (var b in Behaviours.ToList())
                if (b.started && b.isActiveAndEnabled) Messages.Send(b, "LateUpdate");
            Coroutines.Run(CoroutinePhase.EndOfFrame);
            RunDestroyQueue();
            SceneManager.SwitchIfRequested();
            Input.EndFrame();
        }

        internal static void QueueDestroy(Object target, float delay)
        {
            destroyQueue.Add((target, Time.time + delay));
        }

        static void RunDestroyQueue()
        {
            var due = destroyQueue.Where(d => d.time <= Time.time).ToList();
            destroyQueue.RemoveAll(d => d.time <= Time.time);
            foreach (var d in due)
                if (d.target != null) Object.DestroyObject(d.target);
        }

        internal static void Quit()
        {
            if (HasQuit) return;
            HasQuit = true;
            Output("quit");
        }

        internal static void Log(string line) => Output?.Invoke(line);

        /// <summary>The active scene objects without a parent, in creation order.</summary>
        public static IEnumerable<GameObject> RootObjects => SceneObjects.Where(go => go.transform.parent == null).ToList();
    }

    /// <summary>Calls Unity's messages (Awake, Start, Update...) by reflection, public or private.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethod);
                if (found != null) break;
            }
            return cache[(type, name)] = found;
        }

        internal static object Send(Component target, string name) => SendPlain(target, name);

        internal static object SendPlain(object target, string name)
        {
            var method = Find(target.GetType(), name);
            return method == null ? null : Invoke(target, method, null);
        }

        /// <summary>Calls a method and logs what it throws, as the Unity player does.</summary>
        internal static object Invoke(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }
}
