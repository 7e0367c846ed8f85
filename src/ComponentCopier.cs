/*
 * Copies a component onto another GameObject: a new component of the original's own type, given
 * the original's serialized fields (public and [SerializeField], inherited ones too) and, for the
 * engine's built-in components such as colliders, its settable properties.
 */
using System;
using System.Reflection;
using UnityEngine;

public static class ComponentCopier
{
    public static T AddComponent<T>(GameObject destination, T original) where T : Component
    {
        Type type = original.GetType();
        Component copy = destination.AddComponent(type);
        for (Type t = type; t != typeof(Component); t = t.BaseType)
        {
            foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if ((field.IsPublic || field.IsDefined(typeof(SerializeField), true)) && !field.IsInitOnly && !field.IsNotSerialized)
                {
                    field.SetValue(copy, field.GetValue(original));
                }
            }
            if (!(original is MonoBehaviour))
            {
                foreach (PropertyInfo property in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                    {
                        property.SetValue(copy, property.GetValue(original));
                    }
                }
            }
        }
        return (T)copy;
    }
}
