/*
 * Pointer tests for the right controller: the Space key shows the beam, which reports what it
 * enters and, while a box is grabbed, holds it at the beam's shorter grab length. A second test
 * has the UI pointer hover over and click a button on a small world-space canvas placed in front
 * of the hand.
 */
using System.Collections.Generic;
using Example;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VRTK;
using Xunit;

namespace Tests.VR
{
    public class PointerTests : RigTest
    {
        [Fact]
        public void ThePointerKeyShowsTheBeamWhichReportsItsTargetAndShortensWhileItHoldsIt()
        {
            Host.RunFrames(2);
            // The box is 0.8 metres along the hand's forward direction, so the beam reaches it.
            var box = Box(Hand.position + Hand.forward * 0.8f);
            var pointer = Alias.GetComponent<VRTK_Pointer>();
            var entered = new List<Transform>();
            pointer.DestinationMarkerEnter += (s, e) => entered.Add(e.target);
            // Pointer object 2 is the one whose renderer is taken as the beam's tracer; it must be
            // hidden until Space is pressed.
            var tracer = pointer.pointerRenderer.GetPointerObjects()[2].GetComponent<Renderer>();
            Assert.False(tracer.enabled);

            Tap(KeyCode.Space);
            Assert.True(tracer.enabled);
            Assert.Equal(new[] { box.transform }, entered);

            Tap(KeyCode.F);
            Assert.True(box.IsGrabbed());
            Host.RunFrames(2);
            // The grabbed box sits 0.25 metres from the hand, the grabLength that SDKEventTests
            // expects the simulator setup to give the beam.
            Assert.Equal(0.25f, Vector3.Distance(Hand.position, box.transform.position), 2);

            Tap(KeyCode.F);
            // After the release, the beam's maximum length goes back to the standard length of 1.
            Assert.Equal(1f, ((VRTK_StraightPointerRenderer)pointer.pointerRenderer).maximumLength);
        }

        [Fact]
        public void TheUIPointerClicksAButtonOnAWorldSpaceCanvas()
        {
            // The event system has to exist before the UI pointer can hover or click.
            Widgets.EventSystem();
            Host.RunFrames(2);
            var canvasObject = new GameObject("Panel", typeof(RectTransform));
            // The canvas is built while inactive, so its components start only when all of them
            // are in place.
            canvasObject.SetActive(false);
            canvasObject.transform.SetPositionAndRotation(Hand.position + Hand.forward * 0.5f, Hand.rotation);
            // A 400 by 400 rect at 0.001 scale makes a 0.4 metre panel, 0.5 metres in front of the
            // hand and facing the same way.
            canvasObject.transform.localScale = Vector3.one * 0.001f;
            ((RectTransform)canvasObject.transform).sizeDelta = new Vector2(400f, 400f);
            canvasObject.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            canvasObject.AddComponent<GraphicRaycaster>();
            canvasObject.AddComponent<VRTKCanvas>();
            var buttonObject = new GameObject("Button", typeof(RectTransform));
            buttonObject.transform.SetParent(canvasObject.transform, false);
            buttonObject.AddComponent<Image>();
            int clicks = 0;
            buttonObject.AddComponent<Button>().onClick.AddListener(() => clicks++);
            canvasObject.SetActive(true);

            Tap(KeyCode.Space);
            Assert.Contains(buttonObject, Alias.GetComponent<VRTK_UIPointer>().pointerEventData.hovered);
            Tap(KeyCode.F);
            Assert.Equal(1, clicks);
        }
    }
}
