// Stand-in for the Unity engine: the serializer's part (filling serialized fields, deep-copying for Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serializer
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static bool IsEngine(Type t) => t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal);

        internal static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                   && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(Declared))
                    yield return f;
        }

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && SerializableType(f.FieldType, 0);

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        internal static bool IsUnityEvent(Type t)
        {
            for (; t != null; t = t.BaseType)
                if (t.Name == "UnityEventBase" && t.Namespace == "UnityEngine.Events") return true;
            return false;
        }

        internal static bool SerializableType(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (depth > 0 && (t.IsArray || IsList(t))) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType(), depth + 1);
            if (IsList(t)) return SerializableType(t.GetGenericArguments()[0], depth + 1);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsGenericTypeDefinition) return false;
            if (IsEngine(t)) return true;
            if (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract;
        }

        internal static object NewInstance(Type t)
        {
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static void Fill(object obj, int depth)
        {
            // Nesting deeper than 7 levels is left unfilled here, while Unity's serializer goes to
            // a depth limit of 10.
            if (depth > 7) return;
            foreach (var f in Fields(obj.GetType()))
            {
                if (!IsSerialized(f)) continue;
                var ft = f.FieldType;
                if (typeof(Object).IsAssignableFrom(ft) || ft.IsValueType) continue;
                var value = f.GetValue(obj);
                if (value == null)
                {
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (!ft.IsAbstract) value = NewInstance(ft);
                    f.SetValue(obj, value);
                    if (value != null && !IsEngine(ft) && !IsList(ft) && !ft.IsArray && ft != typeof(string)) Fill(value, depth + 1);
                }
            }
        }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            var source = original as GameObject ?? (original as Component)?.go;
            if (source == null)
            {
                var copy = (Object)Serializer.NewInstance(original.GetType());
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject root;
            EngineHost.suppress++;
            try
            {
                root = CloneTree(source, map);
                root.activeSelfField = false;
                root.name = source.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c && !(c is Transform))
                    {
                        CopyFields(c, pair.Value, map, 0);
                        Serializer.Fill(pair.Value, 0);
                    }
                var t = root.transform;
                if (parent != null) t.SetParent(parent, worldPositionStays);
                if (position.HasValue)
                {
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
                // A clone of a root object from the asset scene, such as a Resources placeholder,
                // always starts active. Unity gives a clone the active state of its original, even
                // when that original is an inactive prefab.
                bool asset = source.transform.parentField == null && source.ownScene == EngineHost.AssetScene;
                root.activeSelfField = source.activeSelfField || asset;
            }
            finally
            {
                EngineHost.suppress--;
            }
            if (EngineHost.suppress == 0 && root.activeInHierarchy) EngineHost.ActivationChanged(root, true);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var st = source.transform;
            var clone = new GameObject(source.name, st is RectTransform);
            var ct = clone.transform;
            clone.layer = source.layer;
            clone.tag = source.tag;
            clone.placeholder = source.placeholder;
            clone.activeSelfField = source.activeSelfField;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            if (st is RectTransform sr && ct is RectTransform cr)
            {
                cr.anchorMin = sr.anchorMin;
                cr.anchorMax = sr.anchorMax;
                cr.sizeDelta = sr.sizeDelta;
                cr.pivot = sr.pivot;
            }
            map[source] = clone;
            map[st] = ct;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Serializer.NewInstance(c.GetType());
                nc.go = clone;
                clone.components.Add(nc);
                if (c is Behaviour b) ((Behaviour)nc).enabledField = b.enabledField;
                if (nc is MonoBehaviour mb) EngineHost.Register(mb);
                map[c] = nc;
            }
            foreach (var child in st.children)
            {
                var cc = CloneTree(child.go, map).transform;
                cc.parentField = ct;
                ct.children.Add(cc);
            }
            return clone;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Serializer.Fields(source.GetType()))
            {
                if (f.IsStatic || f.IsLiteral || f.IsInitOnly) continue;
                bool engine = Serializer.IsEngine(f.DeclaringType);
                if (engine ? typeof(Delegate).IsAssignableFrom(f.FieldType) : !Serializer.IsSerialized(f)) continue;
                f.SetValue(target, CopyValue(f.GetValue(source), map, depth, engine));
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth, bool engine)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal) return value;
            if (value is Delegate || depth > 10) return null;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1, engine), i);
                return copy;
            }
            if (Serializer.IsList(t))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)value) list.Add(CopyValue(e, map, depth + 1, engine));
                return list;
            }
            // A UnityEvent is replaced by an empty new instance, so no listeners set on the
            // original reach the copy. Unity copies an event's persistent listeners to the clone.
            if (Serializer.IsUnityEvent(t)) return Serializer.NewInstance(t);
            if (!Serializer.IsEngine(t) && !Serializer.SerializableType(t, 0)) return engine ? value : null;
            var target = t.IsValueType ? value : Serializer.NewInstance(t);
            CopyFields(value, target, map, depth + 1);
            return target;
        }
    }
}
