// Stand-in for VRTK.VRTK_PlayerObject (VRTK stand-in, see README.md): marks an object VRTK made for
// the player (controller colliders, pointer parts, highlighters) with what it is.
using UnityEngine;

namespace VRTK
{
    public class VRTK_PlayerObject : MonoBehaviour
    {
        public enum ObjectTypes
        {
            Null,
            Pointer,
            Highlighter,
            Collider
        }

        public ObjectTypes objectType;

        public static void SetPlayerObject(GameObject obj, ObjectTypes objType)
        {
            var playerObject = obj.GetComponent<VRTK_PlayerObject>();
            if (playerObject == null)
            {
                playerObject = obj.AddComponent<VRTK_PlayerObject>();
            }
            playerObject.objectType = objType;
        }
    }
}
