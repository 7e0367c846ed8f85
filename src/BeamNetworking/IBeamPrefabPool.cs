/*
 * Creates and destroys the GameObjects that BeamNetwork instantiates by prefab name.
 */
using UnityEngine;

namespace BeamNetworking
{
    public interface IBeamPrefabPool
    {
        /// <summary>
        /// Returns an inactive instance, so BeamNetwork can set up its views before it wakes.
        /// </summary>
        GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);

        void Destroy(GameObject gameObject);
    }
}
