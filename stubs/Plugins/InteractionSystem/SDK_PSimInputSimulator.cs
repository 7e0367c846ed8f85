// Stand-in for the InteractionSystem plug-in's SDK_PSimInputSimulator (plug-in stand-ins, see
// README.md): the "PSimulator" flat-camera simulator, VRTK's keyboard-and-mouse simulator with the
// hands kept in front of the camera.
using UnityEngine;
using VRTK;

namespace InteractionSystem
{
    public class SDK_PSimInputSimulator : SDK_InputSimulator
    {
        public Vector3 controllerPosition = new Vector3(0f, -0.15f, 0.3f);

        /// <summary>Puts the hands in front of the camera, facing where it faces.</summary>
        public void UpdateControllers()
        {
            var view = GetComponentInChildren<Camera>(true).transform;
            foreach (var hand in new[] { rightHand, leftHand })
            {
                hand.SetPositionAndRotation(view.TransformPoint(controllerPosition), view.rotation);
            }
        }

        protected override void Update()
        {
            base.Update();
            UpdateControllers();
        }
    }
}
