// Stand-in for UnityEngine.Resources (Unity engine stand-in, see README.md). Assets live in the
// Resources folder of the build output: <path>.json holds a prefab or a material (the format is
// described in README.md), <path>.png an image (a Texture2D, or a Sprite when one is asked for).
// Loaded assets are cached by path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        internal static string Folder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        internal static void Reset()
        {
            cache.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!cache.TryGetValue(path, out var asset))
            {
                asset = Read(path);
                if (asset == null)
                {
                    return null;
                }
                cache[path] = asset;
            }
            if (systemTypeInstance.IsInstanceOfType(asset))
            {
                return asset;
            }
            if (asset is Texture2D texture && systemTypeInstance == typeof(Sprite))
            {
                // An image asked for as a Sprite: one sprite over the whole image, kept beside it.
                if (!cache.TryGetValue(path + "#Sprite", out var sprite))
                {
                    sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    sprite.name = texture.name;
                    cache[path + "#Sprite"] = sprite;
                }
                return sprite;
            }
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                return go.GetComponent(systemTypeInstance);
            }
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }

        static Object Read(string path)
        {
            var file = Path.Combine(Folder, path);
            if (File.Exists(file + ".json"))
            {
                using (var doc = JsonDocument.Parse(File.ReadAllText(file + ".json")))
                {
                    return AssetReader.Read(doc.RootElement, Path.GetFileName(path));
                }
            }
            if (File.Exists(file + ".png"))
            {
                return AssetReader.ReadImage(file + ".png", Path.GetFileName(path));
            }
            return null;
        }
    }
}
