// Stand-in for UnityEngine.Gizmos (Unity engine stand-in, see README.md). Gizmos are drawn only in
// Unity's editor; the player draws none, so these do nothing.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
