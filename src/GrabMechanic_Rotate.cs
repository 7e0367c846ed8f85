/*
 * Adds no behaviour to VRTK's rotate-transform grab attach mechanic.
 */
using UnityEngine;
using VRTK.GrabAttachMechanics;

public class GrabMechanic_Rotate : VRTK_RotateTransformGrabAttach
{
}
