// Plain stand-in for Unity's Resources (UnityEngine): asset files
// shipped in a Resources folder beside the program (Resources/<path>.json, in place of Unity's asset files);
// Load gives null for any other path, as Unity does for an asset that is not in a Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        /// <summary>
        /// An asset file holds a ScriptableObject's fields ({"field": value}), or else a prefab:
        /// {"name", "active", "components": {"Type.FullName": {"field": value}}, "children": [..]}, where a
        /// reference field takes the path of an object in the prefab ("" the root, "Child/Grandchild").
        /// A prefab is built anew for each Load, as a new scene clears the objects.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (assets.TryGetValue(path, out var asset)) return asset;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            JsonElement json = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var so = (Object)Activator.CreateInstance(type, true);
                Fill(so, json, null);
                return assets[path] = so;
            }
            var fields = new List<(Component, JsonElement)>();
            GameObject prefab = Build(json, null, fields);
            foreach (var (component, values) in fields) Fill(component, values, prefab);
            return prefab;
        }

        static GameObject Build(JsonElement json, Transform parent, List<(Component, JsonElement)> fields)
        {
            var go = new GameObject(json.GetProperty("name").GetString()) { asset = parent == null };
            go.transform.SetParent(parent, false);
            if (json.TryGetProperty("active", out var active)) go.SetActiveSilently(active.GetBoolean());
            if (json.TryGetProperty("components", out var components))
                foreach (var c in components.EnumerateObject())
                    fields.Add((go.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(c.Name)).First(t => t != null)), c.Value));
            if (json.TryGetProperty("children", out var children))
                foreach (var child in children.EnumerateArray()) Build(child, go.transform, fields);
            return go;
        }

        static void Fill(object target, JsonElement values, GameObject prefab)
        {
            foreach (var value in values.EnumerateObject())
            {
                FieldInfo f = target.GetType().GetField(value.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (!typeof(Object).IsAssignableFrom(f.FieldType)) { f.SetValue(target, JsonSerializer.Deserialize(value.Value.GetRawText(), f.FieldType)); continue; }
                Transform t = prefab.transform;
                foreach (var name in value.Value.GetString().Split('/', StringSplitOptions.RemoveEmptyEntries)) t = t.Find(name);
                f.SetValue(target, f.FieldType == typeof(GameObject) ? t.gameObject : (object)t.GetComponent(f.FieldType));
            }
        }
    }
}
