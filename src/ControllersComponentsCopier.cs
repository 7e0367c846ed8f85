/*
 * Clones this object's components onto the right and left controller objects during Awake, then
 * copies pointer smoothing and collision colours to their pointer renderers. GetComponentsToCopy
 * takes this object's components minus the exclude list. Before that, Awake adds this object's
 * Transform and the copier itself to exclude. CopyComponentsToControllers then adds a copy of each
 * component to each controller through ComponentCopier and records the results per hand.
 */
using System.Collections.Generic;
using UnityEngine;

public class ControllersComponentsCopier : MonoBehaviour
{

	public GameObject rightController;
	public GameObject leftController;

	public List<Component> exclude = new List<Component>();

	private List<Component> componentsToCopy;
	[HideInInspector]
	public List<Component> rightComponents;
	[HideInInspector]
	public List<Component> leftComponents;

	VRTK.VRTK_BasePointerRenderer myPointerRenderer;
	VRTK.VRTK_BasePointerRenderer rightPointerRenderer;
	VRTK.VRTK_BasePointerRenderer leftPointerRenderer;

	void Awake ()
	{
		// The target already has its own Transform, and the copier must not clone itself; the
		// Contains checks stop duplicates when the list was prefilled in the Inspector.
		if (!exclude.Contains (transform)) {
			exclude.Add (transform);
		}
		if (!exclude.Contains (this)) {
			exclude.Add (this);
		}

		GetComponentsToCopy ();
		CopyComponentsToControllers ();
	}

	protected virtual void GetComponentsToCopy ()
	{
		componentsToCopy = new List<Component> ();
		Component[] components = GetComponents<Component> ();

		foreach (Component c in components) {
			if (!exclude.Contains (c)) {
				componentsToCopy.Add (c);
			}
		}
	}

	protected virtual void CopyComponentsToControllers ()
	{
		rightComponents = new List<Component> ();
		leftComponents = new List<Component> ();

		if (rightController != null) {
			// Deactivating first defers the copies' Awake and OnEnable until SetActive(true), by
			// which point every copy is already on the controller.
			rightController.SetActive (false);
			foreach (Component c in componentsToCopy) {
				Component added = ComponentCopier.AddComponent<Component> (rightController, c);
				rightComponents.Add (added);
			}
			rightController.SetActive (true);
		}

		if (leftController != null) {
			leftController.SetActive (false);
			foreach (Component c in componentsToCopy) {
				Component added = ComponentCopier.AddComponent<Component> (leftController, c);
				leftComponents.Add (added);
			}
			leftController.SetActive (true);
		}

		// This runs after copying, so a renderer found on a controller may be one just added;
		// nothing is copied when this object has no renderer of its own.
		myPointerRenderer = GetComponent<VRTK.VRTK_BasePointerRenderer> ();
		rightPointerRenderer = rightController != null ? rightController.GetComponent<VRTK.VRTK_BasePointerRenderer> () : null;
		leftPointerRenderer = leftController != null ? leftController.GetComponent<VRTK.VRTK_BasePointerRenderer> () : null;

		if (myPointerRenderer != null) {
			if (rightPointerRenderer != null) {
				CopyPointerRenderSettings (myPointerRenderer, rightPointerRenderer);
			}

			if (leftPointerRenderer != null) {
				CopyPointerRenderSettings (myPointerRenderer, leftPointerRenderer);
			}
		}
	}

	protected virtual void CopyPointerRenderSettings (VRTK.VRTK_BasePointerRenderer copyFrom, VRTK.VRTK_BasePointerRenderer copyTo)
	{
		copyTo.pointerOriginSmoothingSettings = copyFrom.pointerOriginSmoothingSettings;
		copyTo.validCollisionColor = copyFrom.validCollisionColor;
		copyTo.invalidCollisionColor = copyFrom.invalidCollisionColor;
	}
}
