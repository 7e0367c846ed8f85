// Stand-in for UnityEngine.Animator and AnimationClip (Unity engine stand-in, see README.md). No
// animation plays: an Animator keeps the parameters it is given, and a clip is a name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            return bools.TryGetValue(name, out var value) && value;
        }
    }

    public class AnimationClip : Object
    {
    }
}
