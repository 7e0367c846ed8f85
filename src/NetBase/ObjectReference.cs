/*
 * What a network behaviour knows about the GameObject it sits on: the BeamView found on it
 * directly or through a BeamViewReference, if there is one.
 */
using BeamNetworking;
using UnityEngine;

namespace NetBase
{
    public class ObjectReference
    {
        public readonly GameObject gameObject;

        private readonly BeamView beamView;

        /// <summary>True when a view was found when this reference was made.</summary>
        public bool IsBeamView { get; private set; }

        public ObjectReference(GameObject gameObject)
        {
            this.gameObject = gameObject;
            this.beamView = NetworkUtilities.GetBeamView(gameObject);
            this.IsBeamView = this.beamView != null;
        }

        public BeamView GetBeamView()
        {
            return this.beamView;
        }
    }
}
