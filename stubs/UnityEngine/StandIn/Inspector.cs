// Part of the Unity engine stand-in (see README.md): what Unity's inspector does for a scene or
// prefab, for the code that builds scenes: set serialized fields by name, private ones too, and
// wire persistent UnityEvent listeners.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.StandIn
{
    public static class Inspector
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static MemberInfo Member(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var member = (MemberInfo)t.GetField(name, Members) ?? t.GetProperty(name, Members);
                if (member != null)
                {
                    return member;
                }
            }
            throw new MissingMemberException(type.Name, name);
        }

        internal static Type MemberType(object target, string name)
        {
            var member = Member(target.GetType(), name);
            return member is FieldInfo f ? f.FieldType : ((PropertyInfo)member).PropertyType;
        }

        /// <summary>Sets a field (or, failing that, a property) by name, as the inspector would.</summary>
        public static void Set(object target, string name, object value)
        {
            var member = Member(target.GetType(), name);
            if (member is FieldInfo f)
            {
                f.SetValue(target, value);
            }
            else
            {
                ((PropertyInfo)member).SetValue(target, value);
            }
        }

        public static T Get<T>(object target, string name)
        {
            var member = Member(target.GetType(), name);
            return (T)(member is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)member).GetValue(target));
        }

        /// <summary>A listener as a scene saves it: the target and method by name, called with the event's arguments or none.</summary>
        public static void AddPersistentListener(UnityEventBase unityEvent, Object target, string method)
        {
            bool takesNothing = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Any(m => m.Name == method && m.GetParameters().Length == 0);
            unityEvent.m_PersistentCalls.Add(new PersistentCall
            {
                m_Target = target,
                m_MethodName = method,
                m_Mode = takesNothing ? PersistentListenerMode.Void : PersistentListenerMode.EventDefined
            });
        }

        /// <summary>A listener with a fixed argument (an Object, int, float, string or bool).</summary>
        public static void AddPersistentListener(UnityEventBase unityEvent, Object target, string method, object argument)
        {
            var call = new PersistentCall { m_Target = target, m_MethodName = method };
            switch (argument)
            {
                case int i: call.m_Mode = PersistentListenerMode.Int; call.m_IntArgument = i; break;
                case float x: call.m_Mode = PersistentListenerMode.Float; call.m_FloatArgument = x; break;
                case string s: call.m_Mode = PersistentListenerMode.String; call.m_StringArgument = s; break;
                case bool b: call.m_Mode = PersistentListenerMode.Bool; call.m_BoolArgument = b; break;
                default: call.m_Mode = PersistentListenerMode.Object; call.m_ObjectArgument = (Object)argument; break;
            }
            unityEvent.m_PersistentCalls.Add(call);
        }

        /// <summary>A type by full name, or a component or asset type by short name, in the assemblies this copy of the program loaded.</summary>
        public static Type FindType(string name)
        {
            var assemblies = System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(Inspector).Assembly).Assemblies.ToArray();
            foreach (var assembly in assemblies)
            {
                var type = assembly.GetType(name);
                if (type != null)
                {
                    return type;
                }
            }
            return assemblies
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .FirstOrDefault(t => t.Name == name && !t.IsNested && typeof(Object).IsAssignableFrom(t));
        }
    }
}
