/*
 * Extends the base sync with a CollisionDetector's radius and its attached objects, which the
 * record stores as scene object IDs and which are resolved back to components on read.
 */
using UnityEngine;

public class RelaySceneObjectMono_CollisionDetector : RelaySceneObjectMono
{
    public CollisionDetector collisionDetector
    {
        get
        {
            if(_collisionDetector == null)
            {
                _collisionDetector = GetComponentInChildren<CollisionDetector>(true);
            }
            return _collisionDetector;
        }
    }
    private CollisionDetector _collisionDetector;

    #region Read_Write

    public override void ReadFromSceneObject()
    {
        base.ReadFromSceneObject();

        var so = GetSceneObject<RelaySceneObject_CollisionDetector>();
        // A stored radius of zero is treated as unset and leaves the detector's own radius.
        if(so.radius != 0f)
        {
            collisionDetector.Radius = so.radius;
        }

        // IDs with no matching object in the current scene are skipped silently.
        foreach(var attachedID in so.attached)
        {
            var attachedObjectMono = RelaySceneManager.instance.currentScene.GetSceneObjectMono(attachedID);
            if(attachedObjectMono != null)
            {
                collisionDetector.AddAttachedObject(attachedObjectMono.GetComponent<CollisionDetection>());
            }
        }
    }

    public override void WriteToSceneObject()
    {
        base.WriteToSceneObject();

        var so = GetSceneObject<RelaySceneObject_CollisionDetector>();
        so.radius = collisionDetector.Radius;
        // The ID list is rebuilt from scratch, so an object detached on the component disappears
        // from the record on the next write.
        so.attached.Clear();
        collisionDetector.attachedObjects.RemoveAll(a => a == null); // objects deleted while attached
        foreach(var attached in collisionDetector.attachedObjects)
        {
            var attachedObjectMono = attached.GetComponent<RelaySceneObjectMono>();
            so.attached.AddListValue(attachedObjectMono.sceneObject.ID);
        }
    }
    #endregion Read_Write
}
