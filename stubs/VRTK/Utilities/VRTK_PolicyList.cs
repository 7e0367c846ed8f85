// Stand-in for VRTK.VRTK_PolicyList (VRTK stand-in, see README.md): a list of tags, component type
// names or layer names that either excludes the objects it names or includes only them.
using System.Collections.Generic;
using UnityEngine;

namespace VRTK
{
    public class VRTK_PolicyList : MonoBehaviour
    {
        public enum OperationTypes
        {
            Ignore,
            Include
        }

        public enum CheckTypes
        {
            Tag,
            Script,
            Layer
        }

        public OperationTypes operation = OperationTypes.Ignore;
        public CheckTypes checkType = CheckTypes.Tag;
        public List<string> identifiers = new List<string>();

        /// <summary>Whether the list rules the object out; with no list nothing is ruled out.</summary>
        public static bool Check(GameObject obj, VRTK_PolicyList list)
        {
            if (list == null || obj == null)
            {
                return false;
            }
            bool named = list.identifiers.Exists(id => list.Names(obj, id));
            return list.operation == OperationTypes.Ignore ? named : !named;
        }

        bool Names(GameObject obj, string identifier)
        {
            switch (checkType)
            {
                case CheckTypes.Tag:
                    return obj.CompareTag(identifier);
                case CheckTypes.Layer:
                    return obj.layer == LayerMask.NameToLayer(identifier);
                default:
                    return System.Array.Exists(obj.GetComponents<Component>(), c => c.GetType().Name == identifier);
            }
        }
    }
}
