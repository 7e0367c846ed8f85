// Stand-in for UnityEngine.ScriptableObject (Unity engine stand-in, see README.md).
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
