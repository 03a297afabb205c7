// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners and
// persistent calls (the wiring a scene or prefab holds, which Instantiate copies and retargets).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>
    /// Unlike Unity's UnityEventBase, this one has no RemoveAllListeners, GetPersistentEventCount
    /// or SetPersistentListenerState, and there is no UnityEvent&lt;T0, T1&gt; to go with
    /// UnityAction&lt;T0, T1&gt;.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>A call wired in the scene: a method of a target object, with an optional fixed argument.</summary>
        internal sealed class PersistentCall
        {
            public Object target;
            public string method;
            public object argument;
            public bool hasArgument;
        }

        [NonSerialized] internal List<PersistentCall> persistentCalls = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> listeners = new List<Delegate>();

        /// <summary>Wires a method of the target as the scene would (Unity's persistent listener).</summary>
        public void AddPersistentCall(Object target, string methodName)
            => persistentCalls.Add(new PersistentCall { target = target, method = methodName });

        /// <summary>Wires a method of the target with a fixed argument, as the scene would.</summary>
        public void AddPersistentCall(Object target, string methodName, object argument)
            => persistentCalls.Add(new PersistentCall { target = target, method = methodName, argument = argument, hasArgument = true });

        internal UnityEventBase CloneWithPersistentCalls(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.listeners = new List<Delegate>();
            copy.persistentCalls = persistentCalls.Select(c => new PersistentCall
            {
                target = c.target != null && map.TryGetValue(c.target, out var t) ? t : c.target,
                method = c.method,
                argument = c.argument is Object o && map.TryGetValue(o, out var a) ? a : c.argument,
                hasArgument = c.hasArgument,
            }).ToList();
            return copy;
        }

        protected void AddDelegate(Delegate d)
        {
            if (d != null) listeners.Add(d);
        }

        protected void RemoveDelegate(Delegate d) => listeners.Remove(d);

        protected void InvokeAll(params object[] args)
        {
            foreach (var call in persistentCalls.ToList())
            {
                if (call.target == null) continue;
                var callArgs = call.hasArgument ? new[] { call.argument } : args;
                var method = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == call.method && m.GetParameters().Length == callArgs.Length)
                    ?? call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == call.method && m.GetParameters().Length == 0);
                if (method == null)
                {
                    Debug.LogError($"Persistent call {call.target.GetType().Name}.{call.method} not found");
                    continue;
                }
                if (method.GetParameters().Length == 0) callArgs = null;
                else if (callArgs.Length == 1 && callArgs[0] != null && !method.GetParameters()[0].ParameterType.IsInstanceOfType(callArgs[0]))
                    callArgs = new[] { Convert.ChangeType(callArgs[0], method.GetParameters()[0].ParameterType) };
                Messages.Invoke(call.target, method, callArgs);
            }
            foreach (var d in listeners.ToList())
            {
                try
                {
                    d.DynamicInvoke(args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call);

        public void RemoveListener(UnityAction call) => RemoveDelegate(call);

        public void Invoke() => InvokeAll();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        /// <summary>
        /// This UnityEvent&lt;T0&gt; has no RemoveListener, which Unity's UnityEvent&lt;T0&gt;
        /// provides.
        /// </summary>
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);

        public void Invoke(T0 arg0) => InvokeAll(arg0);
    }
}
