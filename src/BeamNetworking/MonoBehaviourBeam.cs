/*
 * Base component whose beamView property looks up the matching BeamView through BeamView.Get on
 * first read and caches it for later reads.
 */
using BeamNetworking;
using UnityEngine;

namespace BeamNetworking
{
    public class MonoBehaviourBeam : MonoBehaviour
    {
        private BeamView bvCache;
        public BeamView beamView
        {
            get
            {
                // If Get returns null, nothing is cached and the lookup repeats on every access.
                if (bvCache == null)
                {
                    bvCache = BeamView.Get(this);
                }
                return bvCache;
            }
        }
    }
}
