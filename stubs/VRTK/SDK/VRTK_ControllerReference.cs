// Stand-in for VRTK.VRTK_ControllerReference (VRTK stand-in, see README.md): one hand of the
// loaded setup, seen as its script alias, its actual controller and its model. A reference is valid
// while the loaded setup's controller SDK knows its actual controller, switched off or not (the
// project's simulator switches off the hand it does not drive, and still focuses with it).
using UnityEngine;

namespace VRTK
{
    public class VRTK_ControllerReference
    {
        static readonly VRTK_ControllerReference left = new VRTK_ControllerReference(SDK_BaseController.ControllerHand.Left);
        static readonly VRTK_ControllerReference right = new VRTK_ControllerReference(SDK_BaseController.ControllerHand.Right);

        public readonly SDK_BaseController.ControllerHand hand;

        VRTK_ControllerReference(SDK_BaseController.ControllerHand hand)
        {
            this.hand = hand;
        }

        public GameObject scriptAlias
        {
            get { return hand == SDK_BaseController.ControllerHand.Left ? VRTK_DeviceFinder.GetControllerLeftHand() : VRTK_DeviceFinder.GetControllerRightHand(); }
        }

        public GameObject actual
        {
            get { return hand == SDK_BaseController.ControllerHand.Left ? VRTK_DeviceFinder.GetControllerLeftHand(true) : VRTK_DeviceFinder.GetControllerRightHand(true); }
        }

        /// <summary>The model of the controller; the simulator's hands are their own models.</summary>
        public GameObject model
        {
            get { return actual; }
        }

        internal uint index
        {
            get
            {
                var sdk = VRTK_SDK_Bridge.GetControllerSDK();
                return sdk != null ? sdk.GetControllerIndex(actual) : uint.MaxValue;
            }
        }

        /// <summary>The reference for the hand the given script alias, actual controller or model belongs to; null for any other object.</summary>
        public static VRTK_ControllerReference GetControllerReference(GameObject controller)
        {
            return GetControllerReference(VRTK_DeviceFinder.GetControllerHand(controller));
        }

        internal static VRTK_ControllerReference GetControllerReference(SDK_BaseController.ControllerHand hand)
        {
            switch (hand)
            {
                case SDK_BaseController.ControllerHand.Left: return left;
                case SDK_BaseController.ControllerHand.Right: return right;
                default: return null;
            }
        }

        /// <summary>The SDK's index of the referenced controller; uint.MaxValue for none.</summary>
        public static uint GetRealIndex(VRTK_ControllerReference reference)
        {
            return reference != null ? reference.index : uint.MaxValue;
        }

        public static bool IsValid(VRTK_ControllerReference reference)
        {
            if (reference == null)
            {
                return false;
            }
            var actualController = reference.actual;
            return actualController != null && reference.index != uint.MaxValue;
        }
    }
}
