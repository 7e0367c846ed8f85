/*
 * Network message with a drone's object and holder IDs and its local pose, filled either from a
 * live NetworkDrone or from a stored DroneSave.
 */
using System;
using UnityEngine;

[Serializable]
public class DroneUpdate {
    public int oID = -1;
    public int hID = -1;
    public SerializableVector3 pos;
    public SerializableQuaternion rot;
    public SerializableVector3 sca;
    public DroneUpdate() {
        oID = -1;
        hID = -1;
        pos = new SerializableVector3(0f, 0f, 0f);
        rot = new SerializableQuaternion(0f, 0f, 0f, 0f);
        sca = new SerializableVector3(0f, 0f, 0f);
    }

    /// <summary>
    /// Copies the IDs and the local pose from the live drone, which must not be null.
    /// </summary>
    public DroneUpdate(NetworkDrone drone) {
        oID = drone.objectID;
        hID = drone.holderID;
        UpdateFromTransform(drone.transform);
    }

    /// <summary>
    /// hID is not set here, so it keeps its -1 field initializer.
    /// </summary>
    public DroneUpdate(DroneSave save) {
        oID = save.data.oID;
        pos = save.data.position;
        rot = save.data.rotation;
        sca = save.data.scale;
    }

    public void UpdateFromTransform(Transform transform) {
        // A null transform leaves the previous pose values in place.
        if(transform == null) return;
        pos = new SerializableVector3(transform.localPosition);
        rot = new SerializableQuaternion(transform.localRotation);
        sca = new SerializableVector3(transform.localScale);
    }
}
