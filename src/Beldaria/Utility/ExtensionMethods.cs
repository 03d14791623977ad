/*
 * Static extension helpers grouped by the type they extend: null-checked delegate calls,
 * dictionary and list access, JSON through Newtonsoft.Json, suffix trimming, and setters for Unity
 * transforms and vectors. Transform properties return Vector3 and Vector2 structs by value. So
 * each setter builds a whole new vector with one component replaced and assigns it back, since
 * changing a component of the returned copy would not reach the transform.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Beldaria.Utility
{
    // Invokes a delegate only when it has subscribers.
    public static class ActionExtensions
    {
        public static void SafeInvoke(this Action action)
        {
            // A null delegate means no handlers. With several handlers, one that throws stops the
            // rest, and the exception reaches the caller.
            if (action != null)
            {
                action();
            }
        }

        public static void SafeInvoke<T>(this Action<T> action, T param)
        {
            if (action != null)
            {
                action(param);
            }
        }

        public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 param1, T2 param2)
        {
            if (action != null)
            {
                action(param1, param2);
            }
        }

        public static void SafeInvoke<T1, T2, T3>(this Action<T1, T2, T3> action, T1 param1, T2 param2, T3 param3)
        {
            if (action != null)
            {
                action(param1, param2, param3);
            }
        }
    }

    public static class CollectionExtensionMethods
    {
        // The value for key, or the type's default when the key is missing.
        public static TValue GetIfExists<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
        {
            TValue value;
            // A stored default and a missing key look the same, e.g. 0 for int or null for a
            // class.
            return dictionary.TryGetValue(key, out value) ? value : default(TValue);
        }

        public static void AddOrReplace<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            // The indexer adds or overwrites, so a duplicate key never throws as Add would.
            dictionary[key] = value;
        }

        public static T GetRandomElement<T>(this IList<T> list)
        {
            // The int overload of Range excludes its max, giving 0..Count-1. An empty list yields
            // index 0, and the lookup throws.
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        // A readable list, e.g. [users, abc].
        public static string PrettyPrint<T>(this IEnumerable<T> items)
        {
            // Each item is written with its ToString, and an empty sequence gives [].
            return "[" + string.Join(", ", items) + "]";
        }
    }

    public static class StringExtensionMethods
    {
        public static T FromJson<T>(this string json)
        {
            // Default serializer settings, so T has to match the JSON's shape without embedded
            // type names.
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static string ToJson(this object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static string RemoveSuffix(this string text, string suffix)
        {
            return text.EndsWith(suffix) ? text.Substring(0, text.Length - suffix.Length) : text;
        }

        public static string RemoveCloneSuffix(this string text)
        {
            // Unity's Instantiate names copies Name(Clone). Only one suffix goes, so
            // Coin(Clone)(Clone) becomes Coin(Clone).
            return text.RemoveSuffix("(Clone)");
        }
    }

    public static class EngineExtensionMethods
    {
        public static T GetOrAdd<T>(this GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            // Unity's overloaded != treats a destroyed component as null, which ?? would not.
            return component != null ? component : gameObject.AddComponent<T>();
        }

        public static void SetLayerRecursively(this GameObject gameObject, int layer)
        {
            gameObject.layer = layer;
            // Enumerating a Transform yields its direct children, and the recursion reaches every
            // descendant.
            foreach (Transform child in gameObject.transform)
            {
                child.gameObject.SetLayerRecursively(layer);
            }
        }

        public static void SetPosX(this Transform transform, float x)
        {
            transform.position = transform.position.SetX(x);
        }

        public static void SetPosY(this Transform transform, float y)
        {
            transform.position = transform.position.SetY(y);
        }

        public static void SetPosZ(this Transform transform, float z)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, z);
        }

        public static void SetPosXY(this Transform transform, Vector2 xy)
        {
            transform.position = new Vector3(xy.x, xy.y, transform.position.z);
        }

        public static void SetLocalPosX(this Transform transform, float x)
        {
            transform.localPosition = transform.localPosition.SetX(x);
        }

        public static void SetLocalPosXY(this Transform transform, Vector2 xy)
        {
            transform.SetLocalPosXY(xy.x, xy.y);
        }

        public static void SetLocalPosXY(this Transform transform, float x, float y)
        {
            transform.localPosition = new Vector3(x, y, transform.localPosition.z);
        }

        public static void SetLocalScaleX(this Transform transform, float x)
        {
            transform.localScale = transform.localScale.SetX(x);
        }

        public static void SetLocalScaleY(this Transform transform, float y)
        {
            transform.localScale = transform.localScale.SetY(y);
        }

        public static void SetAnchoredPosX(this RectTransform transform, float x)
        {
            transform.anchoredPosition = new Vector2(x, transform.anchoredPosition.y);
        }

        public static void SetAnchoredPosY(this RectTransform transform, float y)
        {
            transform.anchoredPosition = transform.anchoredPosition.SetY(y);
        }

        public static Vector3 SetX(this Vector3 vector, float x)
        {
            return new Vector3(x, vector.y, vector.z);
        }

        public static Vector3 SetY(this Vector3 vector, float y)
        {
            return new Vector3(vector.x, y, vector.z);
        }

        public static Vector2 SetY(this Vector2 vector, float y)
        {
            return new Vector2(vector.x, y);
        }

        // 1 for zero and positive values, -1 for negative ones (as Mathf.Sign).
        public static float Sign(this float value)
        {
            // -0f compares equal to 0f, so it also gives 1.
            return value >= 0f ? 1f : -1f;
        }
    }
}
