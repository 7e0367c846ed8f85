// Stand-in for UnityEngine.Camera (Unity engine stand-in, see README.md). Nothing is drawn: once
// a frame, after LateUpdate, each enabled camera on an active object raises the static onPreCull
// and then onPreRender. Camera.main is the first such camera tagged "MainCamera".
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);

        public static CameraCallback onPreCull;
        public static CameraCallback onPreRender;

        /// <summary>The enabled cameras on active objects, in the order they were enabled.</summary>
        static readonly List<Camera> live = new List<Camera>();

        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] RenderTexture m_TargetTexture;

        public float fieldOfView
        {
            get { return m_FieldOfView; }
            set { m_FieldOfView = value; }
        }

        public RenderTexture targetTexture
        {
            get { return m_TargetTexture; }
            set { m_TargetTexture = value; }
        }

        public static Camera main
        {
            get { return live.FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }

        void OnEnable()
        {
            live.Add(this);
        }

        void OnDisable()
        {
            live.Remove(this);
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            Host.Render += Render;
            Host.Resetting += () =>
            {
                live.Clear();
                onPreCull = null;
                onPreRender = null;
            };
        }

        static void Render()
        {
            foreach (var cam in live.ToArray())
            {
                if (cam.isActiveAndEnabled)
                {
                    onPreCull?.Invoke(cam);
                    onPreRender?.Invoke(cam);
                }
            }
        }
    }
}
