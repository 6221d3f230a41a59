// Plain stand-in for Unity's Resources (UnityEngine): assets the host puts under a path; Load gives
// null for any other path, as Unity does for an asset that is not in a Resources folder.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Host: the asset found under path (a prefab from Host.Prefab, a ScriptableObject).</summary>
        public static void Add(string path, Object asset) => assets[path] = asset;

        public static Object Load(string path) => assets.TryGetValue(path, out var asset) ? asset : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }
}
