/*
 * Network payloads for user avatars. AvatarUpdate holds one ID, display name and pose, and
 * AvatarUpdates wraps a list of them in one object, the form JsonUtility needs for a top-level
 * value.
 */
using System;
using UnityEngine;

[Serializable]
public class AvatarUpdate {
    public int id;
    public string name;
    public SerializableVector3 pos;
    public SerializableQuaternion rot;

    public AvatarUpdate() {
        id = -1;
        name = "User";
        pos = new SerializableVector3(0f, 0f, 0f);
        rot = new SerializableQuaternion(0f, 0f, 0f, 0f);
    }
}

[Serializable]
public class AvatarUpdates {
    public System.Collections.Generic.List<AvatarUpdate> list;

    public AvatarUpdates(System.Collections.Generic.List<AvatarUpdate> theList) {
        list = theList;
    }
}
