// Stand-in for UnityEngine.Resources and the assets it loads: text assets from the game's
// Resources folder, prefabs from the host's table, and a blank placeholder for every other asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            var key = (path, systemTypeInstance);
            if (loaded.TryGetValue(key, out var asset) && asset != null) return asset;
            asset = Create(path, systemTypeInstance);
            if (asset != null) loaded[key] = asset;
            return asset;
        }

        internal static void Clear() => loaded.Clear();

        static Object Create(string path, Type type)
        {
            var name = Path.GetFileName(path);
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                var file = FindText(path);
                if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = name };
                if (type == typeof(TextAsset)) return null;
            }
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                var prefab = Assets.Build(() => Player.PrefabProvider?.Invoke(path));
                if (prefab != null || type == typeof(GameObject)) return prefab;
            }
            if (typeof(Component).IsAssignableFrom(type))
                return ((GameObject)Load(path, typeof(GameObject)))?.GetComponent(type);
            if (type == typeof(Object)) return null;
            // An asset type not handled above gets a blank placeholder even when nothing is at the
            // path, whereas Unity's Resources.Load gives null for a missing asset.
            return Assets.Placeholder(type, name);
        }

        /// <summary>A file of the Resources folder whose path without extension is the given one.</summary>
        static string FindText(string path)
        {
            var dir = Path.Combine(Player.ResourcesRoot, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            var name = Path.GetFileName(path);
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta"));
        }
    }

    /// <summary>Asset creation: prefabs built outside any scene, and the blank placeholders.</summary>
    public static class Assets
    {
        static int creating;

        internal static bool Creating => creating > 0;

        /// <summary>Builds objects as assets: they belong to no scene and get no messages until
        /// Instantiate copies them into a scene.</summary>
        public static T Build<T>(Func<T> build)
        {
            creating++;
            try
            {
                return build();
            }
            finally
            {
                creating--;
            }
        }

        /// <summary>A blank asset of the given type named after its path.</summary>
        public static Object Placeholder(Type type, string name)
        {
            if (type == typeof(Sprite))
            {
                var sprite = Sprite.Create(new Texture2D(256, 256) { name = name }, new Rect(0, 0, 256, 256), new Vector2(0.5f, 0.5f), 100f);
                sprite.name = name;
                return sprite;
            }
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(256, 256) { name = name };
            if (type == typeof(AudioClip)) return AudioClip.Create(name, 44100, 1, 44100, false);
            if (type == typeof(Material)) return new Material((Shader)null) { name = name };
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var so = ScriptableObject.CreateInstance(type);
                so.name = name;
                return so;
            }
            if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract) return null;
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this("") { }

        public TextAsset(string text) => data = Encoding.UTF8.GetBytes(text);

        internal TextAsset(byte[] bytes) => data = bytes;

        public string text
        {
            get
            {
                var s = Encoding.UTF8.GetString(data);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public byte[] bytes => data;

        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            StandIn.Messages.SendPlain(so, "Awake");
            StandIn.Messages.SendPlain(so, "OnEnable");
            return so;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            isDone = true;
            progress = 1f;
            completed?.Invoke(this);
        }
    }
}
