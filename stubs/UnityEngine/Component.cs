// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: the component side of the
// object model, with coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] GameObject owner;
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool enableSent;

        public GameObject gameObject
        {
            get => owner;
            internal set => owner = value;
        }

        public Transform transform => owner?.transform;

        public override string name
        {
            get => owner?.name ?? "";
            set { if (owner != null) owner.name = value; }
        }

        public bool CompareTag(string tag) => owner.CompareTag(tag);

        public T GetComponent<T>() => owner.GetComponent<T>();

        public T[] GetComponents<T>() => owner.GetComponents<T>();

        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();

        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();

        internal void SendAwakeAndEnable()
        {
            if (!awoken)
            {
                awoken = true;
                Messages.Send(this, "Awake");
            }
            if (destroyed || !owner.activeInHierarchy) return;
            if (this is Behaviour b && b.enabled && !enableSent)
            {
                enableSent = true;
                Messages.Send(this, "OnEnable");
            }
        }

        internal void SendDisable()
        {
            if (!enableSent) return;
            enableSent = false;
            Messages.Send(this, "OnDisable");
        }

        internal void SendDestroy()
        {
            if (destroyed) return;
            if (awoken) Messages.Send(this, "OnDestroy");
            destroyed = true;
            if (this is Behaviour b) Player.Behaviours.Remove(b);
            if (this is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                Invokes.Cancel(mb);
            }
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        [NonSerialized] internal bool started;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (destroyed || gameObject == null || gameObject.isAsset || !awoken || !gameObject.activeInHierarchy) return;
                if (value && !enableSent)
                {
                    enableSent = true;
                    Messages.Send(this, "OnEnable");
                }
                else if (!value) SendDisable();
            }
        }

        public bool isActiveAndEnabled => isEnabled && !destroyed && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var method = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == (value == null ? 0 : 1))
                ?? GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(m => m.Name == methodName);
            if (method == null)
            {
                Debug.LogError($"Coroutine '{methodName}' couldn't be started!");
                return null;
            }
            var args = method.GetParameters().Length == 0 ? null : new[] { value };
            if (!(Messages.Invoke(this, method, args) is IEnumerator routine)) return null;
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, c => c.root == routine);

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, c => c == routine);

        public void StopCoroutine(string methodName) => Coroutines.Stop(this, c => c.methodName == methodName);

        public void StopAllCoroutines() => Coroutines.StopAll(this);

        public void Invoke(string methodName, float time) => Invokes.Add(this, methodName, time);

        /// <summary>
        /// Drops every pending Invoke of this behaviour; Unity also has CancelInvoke(string) for
        /// one method, InvokeRepeating and IsInvoking, which this stub does not provide.
        /// </summary>
        public void CancelInvoke() => Invokes.Cancel(this);
    }

    /// <summary>Invoke: methods called by name after a delay in game time.</summary>
    internal static class Invokes
    {
        class Entry
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public int minFrame;
        }

        static readonly List<Entry> entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float delay)
            => entries.Add(new Entry { owner = owner, method = method, time = Time.time + delay, minFrame = Time.frameCount + 1 });

        internal static void Cancel(MonoBehaviour owner) => entries.RemoveAll(e => e.owner == owner);

        internal static void Clear() => entries.Clear();

        internal static void Run()
        {
            foreach (var e in entries.Where(e => e.time <= Time.time && e.minFrame <= Time.frameCount).OrderBy(e => e.time).ToList())
            {
                if (!entries.Contains(e)) continue;
                entries.Remove(e);
                if (e.owner == null) continue;
                if (!e.owner.gameObject.activeInHierarchy) continue;
                var method = e.owner.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == e.method && m.GetParameters().Length == 0);
                if (method == null) Debug.LogError($"Trying to Invoke method: {e.owner.GetType().Name}.{e.method} couldn't be called.");
                else Messages.Invoke(e.owner, method, null);
            }
        }
    }
}
