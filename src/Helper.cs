/*
 * General utilities shared by the other types. They cover JSON conversion that returns defaults
 * instead of throwing, OBJ and glTF/GLB loading and reading into strings, and builders that
 * snapshot a transform into update messages. They also list directory contents, extract file
 * names, and write saved or received local poses back onto transforms.
 */
using Dummiesman;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class Helper {
    public static T FromJson<T>(string str) {
        try {
            // Any parse error yields default(T), which is null for classes, so callers must check
            // the result.
            return JsonUtility.FromJson<T>(str);
        }
        catch {
            return default(T);
        }
    }

    public static string ToJson(object obj) {
        try {
            // Produces compact output without pretty-printing, and returns an empty string on
            // failure.
            return JsonUtility.ToJson(obj, false);
        }
        catch {
            return "";
        }
    }

    public static GameObject LoadObjectFromPath(string objPath) {
        return new OBJLoader().Load(objPath);
    }

    public static GameObject ModelLoadFromString(string meshString) {
        // ASCII encoding turns every non-ASCII character into '?' before the mesh text is parsed.
        var textStream = new MemoryStream(Encoding.ASCII.GetBytes(meshString));
        return new OBJLoader().Load(textStream);
    }

    public static string StringFromFile(string filename) {
        var sw = File.OpenText(filename);
        string usefulString;
        usefulString = sw.ReadToEnd();
        sw.Close();
        return usefulString;
    }

    public static (string, string) GetObjAndMtlString(string objPath) {
        // Swaps the last three characters, so chair.obj pairs with chair.mtl. The material text
        // stays empty when that file is absent.
        string mtlPath = objPath.Substring(0, objPath.Length - 3) + "mtl";
        string objString = StringFromFile(objPath);

        string mtlString = "";
        if(File.Exists(mtlPath)) {
            mtlString = StringFromFile(mtlPath);
        }
        return (objString, mtlString);
    }

    /// <summary>The GLB file's bytes, as Base64 text.</summary>
    public static string GetGlbString(string glbPath) {
        return System.Convert.ToBase64String(File.ReadAllBytes(glbPath));
    }

    /// <summary>The glTF text and its binary buffer's bytes as Base64 text ("" when it has none).</summary>
    public static (string, string) GetGltfAndBinString(string gltfPath) {
        // car.gltf pairs with car.bin by replacing the last four characters.
        string binPath = gltfPath.Substring(0, gltfPath.Length - 4) + "bin";
        string gltfString = StringFromFile(gltfPath);

        string binString = "";
        if(File.Exists(binPath)) {
            binString = System.Convert.ToBase64String(File.ReadAllBytes(binPath));
        }
        return (gltfString, binString);
    }

    public static AssemblyUpdate BuildAssemblyUpdate(int oID, int hID, ObjectAssembly assembly) {
        // The constructor runs first and sets every field to its default. The initializer then
        // overrides the IDs and the transform fills the pose, leaving pID at -1.
        AssemblyUpdate newUpdate = new AssemblyUpdate {
            oID = oID,
            hID = hID,
        };
        newUpdate.UpdateFromTransform(assembly.transform);
        return newUpdate;
    }

    public static DroneUpdate BuildDroneUpdate(int oID, NetworkDrone drone) {
        // hID is not set, so it stays -1 from the constructor.
        DroneUpdate newUpdate = new DroneUpdate {
            oID = oID,
        };
        newUpdate.UpdateFromTransform(drone.transform);
        return newUpdate;
    }

    public static ObjectUpdate BuildObjectUpdate(int oID, int hID, NetworkObject netObj) {
        ObjectUpdate newUpdate = new ObjectUpdate();
        newUpdate.oID = oID;
        newUpdate.hID = hID;
        newUpdate.UpdateFromTransform(netObj.transform);
        // Logs the captured position on every call.
        Debug.Log($"{ newUpdate.pos.x}, { newUpdate.pos.y}, { newUpdate.pos.z}");
        return newUpdate;
    }

    /// <summary>
    /// Returns all files stored in a given directory.
    /// </summary>
    public static string[] GetAllFilesInDirectory(string directory) {
        return GetAllInDirectory(directory, 0);
    }

    /// <summary>
    /// Returns all the directories nested in a given directory.
    /// </summary>
    public static string[] GetAllDirectoriesInDirectory(string directory) {
        return GetAllInDirectory(directory, 1);
    }

    /// <summary>
    /// type 0 lists files and type 1 lists subfolders, both at the top level only. Any other type,
    /// or a folder that does not exist, gives an empty array.
    /// </summary>
    public static string[] GetAllInDirectory(string directory, int type) {
        string[] refArray = new string[0];

        if(Directory.Exists(directory)) {
            switch(type) {
                case 0: // all files
                    refArray = Directory.GetFiles(directory);
                    break;
                case 1: // all sub-directories
                    refArray = Directory.GetDirectories(directory);
                    break;
            }
        }

        return refArray;
    }

    public static Transform ParentTransform(Transform parent, ref Transform child, bool resetLocal = true) {
        // Local values are read before reparenting because assigning parent keeps the world pose
        // and so changes them. With resetLocal they are written back, keeping the same offsets
        // relative to the new parent.
        var resetPos = child.localPosition;
        var resetScale = child.localScale;
        var resetRot = child.localRotation;
        child.parent = parent;
        if(resetLocal) {
            child.localPosition = resetPos;
            child.localScale = resetScale;
            child.localRotation = resetRot;
        }
        return child;
    }

    public static Transform ResetTransformMinusScale(ref Transform transform) {
        transform.localPosition = Vector3.zero;
        // Euler of zero is the identity rotation, and scale is left as it was.
        transform.localRotation = Quaternion.Euler(Vector3.zero);
        return transform;
    }

    public static Transform ResetTransform(ref Transform transform) {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.Euler(Vector3.zero);
        transform.localScale = Vector3.one;
        return transform;
    }

    public static string ReturnProperFileName(string file) {
        string[] refArray;
        // Backslashes win: any backslash splits there and returns the last part. Otherwise the '/'
        // split, which always has at least one element, is used, so a/b/c.obj gives c.obj, a bare
        // name comes back whole, and a trailing separator gives an empty string.
        refArray = file.Split('\\');
        if(refArray.Length > 1) {
            return refArray[refArray.Length - 1];
        } else {
            refArray = file.Split('/');
            if(refArray.Length >= 1) {
                return refArray[refArray.Length - 1];
            }
        }
        return string.Empty;
    }

    public static List<string> ReturnProperFileNamesList(string[] files) {
        // Keeps only non-empty names, so entries ending in a separator are dropped.
        List<string> refList = new List<string>();
        foreach(string item in files) {
            var formatted = ReturnProperFileName(item);
            if(!formatted.Equals(string.Empty)) {
                refList.Add(formatted);
            }
        }
        return refList;
    }

    public static void UpdateTransformFromAssemblySave(ref Transform transform, AssemblySave assemblySave) {
        ObjectData data = assemblySave.data;
        // Each of these overloads writes local, not world, position, rotation and scale.
        UpdateTransform(ref transform, data.position.toVector3(), data.rotation.toQuaternion(), data.scale.toVector3());
    }

    public static void UpdateTransformFromModelSave(ref Transform transform, ModelObjectSave modelSave) {
        ObjectData data = modelSave.data;
        UpdateTransform(ref transform, data.position.toVector3(), data.rotation.toQuaternion(), data.scale.toVector3());
    }

    public static void UpdateTransformFromDroneUpdate(ref Transform transform, DroneUpdate droneUpdate) {
        UpdateTransform(ref transform, droneUpdate.pos.toVector3(), droneUpdate.rot.toQuaternion(), droneUpdate.sca.toVector3());
    }

    public static void UpdateTransformFromObjectUpdate(ref Transform transform, ObjectUpdate objectUpdate) {
        UpdateTransform(ref transform, objectUpdate.pos.toVector3(), objectUpdate.rot.toQuaternion(), objectUpdate.sca.toVector3());
    }

    private static void UpdateTransform(ref Transform transform, Vector3 pos, Quaternion rot, Vector3 sca) {
        transform.localPosition = pos;
        transform.localRotation = rot;
        transform.localScale = sca;
    }
}
