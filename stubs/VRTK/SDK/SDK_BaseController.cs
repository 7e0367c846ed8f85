// Stand-in for VRTK.SDK_BaseController, SDK_BaseHeadset and SDK_DescriptionAttribute (VRTK
// stand-in, see README.md). A controller SDK answers for the loaded setup's controllers: button
// states, axes, controller type and the touch-collider prefab, and raises the ready events the SDK
// manager announces.
using System;
using UnityEngine;

namespace VRTK
{
    public struct ControllerReadyEventArgs
    {
        public VRTK_ControllerReference controllerReference;
    }

    public delegate void ControllerReadyEventHandler(object sender, ControllerReadyEventArgs e);

    public abstract class SDK_BaseController
    {
        public enum ButtonTypes
        {
            ButtonOne,
            ButtonTwo,
            Grip,
            GripHairline,
            StartMenu,
            Trigger,
            TriggerHairline,
            Touchpad,
            TouchpadTwo,
            MiddleFinger,
            RingFinger,
            PinkyFinger
        }

        public enum ButtonPressTypes
        {
            Press,
            PressDown,
            PressUp,
            Touch,
            TouchDown,
            TouchUp
        }

        public enum ControllerHand
        {
            None,
            Left,
            Right
        }

        public enum ControllerType
        {
            Undefined,
            Custom,
            Simulator_Hand
        }

        public event ControllerReadyEventHandler LeftControllerReady;
        public event ControllerReadyEventHandler RightControllerReady;

        internal VRTK_SDKSetup setup;

        public abstract bool GetControllerButtonState(ButtonTypes buttonType, ButtonPressTypes pressType, VRTK_ControllerReference controllerReference);

        public abstract Vector2 GetButtonAxis(ButtonTypes buttonType, VRTK_ControllerReference controllerReference);

        public abstract float GetButtonHairlineDelta(ButtonTypes buttonType, VRTK_ControllerReference controllerReference);

        internal abstract ControllerType GetCurrentControllerType(VRTK_ControllerReference controllerReference);

        internal abstract string GetControllerDefaultColliderPath(ControllerHand hand);

        /// <summary>The SDK's index of an actual controller; uint.MaxValue when it is none of them.</summary>
        internal abstract uint GetControllerIndex(GameObject actualController);

        internal void OnControllerReady(ControllerHand hand, VRTK_ControllerReference reference)
        {
            var e = new ControllerReadyEventArgs { controllerReference = reference };
            (hand == ControllerHand.Left ? LeftControllerReady : RightControllerReady)?.Invoke(this, e);
        }
    }

    public abstract class SDK_BaseHeadset
    {
        public enum HeadsetType
        {
            Undefined,
            Simulator,
            HpReverbVive,
            ViveCosmos,
            Vive,
            ViveObject,
            Index
        }
    }

    /// <summary>Names the system SDK a controller SDK belongs to.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class SDK_DescriptionAttribute : Attribute
    {
        public readonly Type systemSDK;

        public SDK_DescriptionAttribute(Type systemSDK)
        {
            this.systemSDK = systemSDK;
        }
    }
}
