/*
 * Unity component that holds one object to inspect and two sets of material data.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace DeveloperTools
{
    public class MaterialPicker : MonoBehaviour
    {
        [SerializeField] public GameObject analyzedObject;

        public MaterialData materialDataA;
        public MaterialData materialDataB;
    }
}
