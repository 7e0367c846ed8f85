// Stand-in for VRTK.VRTK_StraightPointerRenderer (VRTK stand-in, see README.md): a straight beam.
// While its pointer is active it casts a ray forward from the origin up to maximumLength, stretches
// the tracer to the hit (or the full length) and puts the cursor at the tip. Its pointer objects
// are { container, cursor, tracer }, drawn with the "WorldPointer" material; the cursor is a trigger
// sphere with a kinematic Rigidbody.
using UnityEngine;

namespace VRTK
{
    public class VRTK_StraightPointerRenderer : VRTK_BasePointerRenderer
    {
        const float TracerWidth = 0.005f;
        const float CursorSize = 0.04f;

        public float maximumLength = 100f;

        GameObject actualContainer;
        GameObject actualTracer;
        GameObject actualCursor;

        public override GameObject[] GetPointerObjects()
        {
            return new[] { actualContainer, actualCursor, actualTracer };
        }

        public override void UpdateRenderer()
        {
            base.UpdateRenderer();
            bool shown = IsVisible();
            if (shown)
            {
                float length = CastRayForward();
                actualContainer.transform.SetPositionAndRotation(origin.position, origin.rotation);
                actualTracer.transform.localScale = new Vector3(TracerWidth, TracerWidth, length);
                actualTracer.transform.localPosition = Vector3.forward * (length / 2f);
                actualCursor.transform.localPosition = Vector3.forward * length;
            }
            ToggleRendererVisibility(actualTracer, shown);
            ToggleRendererVisibility(actualCursor, shown);
        }

        internal override Vector3 TipPosition()
        {
            return actualCursor.transform.position;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            origin = transform;
            actualContainer = new GameObject(VRTK_SharedMethods.GenerateVRTKObjectName(true, gameObject.name, "StraightPointerRenderer_Container"));
            MarkPointerObject(actualContainer);
            actualTracer = PointerPart(actualContainer, "StraightPointerRenderer_Tracer", Vector3.one * TracerWidth);
            actualCursor = PointerPart(actualContainer, "StraightPointerRenderer_Cursor", Vector3.one * CursorSize);
            var cursorCollider = actualCursor.AddComponent<SphereCollider>();
            cursorCollider.isTrigger = true;
            var cursorBody = actualCursor.AddComponent<Rigidbody>();
            cursorBody.isKinematic = true;
            cursorBody.useGravity = false;
            ToggleRendererVisibility(actualContainer, false);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            Destroy(actualContainer);
        }

        /// <summary>Casts the beam: the hit decides the destination and colour, and the length the tracer gets.</summary>
        protected virtual float CastRayForward()
        {
            var ray = new Ray(origin.position, origin.forward);
            RaycastHit pointerCollidedWith;
            bool rayHit = VRTK_CustomRaycast.Raycast(customRaycast, ray, out pointerCollidedWith, layersToIgnore, maximumLength);
            CheckRayMiss(rayHit, pointerCollidedWith);
            CheckRayHit(rayHit, pointerCollidedWith);
            float actualLength = rayHit && pointerCollidedWith.distance < maximumLength ? pointerCollidedWith.distance : maximumLength;
            return OverrideBeamLength(actualLength);
        }

        GameObject PointerPart(GameObject container, string name, Vector3 scale)
        {
            var part = new GameObject(VRTK_SharedMethods.GenerateVRTKObjectName(true, gameObject.name, name));
            part.transform.SetParent(container.transform, false);
            part.transform.localScale = scale;
            part.AddComponent<MeshRenderer>().sharedMaterial = Resources.Load<Material>("WorldPointer");
            MarkPointerObject(part);
            return part;
        }
    }
}
