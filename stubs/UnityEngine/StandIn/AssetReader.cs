// Part of the Unity engine stand-in (see README.md): reads the assets in Resources. A JSON asset
// is an object with one key naming its kind ("prefab", "material" ...); prefabs are read here,
// other kinds by readers the engine's other parts register.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine.StandIn
{
    internal static class AssetReader
    {
        internal static readonly Dictionary<string, Func<JsonElement, string, Object>> kinds = new Dictionary<string, Func<JsonElement, string, Object>>
        {
            ["prefab"] = ReadPrefab
        };

        internal static Func<string, string, Object> imageReader;

        internal static Object Read(JsonElement root, string name)
        {
            foreach (var kind in root.EnumerateObject())
            {
                if (kinds.TryGetValue(kind.Name, out var read))
                {
                    return read(kind.Value, name);
                }
            }
            Debug.LogError("Unknown asset kind in " + name);
            return null;
        }

        internal static Object ReadImage(string file, string name)
        {
            return imageReader?.Invoke(file, name);
        }

        /// <summary>Builds a prefab: a template hierarchy that never wakes; Instantiate makes live copies.</summary>
        static Object ReadPrefab(JsonElement json, string name)
        {
            var fields = new List<(object target, JsonElement fields)>();
            GameObject root;
            Lifecycle.creatingAssets = true;
            try
            {
                root = Build(json, null, fields);
                if (!json.TryGetProperty("name", out _))
                {
                    // A "name" key in the JSON can give the root a name other than the asset's. In
                    // Unity, a prefab's root always bears its asset's file name.
                    root.name = name;
                }
            }
            finally
            {
                Lifecycle.creatingAssets = false;
            }
            foreach (var (target, values) in fields)
            {
                foreach (var field in values.EnumerateObject())
                {
                    var type = Inspector.MemberType(target, field.Name);
                    Inspector.Set(target, field.Name, Value(field.Value, type, root));
                }
            }
            return root;
        }

        static GameObject Build(JsonElement json, Transform parent, List<(object, JsonElement)> fields)
        {
            var go = new GameObject(Text(json, "name", "GameObject"), Flag(json, "rect", false) ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.activeFlag = Flag(json, "active", true);
            go.layer = json.TryGetProperty("layer", out var layer) ? layer.GetInt32() : 0;
            go.tag = Text(json, "tag", "Untagged");
            var t = go.transform;
            t.Reparent(parent, false);
            if (json.TryGetProperty("position", out var p))
            {
                t.localPosition = (Vector3)Value(p, typeof(Vector3), null);
            }
            if (json.TryGetProperty("euler", out var e))
            {
                t.localEulerAngles = (Vector3)Value(e, typeof(Vector3), null);
            }
            if (json.TryGetProperty("rotation", out var r))
            {
                t.localRotation = (Quaternion)Value(r, typeof(Quaternion), null);
            }
            if (json.TryGetProperty("scale", out var s))
            {
                t.localScale = (Vector3)Value(s, typeof(Vector3), null);
            }
            if (json.TryGetProperty("components", out var components))
            {
                foreach (var c in components.EnumerateArray())
                {
                    var typeName = c.GetProperty("type").GetString();
                    var type = Inspector.FindType(typeName) ?? throw new ArgumentException("Unknown component type " + typeName);
                    var component = go.GetComponent(type) is Transform existing ? existing : go.AddComponent(type);
                    if (c.TryGetProperty("enabled", out var enabled) && component is Behaviour b)
                    {
                        b.m_Enabled = enabled.GetBoolean();
                    }
                    if (c.TryGetProperty("fields", out var values))
                    {
                        fields.Add((component, values));
                    }
                }
            }
            if (json.TryGetProperty("children", out var children))
            {
                foreach (var child in children.EnumerateArray())
                {
                    Build(child, t, fields);
                }
            }
            return go;
        }

        static string Text(JsonElement json, string key, string fallback)
        {
            return json.TryGetProperty(key, out var v) ? v.GetString() : fallback;
        }

        static bool Flag(JsonElement json, string key, bool fallback)
        {
            return json.TryGetProperty(key, out var v) ? v.GetBoolean() : fallback;
        }

        static float[] Numbers(JsonElement json)
        {
            return json.EnumerateArray().Select(n => n.GetSingle()).ToArray();
        }

        /// <summary>Converts a JSON value to a field's type; references point inside the prefab or at another asset.</summary>
        internal static object Value(JsonElement json, Type type, GameObject root)
        {
            if (json.ValueKind == JsonValueKind.Null)
            {
                return null;
            }
            if (type == typeof(Vector2)) { var n = Numbers(json); return new Vector2(n[0], n[1]); }
            if (type == typeof(Vector3)) { var n = Numbers(json); return new Vector3(n[0], n[1], n[2]); }
            if (type == typeof(Vector4)) { var n = Numbers(json); return new Vector4(n[0], n[1], n[2], n[3]); }
            if (type == typeof(Quaternion)) { var n = Numbers(json); return new Quaternion(n[0], n[1], n[2], n[3]); }
            if (type == typeof(Color)) { var n = Numbers(json); return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f); }
            if (type == typeof(LayerMask)) { return (LayerMask)json.GetInt32(); }
            if (type.IsEnum)
            {
                return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt32());
            }
            if (type == typeof(string)) { return json.GetString(); }
            if (type == typeof(bool)) { return json.GetBoolean(); }
            if (type.IsPrimitive) { return Convert.ChangeType(json.GetDouble(), type); }
            if (typeof(UnityEventBase).IsAssignableFrom(type))
            {
                var unityEvent = (UnityEventBase)Serializer.NewInstance(type);
                foreach (var call in json.EnumerateArray())
                {
                    var target = (Object)Value(call.GetProperty("target"), typeof(Object), root);
                    var method = call.GetProperty("method").GetString();
                    if (call.TryGetProperty("arg", out var arg))
                    {
                        Inspector.AddPersistentListener(unityEvent, target, method, Value(arg, ArgumentType(arg), root));
                    }
                    else
                    {
                        Inspector.AddPersistentListener(unityEvent, target, method);
                    }
                }
                return unityEvent;
            }
            if (typeof(Object).IsAssignableFrom(type) || type.IsInterface)
            {
                return Reference(json, type, root);
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                return Serializer.Collection(type, element, json.EnumerateArray().Select(j => Value(j, element, root)).ToList());
            }
            var instance = Serializer.NewInstance(type);
            Serializer.FillDefaults(instance);
            foreach (var field in json.EnumerateObject())
            {
                Inspector.Set(instance, field.Name, Value(field.Value, Inspector.MemberType(instance, field.Name), root));
            }
            return instance;
        }

        static Type ArgumentType(JsonElement arg)
        {
            switch (arg.ValueKind)
            {
                case JsonValueKind.String: return typeof(string);
                case JsonValueKind.True:
                case JsonValueKind.False: return typeof(bool);
                case JsonValueKind.Number: return arg.TryGetInt32(out _) ? typeof(int) : typeof(float);
                default: return typeof(Object);
            }
        }

        /// <summary>{"ref": "Child/Path", "type": "Component"} inside the prefab ("" is its root), or {"asset": "path"} in Resources.</summary>
        static object Reference(JsonElement json, Type type, GameObject root)
        {
            if (json.TryGetProperty("asset", out var asset))
            {
                return Resources.Load(asset.GetString(), type.IsInterface ? typeof(Object) : type);
            }
            var path = json.GetProperty("ref").GetString();
            var t = path.Length == 0 ? root.transform : root.transform.Find(path);
            if (t == null)
            {
                throw new ArgumentException("No object at " + path + " in prefab " + root.name);
            }
            if (json.TryGetProperty("type", out var typeName))
            {
                return t.gameObject.GetComponent(Inspector.FindType(typeName.GetString()));
            }
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                return t.gameObject;
            }
            return t.gameObject.GetComponent(type);
        }
    }
}
