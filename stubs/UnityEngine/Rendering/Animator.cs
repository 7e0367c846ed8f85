// Stand-in for UnityEngine.Animator and AnimationClip (Unity engine stand-in, see README.md). No
// animation plays: an Animator keeps the parameters it is given, and a clip is a name. What the
// controller does with bool parameters is kept as clips of the stand-in's own: when a parameter
// takes a value, its clip plays for its length and then calls its animation event (a method on the
// object's components), as Unity's animation events do. Scenes give an animator those clips with
// StandIn.AnimatorClips.Add.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [Serializable]
        internal class Clip
        {
            [SerializeField] internal string parameter;
            [SerializeField] internal bool value;
            [SerializeField] internal float length;
            [SerializeField] internal string eventFunction;
        }

        [SerializeField] internal List<Clip> m_Clips;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Clip playing;
        float ends;

        public void SetBool(string name, bool value)
        {
            bool changed = GetBool(name) != value;
            bools[name] = value;
            if (!changed || !isActiveAndEnabled)
            {
                return;
            }
            foreach (var clip in m_Clips)
            {
                if (clip.parameter == name && clip.value == value)
                {
                    playing = clip;
                    ends = Time.time + clip.length;
                }
            }
        }

        public bool GetBool(string name)
        {
            return bools.TryGetValue(name, out var value) && value;
        }

        void Update()
        {
            if (playing != null && Time.time >= ends)
            {
                var clip = playing;
                playing = null;
                Lifecycle.SendToObject(gameObject, clip.eventFunction);
            }
        }

        /// <summary>A disabled animator starts again from its default state.</summary>
        void OnDisable()
        {
            playing = null;
            bools.Clear();
        }
    }

    public class AnimationClip : Object
    {
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>What an animator controller does in a scene: the clips its bool parameters play.</summary>
    public static class AnimatorClips
    {
        /// <summary>When the parameter takes the value, a clip of the given length plays and then calls the event function.</summary>
        public static void Add(Animator animator, string parameter, bool value, float length, string eventFunction)
        {
            animator.m_Clips.Add(new Animator.Clip { parameter = parameter, value = value, length = length, eventFunction = eventFunction });
        }
    }
}
