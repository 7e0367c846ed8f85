/*
 * Holds a BeamView reference that other components can reach through this behaviour.
 */
using BeamNetworking;
using UnityEngine;

public class BeamViewReference : MonoBehaviour
{
    public BeamView beamView;
}
