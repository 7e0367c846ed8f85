// Stand-in for VRTK.VRTK_InteractNearTouch (VRTK stand-in, see README.md): a controller's near-touch
// area, a trigger sphere around it in a container made while enabled. Nothing here listens for
// near touches; the area is there to be made and kept.
using UnityEngine;

namespace VRTK
{
    public class VRTK_InteractNearTouch : MonoBehaviour
    {
        public float colliderRadius = 0.2f;

        protected GameObject neartouchColliderContainer;

        protected virtual void OnEnable()
        {
            CreateNearTouchCollider();
        }

        protected virtual void OnDisable()
        {
            Destroy(neartouchColliderContainer);
        }

        protected virtual void CreateNearTouchCollider()
        {
            neartouchColliderContainer = new GameObject(VRTK_SharedMethods.GenerateVRTKObjectName(true, gameObject.name, "NearTouch", "CollidersContainer"));
            neartouchColliderContainer.transform.SetParent(transform, false);
            var nearTouchCollider = neartouchColliderContainer.AddComponent<SphereCollider>();
            nearTouchCollider.isTrigger = true;
            nearTouchCollider.radius = colliderRadius;
            VRTK_PlayerObject.SetPlayerObject(neartouchColliderContainer, VRTK_PlayerObject.ObjectTypes.Collider);
        }
    }
}
