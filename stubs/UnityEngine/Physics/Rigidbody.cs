// Stand-in for UnityEngine.Rigidbody, Joint, FixedJoint and Collision (Unity engine stand-in, see
// README.md). There are no dynamics: a body keeps the values it is given, and its presence is what
// lets a trigger report overlaps.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        [SerializeField] bool m_IsKinematic;
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] Vector3 m_Velocity;
        [SerializeField] Vector3 m_AngularVelocity;

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set { m_IsKinematic = value; }
        }

        public bool useGravity
        {
            get { return m_UseGravity; }
            set { m_UseGravity = value; }
        }

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        public Vector3 angularVelocity
        {
            get { return m_AngularVelocity; }
            set { m_AngularVelocity = value; }
        }
    }

    [RequireComponent(typeof(Rigidbody))]
    public class Joint : Component
    {
        [SerializeField] Rigidbody m_ConnectedBody;
        [SerializeField] float m_BreakForce = float.PositiveInfinity;
        [SerializeField] bool m_EnableCollision;

        public Rigidbody connectedBody
        {
            get { return m_ConnectedBody; }
            set { m_ConnectedBody = value; }
        }

        public float breakForce
        {
            get { return m_BreakForce; }
            set { m_BreakForce = value; }
        }

        public bool enableCollision
        {
            get { return m_EnableCollision; }
            set { m_EnableCollision = value; }
        }
    }

    public class FixedJoint : Joint
    {
    }

    /// <summary>The argument of the OnCollision messages, which the stand-in never sends (no dynamics).</summary>
    public class Collision
    {
    }
}
