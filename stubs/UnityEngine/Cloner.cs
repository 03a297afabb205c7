// Stand-in for Instantiate's deep copy: a GameObject hierarchy is copied with every component's
// serialized fields; references into the copied hierarchy point at the copies, others stay.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine
{
    internal static class Cloner
    {
        /// <summary>Stand-in engine code: all its fields are copied, not only the serialized ones.</summary>
        static readonly HashSet<string> engineAssemblies = new HashSet<string> { "UnityEngine", "Unity.TextMeshPro", "DOTween" };

        static bool IsEngine(Type type) => engineAssemblies.Contains(type.Assembly.GetName().Name);

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceObject = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceObject == null) return CloneAsset(original);

            var map = new Dictionary<Object, Object>();
            Player.BeginLoad();
            try
            {
                var copy = CopyHierarchy(sourceObject, map);
                copy.name = sourceObject.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
                if (parent != null)
                {
                    if (worldPositionStays)
                    {
                        copy.transform.position = sourceObject.transform.position;
                        copy.transform.rotation = sourceObject.transform.rotation;
                    }
                    copy.transform.SetParent(parent, worldPositionStays);
                }
                return map[original];
            }
            finally
            {
                Player.EndLoad();
            }
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer, tag = source.tag };
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            foreach (var c in source.components.Where(c => !c.destroyed))
            {
                // A component that [RequireComponent] already added to the copy is reused.
                var target = c is Transform
                    ? (c is RectTransform ? copy.AddComponent<RectTransform>() : copy.transform)
                    : copy.components.FirstOrDefault(k => k.GetType() == c.GetType() && !map.ContainsValue(k)) ?? copy.AddComponent(c.GetType());
                map[c] = target;
            }
            foreach (var child in source.transform.children)
                CopyHierarchy(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyObjectFields(original, copy, new Dictionary<Object, Object>());
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            if (source is Transform st)
            {
                var tt = (Transform)target;
                tt.m_LocalRotation = st.m_LocalRotation;
                tt.m_LocalScale = st.m_LocalScale;
                if (st is RectTransform sr && tt is RectTransform tr)
                {
                    tr.m_AnchorMin = sr.m_AnchorMin;
                    tr.m_AnchorMax = sr.m_AnchorMax;
                    tr.m_SizeDelta = sr.m_SizeDelta;
                    tr.m_Pivot = sr.m_Pivot;
                    tr.m_AnchoredPosition = sr.m_AnchoredPosition;
                    tr.m_LocalPosition = sr.m_LocalPosition;
                }
                else tt.m_LocalPosition = st.m_LocalPosition;
                return;
            }
            CopyObjectFields(source, target, map);
        }

        static void CopyObjectFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (var type = source.GetType(); type != null && type != typeof(Component) && type != typeof(Object) && type != typeof(object); type = type.BaseType)
            {
                var engine = IsEngine(type);
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsCopied(field, engine)) continue;
                    field.SetValue(target, CopyValue(field.GetValue(source), field.GetValue(target), map, engine));
                }
            }
        }

        static bool IsCopied(FieldInfo field, bool engine)
        {
            if (field.IsNotSerialized || field.IsLiteral || typeof(Delegate).IsAssignableFrom(field.FieldType)) return false;
            // Backing fields of auto-properties in user types are never copied, not even with
            // [field: SerializeField], which Unity does serialize.
            if (field.Name.Contains("k__BackingField") && !engine) return false;
            if (engine) return true;
            if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) return false;
            return IsSerializable(field.FieldType);
        }

        static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsArray) return IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(type.GetGenericArguments()[0]);
            if (typeof(UnityEventBase).IsAssignableFrom(type)) return true;
            if (type.IsValueType) return IsEngine(type) || type.IsSerializable;
            // Generic serializable classes are left out here, while Unity also serializes fields
            // of such types.
            return type.IsSerializable && !type.IsGenericType && !typeof(IEnumerable).IsAssignableFrom(type);
        }

        static object CopyValue(object value, object existing, Dictionary<Object, Object> map, bool engine)
        {
            switch (value)
            {
                // A null field stays null in the copy; Unity's serializer would give a field of a
                // user [Serializable] class a new default instance instead.
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _:
                    return value;
                case UnityEventBase e:
                    // The copy's wiring comes from the original; listeners its own constructor added stay.
                    var copiedEvent = e.CloneWithPersistentCalls(map);
                    if (existing is UnityEventBase own) copiedEvent.listeners.AddRange(own.listeners);
                    return copiedEvent;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), null, map, engine), i);
                    return copy;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum) return value;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(CopyValue(item, null, map, engine));
                return list;
            }
            if (type.IsValueType) return value;
            if (value is IDictionary dictionary && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var d = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary) d[entry.Key] = CopyValue(entry.Value, null, map, engine);
                return d;
            }
            if (engine && !type.IsSerializable) return existing ?? value;
            var instance = existing != null && existing.GetType() == type ? existing : Activator.CreateInstance(type, true);
            CopyObjectFields(value, instance, map);
            return instance;
        }
    }
}
