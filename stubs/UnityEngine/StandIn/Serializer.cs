// Part of the Unity engine stand-in (see README.md): the rules of Unity's serializer. A new
// component gets instances for its serializable fields (lists, arrays, [Serializable] classes,
// UnityEvents), and Instantiate copies serialized fields, remapping references into the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.StandIn
{
    internal static class Serializer
    {
        const int MaxDepth = 10;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized], of a serializable type.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var cached))
                {
                    return cached;
                }
            }
            var fields = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && !f.IsNotSerialized && IsSerializable(f.FieldType))
                    {
                        fields.Add(f);
                    }
                }
            }
            var result = fields.ToArray();
            lock (fieldCache)
            {
                fieldCache[type] = result;
            }
            return result;
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsElement(t.GetGenericArguments()[0]);
            }
            return IsElement(t);
        }

        static bool IsElement(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray || t.IsInterface || t.IsAbstract || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)
                || (t.Namespace != null && t.Namespace.StartsWith("System")))
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool IsPlainClass(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray;
        }

        internal static object NewInstance(Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        /// <summary>An array or List of the given type holding the items.</summary>
        internal static object Collection(Type type, Type element, List<object> items)
        {
            if (type.IsArray)
            {
                var array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }
                return array;
            }
            var list = (IList)Activator.CreateInstance(type);
            items.ForEach(item => list.Add(item));
            return list;
        }

        static object DefaultFor(Type type, int depth)
        {
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (IsPlainClass(type) && depth < MaxDepth)
            {
                var instance = NewInstance(type);
                FillDefaults(instance, depth + 1);
                return instance;
            }
            return null;
        }

        /// <summary>Gives null lists, arrays and serializable classes an instance, as Unity's serializer does.</summary>
        internal static void FillDefaults(object target, int depth = 0)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                var value = f.GetValue(target);
                if (value == null)
                {
                    f.SetValue(target, DefaultFor(f.FieldType, depth));
                }
                else if (IsPlainClass(f.FieldType) && !f.FieldType.IsArray && !(value is IList) && depth < MaxDepth)
                {
                    FillDefaults(value, depth + 1);
                }
            }
        }

        /// <summary>Copies the serialized fields of one object onto another of the same type.</summary>
        internal static void CopyFields(object source, object target, IDictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in SerializedFields(source.GetType()))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map, depth));
            }
        }

        static object CopyValue(object value, Type type, IDictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                // A null string field stays null in the copy here, whereas Unity's serializer,
                // which stores no null strings, gives the clone an empty string.
                return typeof(Object).IsAssignableFrom(type) ? null : DefaultFor(type, depth);
            }
            if (value is Object obj)
            {
                return map != null && map.TryGetValue(obj, out var mapped) ? mapped : obj;
            }
            if (type.IsPrimitive || type.IsEnum || value is string)
            {
                return value;
            }
            if (value is Array array)
            {
                var element = type.GetElementType();
                var copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), element, map, depth), i);
                }
                return copy;
            }
            if (value is IList list)
            {
                var element = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list)
                {
                    copy.Add(CopyValue(item, element, map, depth));
                }
                return copy;
            }
            if (type.IsValueType && type.Assembly == typeof(Object).Assembly)
            {
                return value;
            }
            if (depth >= MaxDepth)
            {
                return null;
            }
            var result = NewInstance(value.GetType());
            CopyFields(value, result, map, depth + 1);
            return result;
        }
    }

    /// <summary>Instantiate: clones a hierarchy with its serialized fields and wakes the clone once it is set up.</summary>
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var sourceObject = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceObject == null)
            {
                var copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            Lifecycle.BeginDefer();
            try
            {
                var root = Copy(sourceObject, map);
                foreach (var pair in map.ToList())
                {
                    if (pair.Key is Component)
                    {
                        Serializer.CopyFields(pair.Key, pair.Value, map);
                    }
                }
                root.name = sourceObject.name + "(Clone)";
                if (parent != null)
                {
                    if (worldPositionStays && position == null)
                    {
                        root.transform.position = sourceObject.transform.position;
                        root.transform.rotation = sourceObject.transform.rotation;
                        root.transform.localScale = sourceObject.transform.lossyScale;
                    }
                    root.transform.SetParent(parent, worldPositionStays && position == null);
                }
                if (position != null)
                {
                    root.transform.position = position.Value;
                    root.transform.rotation = rotation.Value;
                }
                return original is GameObject ? root : map[original];
            }
            finally
            {
                Lifecycle.EndDefer();
            }
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
            {
                layer = source.layer,
                tag = source.tag,
                hideFlags = source.hideFlags,
                activeFlag = source.activeFlag
            };
            map[source] = copy;
            map[source.transform] = copy.transform;
            Lifecycle.EnableObject(copy);
            foreach (var c in source.components)
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    Lifecycle.Attach(copy, cc);
                    map[c] = cc;
                }
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = Copy(child.go, map);
                childCopy.sceneData.roots.Remove(childCopy);
                childCopy.sceneData = null;
                childCopy.transform.Reparent(copy.transform, false);
            }
            return copy;
        }
    }
}
