/*
 * Converts between scene objects and string IDs. Numeric strings are treated as BeamView view IDs,
 * and any other string as a GameObject name or path. GetID emits the view ID when the object has a
 * BeamView, found directly or through a BeamViewReference, and otherwise falls back to the
 * object's path.
 */
using UnityEngine;
using BeamNetworking;

using System;

public static class NetworkUtilities
{
    public static BeamView FindBeamView(string id)
    {
        int viewID;
        if (Int32.TryParse(id, out viewID))
        {
            return BeamView.Find(viewID);
        }

        return null;
    }

    public static GameObject GetObjectFromID(string id)
    {
        int viewID;
        if (Int32.TryParse(id, out viewID))
        {
            return BeamView.Find(viewID).gameObject;
        }
        else
        {
            return GameObject.Find(id).gameObject;
        }
    }

    public static string GetID(GameObject gameObject)
    {
        BeamView beamView = GetBeamView(gameObject);
        if (beamView != null)
        {
            return beamView.ViewID.ToString();
        }

        return gameObject.GetPath();
    }

    public static BeamView GetBeamView(GameObject gameObject)
    {
        // A BeamView on the object itself takes precedence over one reached through
        // BeamViewReference; with neither, the result is null.
        BeamView beamView = gameObject.GetComponent<BeamView>();
        if (beamView == null)
        {
            BeamViewReference beamViewReference = gameObject.GetComponent<BeamViewReference>();
            if (beamViewReference != null)
            {
                beamView = beamViewReference.beamView;
            }
        }

        return beamView;
    }
}
