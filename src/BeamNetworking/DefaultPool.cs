/*
 * Creates scene objects from prefab names and destroys them again. A prefab is loaded from
 * Resources on first use, cached by name and cloned at the given position and rotation. No
 * instance is ever reused, because Destroy hands the object straight to Unity. The prefab is
 * switched off while it is cloned so that the copy starts inactive.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeamNetworking
{
    /// <summary>Default Pool will instantiate/destroy objects just as Unity normally does. The important difference is that it knows how to get the resources (from a prefab-name).</summary>
    /// <remarks>
    /// The pool logic just calls Instantiate and Destroy.
    ///
    /// Instantiate: When the prefab is taken from the Resources root folder, it gets cached to optimize
    /// any additional instantiations of the same prefab.
    /// Enabled prefabs are temporarily disabled to let Unity Awake them deactivated.
    /// </remarks>
    public class DefaultPool : IBeamPrefabPool
    {
        /// <summary>
        /// Keyed by the exact prefabId string. A failed load is never added, so a missing prefab is
        /// looked up again on every call and logs an error each time.
        /// </summary>
        public readonly Dictionary<string, GameObject> ResourceCache = new Dictionary<string, GameObject>();
        public GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation)
        {
            GameObject prefab = null;
            if (!this.ResourceCache.TryGetValue(prefabId, out prefab))
            {
                prefab = (GameObject)Resources.Load(prefabId, typeof(GameObject));
                if (prefab == null)
                {
                    Debug.LogError("DefaultPool failed to load \"" + prefabId + "\". Make sure it's in a \"Resources\" folder. Or use a custom IBeamPrefabPool.");
                    return null;
                }

                this.ResourceCache.Add(prefabId, prefab);
            }

            bool wasActive = prefab.activeSelf;
            // Cloning an inactive prefab gives an inactive instance, so its Awake waits until the
            // caller activates it. The prefab's own active state is restored straight after the
            // clone.
            if (wasActive) prefab.SetActive(false);

            var instance = GameObject.Instantiate(prefab, position, rotation);

            if (wasActive) prefab.SetActive(true);
            return instance;
        }

        public void Destroy(GameObject gameObject)
        {
            GameObject.Destroy(gameObject);
        }
    }
}
