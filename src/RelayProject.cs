/*
 * Models a project folder on disk. The folder holds .rscene scene files at its top level, a Models
 * subfolder with one directory per imported model, and a ProjectSettings subfolder. The
 * constructor scans scenes and models once. ImportModel copies a model file, its .bin companion
 * and its textures folder into a new, uniquely named model directory, and RemoveImportedModel
 * deletes that directory again. Projects compare equal by folder name, and Info summarises the
 * name and model names as a Hashtable.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

[System.Serializable]
public class RelayProject {
    private string name;
    /// <summary>
    /// The name is the last segment of projectFolder, e.g. Projects/Bridge gives Bridge; it is null
    /// if the constructor returned early.
    /// </summary>
    public string Name
    {
        get
        {
            return Path.GetFileName(projectFolder);
        }
    }

    public string projectFolder;
    public string ProjectSettingsFolder
    {
        get
        {
            // A blank project folder yields the relative path ProjectSettings instead of passing
            // null to Path.Combine, which would throw.
            return Path.Combine(string.IsNullOrWhiteSpace(projectFolder) ? string.Empty : projectFolder, "ProjectSettings");
        }
    }
    public string ModelsFolder
    {
        get
        {
            return Path.Combine(string.IsNullOrWhiteSpace(projectFolder) ? string.Empty : projectFolder, "Models");
        }
    }

    /// <summary>
    /// A project counts as valid only when its folder is set and a Models subfolder exists;
    /// ProjectSettings is not required.
    /// </summary>
    public bool IsValid
    {
        get
        {
            return (!string.IsNullOrWhiteSpace(projectFolder) && HasModelsFolder);
        }
    }

    public bool HasProjectSettingsFolder
    {
        get
        {
            return ((!string.IsNullOrWhiteSpace(projectFolder)) && Directory.Exists(ProjectSettingsFolder));
        }
    }
    public bool HasModelsFolder
    {
        get
        {
            return ((!string.IsNullOrWhiteSpace(projectFolder)) && Directory.Exists(ModelsFolder));
        }
    }

    /// <summary>
    /// Builds a new table on each read with two keys: name, and models, a string array of the names
    /// in models.
    /// </summary>
    public Hashtable Info
    {
        get
        {
            Hashtable retVal = new Hashtable();

            retVal["name"] = Name;
            List<string> modelNames = new List<string>();
            foreach (RelayModel relayModel in models)
            {
                modelNames.Add(relayModel.name);
            }
            retVal["models"] = modelNames.ToArray();

            return retVal;
        }
    }

    public List<RelayModel> models = new List<RelayModel>();

    private List<RelayScene> scenes = new List<RelayScene>();
    /// <summary>
    /// Rescans the folder and deserializes each .rscene again on every read, so callers get new
    /// objects rather than the cached scenes list. Unreadable scenes are left out.
    /// </summary>
    public List<RelayScene> ScenesInProject
    {
        get
        {
            List<RelayScene> sceneList = new List<RelayScene>();

            foreach (string file in Directory.GetFiles(projectFolder))
            {
                if (file.EndsWith(".rscene"))
                {
                    string sceneName = Path.GetFileNameWithoutExtension(file);
                    RelayScene scene = GetScene(sceneName);
                    if (scene != null)
                    {
                        sceneList.Add(scene);
                    }
                }
            }

            return sceneList;
        }
    }


    public RelayProject(string path)
    {
        // A blank or missing path leaves the project empty, with projectFolder null and no scenes
        // or models read.
        if (string.IsNullOrWhiteSpace(path) || !Directory.Exists(path))
            return;

        projectFolder = path;

        ReadScenesInProject();
        ReadModelsInProject();
    }

    protected void ReadScenesInProject()
    {
        scenes.Clear();

        List<RelayScene> sceneList = new List<RelayScene>();

        foreach (string file in Directory.GetFiles(projectFolder))
        {
            if (file.EndsWith(".rscene"))
            {
                string sceneName = Path.GetFileNameWithoutExtension(file);
                RelayScene scene = GetScene(sceneName);
                if (scene != null)
                {
                    sceneList.Add(scene);
                }
            }
        }

        scenes.AddRange(sceneList);
    }

    protected void ReadModelsInProject()
    {
        models.Clear();

        List<RelayModel> modelList = new List<RelayModel>();

        if (HasModelsFolder)
        {
            foreach (string directory in Directory.GetDirectories(ModelsFolder))
            {
                RelayModel relayModel = new RelayModel(directory);
                if (relayModel != null)
                {
                    modelList.Add(relayModel);
                }
            }
        }

        models.AddRange(modelList);
    }

    public RelayModel ImportModel(string modelPath)
    {
        RelayModel relayModel = new RelayModel(CopyModelToProject(modelPath));
        models.Add(relayModel);
        return relayModel;
    }

    protected string CopyModelToProject(string modelPath)
    {
        string modelName = FileHandling.GetModelName(modelPath);
        // Applies NameDuplicateFile repeatedly until no loaded model uses the name, so importing
        // the same file twice gives each copy its own folder.
        while(models.Find(m => m.name == modelName) != null)
        {
            modelName = FileHandling.NameDuplicateFile(modelName);
        }

        string modelFolder = Path.Combine(ModelsFolder, modelName);
        Directory.CreateDirectory(modelFolder);

        string filePath = FileHandling.CopyFile(modelPath, modelFolder);
        Debug.Log("Copied model file " + modelPath + " to " + filePath);

        // A companion .bin file with the same base name beside the source, e.g. car.gltf and
        // car.bin, is copied along when it exists.
        string binFile = FileHandling.GetFullPathWithoutExtension(modelPath) + ".bin";
        if(File.Exists(binFile))
        {
            FileHandling.CopyFile(binFile, modelFolder);
        }

        // A textures folder next to the source file is copied into the model folder as well.
        string texturesFolderPath = Path.Combine(Path.GetDirectoryName(modelPath), "textures");
        if (Directory.Exists(texturesFolderPath))
        {
            FileHandling.CopyDirectory(texturesFolderPath, modelFolder, true);
        }

        // Returns the copied model file's path, which ImportModel passes to the RelayModel
        // constructor.
        return filePath;
    }

    public void RemoveImportedModel(RelayModel relayModel)
    {
        // Membership uses RelayModel.Equals, so any model with the same name matches, even if it
        // is a different instance.
        if (!models.Contains(relayModel))
            return;

        if (!string.IsNullOrWhiteSpace(relayModel.folder) && Directory.Exists(relayModel.folder))
        {
            Directory.Delete(relayModel.folder, true);
        }

        models.Remove(relayModel);
    }

    public RelayScene GetScene(string sceneName)
    {
        string sceneFile = Path.Combine(projectFolder, sceneName + ".rscene");
        if (!File.Exists(sceneFile))
        {
            Debug.LogError("Could not open Scene - File does not exist");
            return null;
        }

        try
        {
            // The binder limits which types may be read from the scene file. Any failure is logged
            // and yields null.
            BinaryFormatter bf = new BinaryFormatter { Binder = new BeamNetworking.AllowedTypesBinder() };
            using (FileStream fs = File.OpenRead(sceneFile))
            {
                return (RelayScene)bf.Deserialize(fs);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
        }

        return null;
    }

    /// <summary>
    /// Unlike ReadModelsInProject, this builds a new list of new RelayModel instances on each call
    /// and leaves models unchanged.
    /// </summary>
    public List<RelayModel> GetModelsInProject()
    {
        List<RelayModel> retVal = new List<RelayModel>();

        if (HasModelsFolder)
        {
            foreach (string directory in Directory.GetDirectories(ModelsFolder))
            {
                RelayModel relayModel = new RelayModel(directory);
                if (relayModel != null)
                {
                    retVal.Add(relayModel);
                }
            }
        }

        return retVal;
    }

    /// <summary>
    /// Only the folder name is compared, so two projects in different locations with the same
    /// folder name are equal.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is RelayProject relayProject)
        {
            return this.Name == relayProject.Name;
        }
        return false;
    }

    public override int GetHashCode()
    {
        return Name.GetHashCode();
    }
}
