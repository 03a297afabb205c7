// The host's runner: starts the game as the Unity player would (RuntimeInitializeOnLoadMethod
// methods, the first scene of the table, frames of 1/60 s) and carries out a user's typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace Host
{
    public sealed class GameHost
    {
        public const float FrameLength = 1f / 60f;

        /// <summary>The game's scripts: Unity's Assembly-CSharp.</summary>
        public static readonly Assembly GameAssembly = Assembly.Load("Assembly-CSharp");

        readonly Action<string> output;

        public GameHost(Action<string> output = null)
        {
            this.output = output ?? Console.WriteLine;
        }

        public bool HasQuit => Player.HasQuit;

        public void Print(string line) => output(line);

        /// <summary>A fresh player: the game's initialize methods, then the first scene and its first frame.</summary>
        public void Start()
        {
            Player.Reset();
            Player.Output = output;
            Player.SceneBuilder = name => SceneTable.Build(name, this);
            Player.PrefabProvider = path => SceneTable.BuildPrefab(path, this);
            Player.RunInitializeMethods(GameAssembly, RuntimeInitializeLoadType.BeforeSceneLoad);
            UnityEngine.SceneManagement.SceneManager.Switch(SceneTable.SceneNames.First());
            Player.RunInitializeMethods(GameAssembly, RuntimeInitializeLoadType.AfterSceneLoad);
            Frame();
        }

        public void Frame() => Player.Frame(FrameLength);

        public void Wait(float seconds)
        {
            var frames = (int)Math.Ceiling(seconds / FrameLength - 1e-4);
            for (var i = 0; i < frames && !HasQuit; i++) Frame();
        }

        /// <summary>Carries out one typed command; '#' starts a comment.</summary>
        public void Execute(string line)
        {
            var hash = line.IndexOf('#');
            if (hash >= 0) line = line.Substring(0, hash);
            line = line.Trim();
            if (line.Length == 0) return;
            var parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            try
            {
                switch (parts[0])
                {
                    case "wait": Wait(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                    case "click": Click(rest); break;
                    case "drag": Drag(rest); break;
                    case "send": Send(rest); break;
                    case "key": Key(rest); break;
                    case "type": TypeText(rest); break;
                    case "resize": var size = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries); Screen.SetResolution(int.Parse(size[0]), int.Parse(size[1]), Screen.fullScreen); break;
                    case "screen": foreach (var l in ScreenPrinter.Lines()) Print(l); break;
                    case "quit": Application.Quit(); break;
                    default: Print("[host] unknown command: " + parts[0]); break;
                }
            }
            catch (HostException e)
            {
                Print("[host] " + e.Message);
            }
        }

        sealed class HostException : Exception
        {
            public HostException(string message) : base(message) { }
        }

        /// <summary>The active object with that name, or whose path ends in "A/B"; failing that, a part
        /// of the path may be the text that an object shows (a profile's name in a list). The newest
        /// root (a dialog over the scene) is searched first, as a player sees it on top. "NAME:N" is the
        /// Nth of several objects of that name or path, counted in the order that `screen` lists them.</summary>
        public static GameObject FindActive(string name)
        {
            var numbered = System.Text.RegularExpressions.Regex.Match(name, @"^(.+):(\d+)$");
            if (numbered.Success)
                return AllActive().Where(go => Matches(go, numbered.Groups[1].Value.Split('/'), false)).ElementAtOrDefault(int.Parse(numbered.Groups[2].Value) - 1);
            var path = name.Split('/');
            var topFirst = Player.RootObjects.Reverse().SelectMany(root => AllActive(root.transform)).ToList();
            foreach (var byText in new[] { false, true })
                foreach (var go in topFirst)
                    if (Matches(go, path, byText)) return go;
            return null;
        }

        static bool Matches(GameObject go, string[] path, bool byText)
        {
            var t = go.transform;
            var matches = true;
            for (var i = path.Length - 1; i >= 0 && matches; i--, t = t?.parent)
                matches = t != null && (t.name == path[i] || byText && Shows(t.gameObject, path[i]));
            return matches;
        }

        static bool Shows(GameObject go, string text)
            => go.GetComponent<TMPro.TMP_Text>()?.text == text || go.GetComponent<UnityEngine.UI.Text>()?.text == text;

        /// <summary>Active scene objects, depth first, children after their parent.</summary>
        public static IEnumerable<GameObject> AllActive() => Player.RootObjects.SelectMany(root => AllActive(root.transform)).ToList();

        static IEnumerable<GameObject> AllActive(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) yield break;
            yield return t.gameObject;
            foreach (Transform child in t)
                foreach (var go in AllActive(child)) yield return go;
        }

        GameObject Target(string name) => FindActive(name) ?? throw new HostException("no active object " + name);

        /// <summary>A user's click: the pointer goes down on the object, a frame passes, it comes up.</summary>
        void Click(string name)
        {
            var target = Target(name);
            var pointer = new UIPointer();
            Input.SetMousePosition(UIPointer.ScreenPoint(target));
            Input.Press(KeyCode.Mouse0);
            pointer.Down(target);
            Frame();
            Input.Release(KeyCode.Mouse0);
            pointer.Up();
            Frame();
        }

        /// <summary>A user's drag: press on the object, move to the target over frames, release.</summary>
        void Drag(string args)
        {
            var names = args.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (names.Length < 2) throw new HostException("drag NAME TARGET");
            var source = Target(names[0]);
            var target = Target(names[1]);
            var from = UIPointer.ScreenPoint(source);
            var to = UIPointer.ScreenPoint(target);
            var pointer = new UIPointer();
            Input.SetMousePosition(from);
            Input.Press(KeyCode.Mouse0);
            pointer.Down(source);
            Frame();
            const int steps = 10;
            for (var i = 1; i <= steps; i++)
            {
                var position = Vector2.Lerp(from, to, i / (float)steps);
                Input.SetMousePosition(position);
                if (i < steps) pointer.Move(position);
                else pointer.Move(position, target);
                Frame();
            }
            Input.Release(KeyCode.Mouse0);
            pointer.Up();
            Frame();
        }

        /// <summary>Calls a public method of the active component of that type, as the scene's wiring would.</summary>
        void Send(string args)
        {
            var parts = args.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            var dot = parts[0].LastIndexOf('.');
            if (dot < 0) throw new HostException("send TYPE.METHOD [ARG]");
            var typeName = parts[0].Substring(0, dot);
            var methodName = parts[0].Substring(dot + 1);
            var component = AllActive().SelectMany(go => go.GetComponents<Component>())
                .FirstOrDefault(c => c.GetType().Name == typeName && (!(c is Behaviour b) || b.enabled))
                ?? throw new HostException("no active " + typeName);
            var argCount = parts.Length > 1 ? 1 : 0;
            var method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == argCount)
                ?? throw new HostException($"{typeName} has no public {methodName} with {argCount} argument(s)");
            object[] values = null;
            if (argCount == 1)
            {
                var type = method.GetParameters()[0].ParameterType;
                values = new[] { type.IsEnum ? Enum.Parse(type, parts[1], true) : Convert.ChangeType(parts[1], type, CultureInfo.InvariantCulture) };
            }
            try
            {
                method.Invoke(component, values);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        /// <summary>The key goes down this frame and up the next, or after it is held for S seconds.</summary>
        void Key(string args)
        {
            var parts = args.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || !Enum.TryParse<KeyCode>(parts[0], true, out var key)) throw new HostException("no key " + args);
            Input.Press(key);
            Frame();
            if (parts.Length > 1) Wait(float.Parse(parts[1], CultureInfo.InvariantCulture));
            Input.Release(key);
            Frame();
        }

        /// <summary>Types the text into the input field, character by character.</summary>
        void TypeText(string args)
        {
            var parts = args.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            var target = Target(parts[0]);
            // The two characters \b in the text are the backspace key.
            var text = (parts.Length > 1 ? parts[1] : "").Replace("\\b", "\b");
            var field = target.GetComponentInChildren<TextInput>() ?? throw new HostException("no input field in " + parts[0]);
            field.TypeText(text);
            Frame();
        }
    }
}
