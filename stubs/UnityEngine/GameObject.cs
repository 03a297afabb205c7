// Stand-in for UnityEngine.GameObject: active state, layer, tag, components and their
// Awake / OnEnable / OnDisable / OnDestroy messages, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool isAsset;
        [NonSerialized] internal bool persistent;
        bool active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = Assets.Creating;
            if (!isAsset) Player.SceneObjects.Add(this);
            AddComponent(typeof(Transform));
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        /// <summary>
        /// Any int is accepted here, while Unity logs an error for a layer outside 0 to 31 and does
        /// not set it.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is stored as the tag here, while Unity throws for a tag that is not defined
        /// in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => active;

        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (active == value) return;
            var wasActive = activeInHierarchy;
            active = value;
            var isActive = activeInHierarchy;
            if (wasActive != isActive && !isAsset) transform.HierarchyActiveChanged(isActive);
        }

        internal void ActiveChanged(bool isActive)
        {
            foreach (var c in components.ToList())
            {
                if (c.destroyed) continue;
                if (isActive) Player.Awaken(c);
                else
                {
                    c.SendDisable();
                    if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                }
            }
        }

        // Components

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) && components.Count > 0 && !(components[0] is RectTransform))
            {
                // A RectTransform replaces the plain Transform, keeping its place in the hierarchy.
                var old = (Transform)components[0];
                var rect = new RectTransform { gameObject = this };
                rect.TakeOver(old);
                components[0] = rect;
                return rect;
            }
            if (typeof(Transform).IsAssignableFrom(componentType) && components.Count > 0)
                return components[0];
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            components.Add(component);
            if (component is Behaviour behaviour && !isAsset) Player.Behaviours.Add(behaviour);
            foreach (var required in componentType.GetCustomAttributes<RequireComponent>(true))
                if (required.m_Type0 != null && GetComponent(required.m_Type0) == null) AddComponent(required.m_Type0);
            if (!isAsset && activeInHierarchy) Player.Awaken(component);
            return component;
        }

        internal void RemoveComponent(Component c)
        {
            if (c.destroyed) return;
            c.SendDisable();
            c.SendDestroy();
            components.Remove(c);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        public Component GetComponent(string type) => components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();

        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var found = new List<Component>();
            Collect(transform, type, includeInactive, found);
            return found.ToArray();
        }

        static void Collect(Transform t, Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            found.AddRange(t.gameObject.components.Where(c => !c.destroyed && type.IsInstanceOfType(c)));
            foreach (var child in t.children.ToList()) Collect(child, type, includeInactive, found);
        }

        public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    found.AddRange(t.gameObject.GetComponents<T>());
            return found.ToArray();
        }

        // Messages

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            var received = false;
            foreach (var c in components.OfType<MonoBehaviour>().ToList())
            {
                var method = FindMessage(c.GetType(), methodName, value);
                if (method == null) continue;
                received = true;
                Messages.Invoke(c, method, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        static MethodInfo FindMessage(Type type, string name, object value)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name).ToList();
                var match = candidates.FirstOrDefault(m => m.GetParameters().Length == 1 && (value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                    ?? candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
                if (match != null) return match;
            }
            return null;
        }

        internal void DestroyHierarchy()
        {
            if (destroyed) return;
            var wasActive = activeInHierarchy;
            foreach (var child in transform.children.ToList()) child.gameObject.DestroyHierarchy();
            foreach (var c in components.ToList())
            {
                if (wasActive) c.SendDisable();
                c.SendDestroy();
            }
            transform.DetachFromParent();
            destroyed = true;
            Player.SceneObjects.Remove(this);
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
