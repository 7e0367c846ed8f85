/*
 * Holds a touch interactor, a UI pointer and a list of hovered objects; it defines no methods.
 */
using System.Collections.Generic;
using UnityEngine;
using VRTK;
using UnityEngine.Events;

public class VRTKControllerHoverProvider : MonoBehaviour {

    public VRTK_InteractTouch interactTouch;
    public VRTK_UIPointer UIPointer;
    public List<GameObject> hovering = new List<GameObject>();
}
