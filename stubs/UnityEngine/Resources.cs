// Stand-in for the Unity engine: Resources.Load from Assets/Resources, with blank placeholders for absent art assets and prefabs; an absent data asset is null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            string baseName = Path.Combine(Application.dataPath, "Resources", path);
            string shortName = path.Substring(path.LastIndexOf('/') + 1);
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                if (cache.TryGetValue(path, out var cached) && type.IsInstanceOfType(cached)) return cached;
                // A data asset that isn't there loads as null, as in Unity.
                if (!File.Exists(baseName + ".json")) return null;
                var so = ScriptableObject.CreateInstance(type);
                so.name = shortName;
                JsonConvert.PopulateObject(File.ReadAllText(baseName + ".json"), so, JsonSettings);
                FillPlaceholders(so, null, 1);
                return cache[path] = so;
            }
            if (type == typeof(Object) || typeof(TextAsset).IsAssignableFrom(type))
            {
                var file = new[] { ".txt", ".json", ".bytes" }.Select(e => baseName + e).FirstOrDefault(File.Exists);
                if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = shortName };
                if (type != typeof(Object)) return null;
            }
            // An asset missing from Resources gives a blank placeholder and a warning here: a
            // hidden template GameObject for objects and components, or a new instance of an art
            // type. Unity's Resources.Load returns null instead.
            if (!cache.TryGetValue(path, out var asset))
            {
                bool hasSettings = File.Exists(baseName + ".json");
                if (!hasSettings) Debug.LogWarning("Resources.Load: no asset at '" + path + "'; a blank placeholder stands in");
                asset = typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || type == typeof(Object)
                    ? Template(shortName)
                    : Art(type, shortName);
                cache[path] = asset;
                // A prefab's settings may ship as <path>.json, fields by name, as a ScriptableObject's do.
                if (hasSettings && asset is GameObject template && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                    JsonConvert.PopulateObject(File.ReadAllText(baseName + ".json"), template.GetComponent(type), JsonSettings);
            }
            if (type.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) return go.GetComponent(type);
            return null;
        }

        static GameObject Template(string name)
        {
            var go = new GameObject(name, true) { placeholder = true };
            go.activeSelfField = false;
            go.ownScene = EngineHost.AssetScene;
            return go;
        }

        static Object Art(Type type, string name)
        {
            if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var art = (Object)Activator.CreateInstance(type, true);
            art.name = name;
            return art;
        }

        internal static void FillPlaceholders(object owner, GameObject host, int depth)
        {
            foreach (var f in Serializer.Fields(owner.GetType()))
            {
                var ft = f.FieldType;
                if (!typeof(Object).IsAssignableFrom(ft) || ft.IsAbstract || !Serializer.IsSerialized(f) || (Object)f.GetValue(owner) != null) continue;
                Object value;
                if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
                {
                    GameObject holder;
                    if (host != null)
                    {
                        holder = new GameObject(f.Name, true);
                        holder.transform.SetParent(host.transform, false);
                    }
                    else holder = Template(f.Name);
                    if (ft == typeof(GameObject)) value = holder;
                    else
                    {
                        var c = holder.AddComponent(ft);
                        if (depth < 3) FillPlaceholders(c, holder, depth + 1);
                        value = c;
                    }
                }
                else if (typeof(ScriptableObject).IsAssignableFrom(ft)) value = ScriptableObject.CreateInstance(ft);
                else value = Art(ft, f.Name);
                f.SetValue(owner, value);
            }
        }

        static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Error = (sender, e) => e.ErrorContext.Handled = true
        };

        sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                Serializer.Fields(objectType).Where(f => Serializer.IsSerialized(f) && !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }
    }
}
