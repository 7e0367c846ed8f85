// Stand-in for UnityEngine.GameObject (Unity engine stand-in, see README.md): components, active
// state, layers, tags, the component queries and the scene object searches.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal bool activeFlag = true;
        internal SceneData sceneData;
        /// <summary>A prefab or other template kept by Resources: it is never awoken and no search finds it.</summary>
        internal bool isAsset;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, Type.EmptyTypes)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = Lifecycle.creatingAssets;
            transformComponent = components.Any(t => typeof(RectTransform).IsAssignableFrom(t)) ? new RectTransform() : new Transform();
            transformComponent.go = this;
            this.components.Add(transformComponent);
            if (!isAsset)
            {
                Lifecycle.AddRoot(this, SceneData.active);
            }
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is kept here. Unity logs an error for a layer outside 0 to 31 and leaves the
        /// layer unchanged.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted here. Unity throws a UnityException when the tag is not defined
        /// in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf
        {
            get { return activeFlag; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed)
                {
                    return false;
                }
                var parent = transformComponent.parentTransform;
                return activeFlag && (parent == null || parent.go.activeInHierarchy);
            }
        }

        public Scene scene
        {
            get
            {
                var root = transformComponent.root.go;
                return new Scene(root.sceneData);
            }
        }

        public bool isStatic { get; set; }

        public void SetActive(bool value)
        {
            Lifecycle.SetActive(this, value);
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Lifecycle.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null && !(component is Object o && IsNull(o));
        }

        public T[] GetComponents<T>()
        {
            return GetComponents(typeof(T)).Cast<T>().ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            return ComponentsInChildren(type, includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return ComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return ComponentsInChildren(type, includeInactive).ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            return (T)(object)GetComponentInParent(typeof(T), includeInactive);
        }

        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            return ComponentsInParent(type, includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            return ComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        /// <summary>
        /// The components in the subtree, depth first. Without includeInactive, a subtree whose
        /// object is switched off (activeSelf) is left out; the objects above the searched one
        /// do not count, so a hidden popup still finds the label of its own button.
        /// </summary>
        internal IEnumerable<Component> ComponentsInChildren(Type type, bool includeInactive)
        {
            if (destroyed || (!includeInactive && !activeSelf))
            {
                yield break;
            }
            foreach (var c in GetComponents(type))
            {
                yield return c;
            }
            foreach (var child in transformComponent.children.ToArray())
            {
                foreach (var c in child.go.ComponentsInChildren(type, includeInactive))
                {
                    yield return c;
                }
            }
        }

        internal IEnumerable<Component> ComponentsInParent(Type type, bool includeInactive)
        {
            for (var t = transformComponent; t != null; t = t.parentTransform)
            {
                if (includeInactive || t.go.activeInHierarchy)
                {
                    foreach (var c in t.go.GetComponents(type))
                    {
                        yield return c;
                    }
                }
            }
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.Split('/');
                bool fromRoot = name.StartsWith("/");
                var first = fromRoot ? parts[1] : parts[0];
                var rest = string.Join("/", parts.Skip(fromRoot ? 2 : 1));
                var starts = fromRoot ? Lifecycle.RootObjects() : Lifecycle.AllObjects();
                foreach (var go in starts.Where(g => g.name == first && g.activeInHierarchy))
                {
                    var found = rest.Length == 0 ? go.transform : go.transform.Find(rest);
                    if (found != null && found.gameObject.activeInHierarchy)
                    {
                        return found.gameObject;
                    }
                }
                return null;
            }
            return Lifecycle.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        /// <summary>
        /// An undefined tag simply finds nothing in this stub. Unity throws a UnityException for a
        /// tag that does not exist.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Lifecycle.AllObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }
    }
}
