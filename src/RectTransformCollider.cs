/*
 * Keeps a trigger box, on a child named RectTransformBackground, matched to this UI rect's size so
 * physics-based pointers can hit the panel. It is refitted on enable and whenever the rect's
 * dimensions change.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RectTransformCollider : UIBehaviour
{
    public GameObject colliderObject;
    public float padding = 5f;
    public float zSize = 0.01f;

    protected override void OnEnable()
    {
        base.OnEnable();
        RefreshCollider();
    }

    protected override void OnRectTransformDimensionsChange()
    {
        RefreshCollider();
    }

    public virtual void RefreshCollider()
    {
        // Setup runs only when no collider object is assigned; an object assigned in the inspector
        // is sized but gets no collider or body added.
        if (colliderObject == null)
        {
            colliderObject = GetColliderObject();
            BoxCollider collider = colliderObject.GetComponent<BoxCollider>();
            if (collider == null)
            {
                collider = colliderObject.AddComponent<BoxCollider>();
            }
            collider.isTrigger = true;
            Rigidbody body = colliderObject.GetComponent<Rigidbody>();
            if (body == null)
            {
                body = colliderObject.AddComponent<Rigidbody>();
            }
            // The kinematic body lets the trigger report contacts without physics moving it.
            body.isKinematic = true;
        }

        if (colliderObject != null)
        {
            RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
            Vector2 rectTransformPivot = rectTransform.pivot;
            Vector2 size = rectTransform.sizeDelta;
            // Dividing by the world z scale keeps the box zSize thick in world units.
            float zScaling = zSize / rectTransform.lossyScale.z;
            colliderObject.transform.localScale = new Vector3(size.x + padding, size.y + padding, zScaling);
            // Centres the box over the rect whatever its pivot: a 200 by 100 rect with pivot (0,
            // 0) gets position (100, 50), and with pivot (0.5, 0.5) gets (0, 0); padding 5 scales
            // it to 205 by 105.
            colliderObject.transform.localPosition = new Vector3(size.x / 2f - (size.x * rectTransformPivot.x), size.y / 2f - (size.y * rectTransformPivot.y), (zScaling / 2f) + 0.01f);
		}
    }

    public virtual GameObject GetColliderObject()
    {
        // Reusing a child with this name keeps repeated refreshes from adding new ones.
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.name == "RectTransformBackground")
            {
                return child.gameObject;
            }
        }
        GameObject newCollider = new GameObject { transform = { parent = transform } };
        newCollider.transform.ResetLocal();
        newCollider.name = "RectTransformBackground";
        return newCollider;
    }
}
