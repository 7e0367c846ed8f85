// Part of the Unity engine stand-in (see README.md): the object lifecycle Unity's player runs.
// Messages are found by name through reflection, private and inherited ones too; Awake and
// OnEnable run as objects become active (deferred while a scene or a clone is being built);
// Start runs before a component's first update; Destroy waits for the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Components attached to non-asset objects join a live list. Adding, activating, enabling and
    /// reparenting all go through Wake and DisableObject, which keep each component's awoken,
    /// enabledCalled and started flags. These flags make Awake run once and keep OnEnable and
    /// OnDisable paired, and Start is queued to run once before the next update message. Between
    /// BeginDefer and EndDefer, which nest through a counter, objects that would wake are collected
    /// instead and woken after the outermost EndDefer in hierarchy order. Destroy queues objects,
    /// at once or after a delay measured on Time.time, and ProcessDestroys tears them down when the
    /// Host calls it at the end of the frame. Message lookups by type, name and argument count are
    /// cached, misses included.
    /// </summary>
    internal static class Lifecycle
    {
        /// <summary>Set while Resources builds a prefab: new objects become templates that never wake.</summary>
        internal static bool creatingAssets;
        static int deferDepth;
        static readonly List<GameObject> deferred = new List<GameObject>();
        static readonly List<Component> live = new List<Component>();
        static readonly List<Component> pendingStart = new List<Component>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> timedDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();

        internal static void Reset()
        {
            deferDepth = 0;
            deferred.Clear();
            live.Clear();
            pendingStart.Clear();
            pendingDestroy.Clear();
            timedDestroy.Clear();
        }

        // ---- messages ----

        internal static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            lock (messages)
            {
                if (messages.TryGetValue(key, out var cached))
                {
                    return cached;
                }
            }
            MethodInfo found = null;
            for (var t = type; t != null && t != typeof(Component) && found == null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && (m.GetParameters().Length == argCount || m.GetParameters().Length == 0))
                    {
                        found = m;
                        if (m.GetParameters().Length == argCount)
                        {
                            break;
                        }
                    }
                }
            }
            lock (messages)
            {
                messages[key] = found;
            }
            return found;
        }

        /// <summary>Calls a message on one component; an exception is logged, as Unity logs it, and the frame goes on.</summary>
        internal static void Send(Component c, string name, params object[] args)
        {
            var m = FindMessage(c.GetType(), name, args.Length);
            if (m == null)
            {
                return;
            }
            try
            {
                var result = m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator routine && c is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, c);
            }
        }

        /// <summary>Sends a message to every component of the object that is awake, disabled ones included.</summary>
        internal static void SendToObject(GameObject go, string name, params object[] args)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!c.destroyed && c.awoken)
                {
                    Send(c, name, args);
                }
            }
        }

        // ---- scenes and searches ----

        internal static void AddRoot(GameObject go, SceneData scene)
        {
            go.sceneData = scene;
            scene.roots.Add(go);
        }

        internal static IEnumerable<GameObject> RootObjects()
        {
            return SceneData.Loaded().SelectMany(s => s.roots.ToArray());
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            return RootObjects().SelectMany(Subtree);
        }

        internal static List<GameObject> Subtree(GameObject go)
        {
            var list = new List<GameObject>();
            void Walk(GameObject g)
            {
                list.Add(g);
                foreach (var child in g.transformComponent.children)
                {
                    Walk(child.go);
                }
            }
            Walk(go);
            return list;
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive = false)
        {
            foreach (var go in AllObjects().Where(g => includeInactive || g.activeInHierarchy))
            {
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (var c in go.components.Where(c => !c.destroyed && type.IsInstanceOfType(c)))
                {
                    yield return c;
                }
            }
        }

        // ---- components and activity ----

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.transform is RectTransform))
                {
                    RectTransform.Replace(go);
                }
                return go.transform;
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && !required.IsAbstract && go.GetComponent(required) == null)
                    {
                        AddComponent(go, required);
                    }
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            Serializer.FillDefaults(c);
            if (!go.isAsset && go.activeInHierarchy)
            {
                if (deferDepth > 0)
                {
                    deferred.Add(go);
                }
                else
                {
                    Wake(c);
                }
            }
            return c;
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.go = go;
            go.components.Add(c);
            if (!go.isAsset)
            {
                live.Add(c);
            }
        }

        /// <summary>Awake once, then OnEnable when the behaviour is enabled; Start is queued for the next update.</summary>
        static void Wake(Component c)
        {
            if (c.destroyed || !c.go.activeInHierarchy)
            {
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.m_Enabled && !c.enabledCalled && !c.destroyed && c.go.activeInHierarchy)
            {
                c.enabledCalled = true;
                Send(c, "OnEnable");
                if (!c.started)
                {
                    pendingStart.Add(c);
                }
            }
        }

        internal static void EnableObject(GameObject go)
        {
            if (go.isAsset)
            {
                return;
            }
            if (deferDepth > 0)
            {
                deferred.Add(go);
                return;
            }
            foreach (var c in go.components.ToArray())
            {
                Wake(c);
            }
        }

        static void DisableObject(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c.enabledCalled)
                {
                    c.enabledCalled = false;
                    Send(c, "OnDisable");
                }
                if (c is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                }
            }
        }

        /// <summary>Applies a change to an object and calls OnDisable and OnEnable where its subtree's activity changed.</summary>
        static void ChangeHierarchy(GameObject go, Action change)
        {
            var subtree = Subtree(go);
            var before = new HashSet<GameObject>(subtree.Where(g => g.activeInHierarchy && !g.isAsset));
            change();
            foreach (var g in subtree.Where(g => before.Contains(g) && !g.activeInHierarchy))
            {
                DisableObject(g);
            }
            foreach (var g in subtree.Where(g => !before.Contains(g) && g.activeInHierarchy))
            {
                if (g.activeInHierarchy)
                {
                    EnableObject(g);
                }
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeFlag != value && !go.destroyed)
            {
                ChangeHierarchy(go, () => go.activeFlag = value);
            }
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.m_Enabled == value)
            {
                return;
            }
            b.m_Enabled = value;
            if (b.go == null || b.go.isAsset || b.destroyed || !b.go.activeInHierarchy || deferDepth > 0)
            {
                return;
            }
            if (value)
            {
                Wake(b);
            }
            else if (b.enabledCalled)
            {
                b.enabledCalled = false;
                Send(b, "OnDisable");
            }
        }

        internal static void SetParent(Transform t, Transform parent, bool worldPositionStays)
        {
            if (t.parentTransform == parent)
            {
                return;
            }
            if (parent != null && parent.IsChildOf(t))
            {
                Debug.LogError("Cannot parent " + t.name + " under its own child " + parent.name);
                return;
            }
            var go = t.go;
            ChangeHierarchy(go, () =>
            {
                var scene = t.root.go.sceneData;
                go.sceneData?.roots.Remove(go);
                go.sceneData = null;
                t.Reparent(parent, worldPositionStays);
                if (parent == null && !go.isAsset)
                {
                    AddRoot(go, scene ?? SceneData.active);
                }
            });
            foreach (var g in Subtree(go).Where(g => g.activeInHierarchy))
            {
                SendToObject(g, "OnTransformParentChanged");
            }
        }

        // ---- building scenes and clones ----

        /// <summary>While deferred, new and activated objects wait; EndDefer wakes them in hierarchy order.</summary>
        internal static void BeginDefer()
        {
            deferDepth++;
        }

        internal static void EndDefer()
        {
            if (--deferDepth > 0)
            {
                return;
            }
            var waiting = new HashSet<GameObject>(deferred);
            deferred.Clear();
            foreach (var go in AllObjects().Where(waiting.Contains).ToList())
            {
                EnableObject(go);
            }
        }

        // ---- destroying ----

        internal static void Destroy(Object obj, float delay)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (delay > 0f)
            {
                timedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
            }
            else if (!pendingDestroy.Contains(obj))
            {
                pendingDestroy.Add(obj);
            }
        }

        internal static void ProcessDestroys()
        {
            foreach (var due in timedDestroy.Where(d => d.Value <= Time.time).ToList())
            {
                timedDestroy.Remove(due);
                pendingDestroy.Add(due.Key);
            }
            for (int pass = 0; pass < 10 && pendingDestroy.Count > 0; pass++)
            {
                var batch = pendingDestroy.ToList();
                pendingDestroy.Clear();
                foreach (var obj in batch)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    var subtree = Subtree(go);
                    foreach (var g in subtree.Where(g => g.activeInHierarchy))
                    {
                        DisableObject(g);
                    }
                    foreach (var g in subtree)
                    {
                        SendToObject(g, "OnDestroy");
                    }
                    var t = go.transformComponent;
                    t.parentTransform?.children.Remove(t);
                    t.parentTransform = null;
                    go.sceneData?.roots.Remove(go);
                    foreach (var g in subtree)
                    {
                        foreach (var c in g.components)
                        {
                            MarkDestroyed(c);
                        }
                        g.destroyed = true;
                    }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy its GameObject instead.");
                    break;
                case Component component:
                    if (component.enabledCalled)
                    {
                        component.enabledCalled = false;
                        Send(component, "OnDisable");
                    }
                    if (component.awoken)
                    {
                        Send(component, "OnDestroy");
                    }
                    component.go.components.Remove(component);
                    MarkDestroyed(component);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void MarkDestroyed(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.go;
            if (Object.IsNull(go) || go.isAsset)
            {
                return;
            }
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.sceneData?.roots.Remove(go);
            AddRoot(go, SceneData.dontDestroyOnLoad);
        }

        // ---- the frame ----

        internal static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var batch = pendingStart.ToList();
                pendingStart.Clear();
                foreach (var c in batch)
                {
                    if (!c.started && c.awoken && c is Behaviour b && b.isActiveAndEnabled)
                    {
                        c.started = true;
                        Send(c, "Start");
                    }
                }
            }
        }

        /// <summary>Calls an update message (FixedUpdate, Update, LateUpdate) on every started, enabled behaviour.</summary>
        internal static void RunUpdate(string message)
        {
            RunStarts();
            live.RemoveAll(c => c.destroyed);
            foreach (var c in live.ToArray())
            {
                if (c.started && c is Behaviour b && b.isActiveAndEnabled && FindMessage(c.GetType(), message, 0) != null)
                {
                    Send(c, message);
                }
            }
        }

        /// <summary>Calls a message on every awake component of every active object (OnApplicationQuit, OnGUI ...).</summary>
        internal static void Broadcast(string message, params object[] args)
        {
            foreach (var c in live.ToArray())
            {
                if (!c.destroyed && c.awoken && c is Behaviour b && b.isActiveAndEnabled && FindMessage(c.GetType(), message, args.Length) != null)
                {
                    Send(c, message, args);
                }
            }
        }
    }
}
