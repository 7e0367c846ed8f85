/*
 * Keeps BinaryFormatter to the types this program sends and saves: primitives, strings, enums,
 * Hashtable, arrays, lists and dictionaries of those, and the project's own serializable types.
 * Any other type a stream names is refused with a SerializationException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace BeamNetworking
{
    public class AllowedTypesBinder : SerializationBinder
    {
        private static readonly Type[] allowedGenerics = { typeof(Dictionary<,>), typeof(List<>), typeof(KeyValuePair<,>) };

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Assembly.Load(new AssemblyName(assemblyName)).GetType(typeName);
            if (type == null || !IsAllowed(type))
                throw new SerializationException("Type not allowed: " + typeName);
            return type;
        }

        private static bool IsAllowed(Type type)
        {
            if (type.IsArray)
                return IsAllowed(type.GetElementType());
            if (type.IsGenericType)
            {
                // A dictionary carries its key's default equality comparer.
                Type definition = type.GetGenericTypeDefinition();
                bool comparer = type.BaseType != null && type.BaseType.IsGenericType && type.BaseType.GetGenericTypeDefinition() == typeof(EqualityComparer<>);
                return (Array.IndexOf(allowedGenerics, definition) >= 0 || comparer) && Array.TrueForAll(type.GetGenericArguments(), IsAllowed);
            }
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(object) || type == typeof(Hashtable)
                || type.Assembly == typeof(AllowedTypesBinder).Assembly;
        }
    }
}
