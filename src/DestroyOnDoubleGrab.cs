/*
 * Destroys an interactable object when it is grabbed and released twice in quick succession. The
 * grab and ungrab handlers share one coroutine handle, deleteMe, which Waiting clears after
 * doubleClickTime seconds. An ungrab while the handle is set destroys the object, and a grab while
 * it is set force-stops the interaction.
 */
using System.Collections;
using UnityEngine;

public class DestroyOnDoubleGrab : MonoBehaviour
{
	public float doubleClickTime = 0.4f;
	VRTK.VRTK_InteractableObject interactable;
	Coroutine deleteMe;

	protected virtual void Awake ()
	{
		if (interactable == null) {
			interactable = GetComponent<VRTK.VRTK_InteractableObject> ();
		}
	}

	protected virtual void OnEnable ()
	{
		Listen (true);
	}

	protected virtual void OnDisable ()
	{
		Listen (false);
	}

	protected virtual void Listen (bool listen)
	{
		if (listen) {
			interactable.InteractableObjectGrabbed += Grabbed;
			interactable.InteractableObjectUngrabbed += Ungrabbed;
		} else {
			interactable.InteractableObjectGrabbed -= Grabbed;
			interactable.InteractableObjectUngrabbed -= Ungrabbed;
		}
	}

	void Grabbed (object sender, VRTK.InteractableObjectEventArgs e)
	{
		if (deleteMe != null) {
			interactable.ForceStopInteracting ();
		} else if (!interactable.holdButtonToGrab) {
			deleteMe = StartCoroutine (Waiting ());
		}
	}

	void Ungrabbed (object sender, VRTK.InteractableObjectEventArgs e)
	{
		if (deleteMe != null) {
			Destroy (gameObject);
		} else {
			deleteMe = StartCoroutine (Waiting ());
		}
	}

	IEnumerator Waiting ()
	{
		// A realtime wait, so the window ignores Time.timeScale.
		yield return new WaitForSecondsRealtime (doubleClickTime);
		deleteMe = null;
	}
}
