/*
 * Represents one imported model on disk. The constructor resolves the model file from the given
 * path and records its folder, taking the folder's name as the model's name. It then loads or
 * creates the sibling info.rminfo that holds the model's scale. Setting Scale saves the value
 * through RelayModelInfo and raises ScaleUpdated. The RelayModelMono attached when GameObject is
 * first assigned listens for that event to resize the object.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class RelayModel
{
    public string name;
    public string path;
    public string folder;
    private RelayModelInfo modelInfo;

    [System.NonSerialized]
    public GameObject gameObject;
    /// <summary>
    /// Only the first assignment takes effect; later sets are ignored, so a second RelayModelMono
    /// is never added to the object.
    /// </summary>
    public GameObject GameObject
    {
        get
        {
            return gameObject;
        }
        set
        {
            if(gameObject == null)
            {
                gameObject = value;
                gameObject.AddComponent<RelayModelMono>().Initialize(this);
            }
        }
    }

    public System.Action ScaleUpdated;
    public float Scale
    {
        get
        {
            return modelInfo.Scale;
        }
        set
        {
            modelInfo.Scale = value;
            ScaleUpdated?.Invoke();
        }
    }

    /// <summary>
    /// When the resolved file does not exist, name, path and folder stay null and no model info is
    /// loaded or created.
    /// </summary>
    public RelayModel(string path)
    {
        path = FileHandling.GetModelFile(path);
        if (!File.Exists(path))
            return;

        this.path = path;
        folder = Path.GetDirectoryName(path);
        // The name comes from the containing folder, e.g. a file at Models/Chair/chair.gltf gives
        // the name Chair.
        name = Path.GetFileName(Path.GetDirectoryName(path));

        GetModelInfo();
    }

    private void GetModelInfo()
    {
        string modelInfoFile = Path.Combine(Path.GetDirectoryName(path), "info.rminfo");
        if(File.Exists(modelInfoFile))
        {
            modelInfo = RelayModelInfo.FromFile(modelInfoFile);
            if (modelInfo != null)
                return;
        }
        modelInfo = new RelayModelInfo(modelInfoFile);
    }

    public override bool Equals(object obj)
    {
        if(obj == null)
        {
            return string.IsNullOrWhiteSpace(name);
        }
        if (obj is RelayModel relayModel)
        {
            return name == relayModel.name;
        }
        return false;
    }

    public override int GetHashCode()
    {
        return name.GetHashCode();
    }
}
