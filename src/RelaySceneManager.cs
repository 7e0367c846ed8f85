/*
 * Keeps the open project, the current scene and the loaded models, and turns them into Unity
 * objects. LoadProjectAsync resets the scene, unloads every loaded model and then loads the
 * project's models one at a time. Each LoadModel starts an asynchronous glTF import and awaits a
 * TaskCompletionSource. That task is completed either by the importer's finish callback or by the
 * CheckTimeout timer, which each progress update restarts. Scene objects are added to the current
 * scene and spawned as networked prefabs whose RelaySceneObjectMono is given the data object, and
 * events announce each project, scene, model and scene-object change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using BeamNetworking;
using Siccity.GLTFUtility;
using System.Threading.Tasks;
using System.Threading;

public class RelaySceneManager : MonoBehaviourBeamCallbacks
{
    /// <summary>
    /// Set in Awake by the first manager; any later copy destroys its own GameObject.
    /// </summary>
    public static RelaySceneManager instance;

    public RelayProject currentProject;
    public RelayScene currentScene;
    /// <summary>
    /// Set only while LoadModel waits on an import, and cleared when that load ends, whether it
    /// succeeded or failed.
    /// </summary>
    protected RelayModel loadingModel;
    /// <summary>
    /// Room custom property key under which the session leader publishes the open project's info.
    /// </summary>
    public static string networkProjectKey = "netproj";

    public List<RelayModel> loadedModels = new List<RelayModel>();

    /// <summary>
    /// False when no project is set, its folder is blank, or any of its models has no GameObject,
    /// so a project whose model failed to import does not count as loaded.
    /// </summary>
    public bool ProjectIsLoaded
	{
		get
		{
            if(currentProject == null || string.IsNullOrWhiteSpace(currentProject.projectFolder))
                return false;

            foreach (RelayModel model in currentProject.models)
            {
                if (model.GameObject == null)
                    return false;
            }
            return true;
		}
	}
    public bool SceneIsLoaded
	{
		get
		{
            if(currentScene == null || string.IsNullOrWhiteSpace(currentScene.name))
                return false;
            return true;
		}
	}
    public bool LoadingModel
	{
		get
		{
            if(loadingModel == null || string.IsNullOrWhiteSpace(loadingModel.name))
                return false;
            return true;
		}
	}
    /// <summary>
    /// Replaced for each LoadModel call; the finish callback or the timeout, whichever completes it
    /// first, decides the result.
    /// </summary>
    protected TaskCompletionSource<GameObject> tcs;

    /// <summary>
    /// Milliseconds allowed without a progress update before an import counts as failed.
    /// </summary>
    public int timeout = 5000;

    public LoadingPage loadingPage;
    public FeedbackText feedbackText;

    public Action<RelayProject> ProjectLoaded;

    public Action<RelayScene> SceneLoaded;
    public Action<RelayScene> SceneSaved;

    public Action<RelayModel> ModelLoaded;
    public Action<RelayModel> ModelUnloaded;

    public Action<RelaySceneObject> SceneObjectSpawned;
    public Action<RelaySceneObject> SceneObjectDestroyed;

    #region Unity Methods

    /// <summary>
    /// NewScene runs here so that currentScene is set before any other code uses it.
    /// </summary>
    void Awake()
    {
        if (instance != null && instance != this)
        {
            UnityEngine.Object.Destroy(this.gameObject);
            return;
        }
        instance = this;
        NewScene();
    }
    #endregion

    #region Project Creation
    /// <summary>
    /// Directory.CreateDirectory does nothing for a folder that already exists, so an existing path
    /// keeps its contents and gains the ProjectSettings and Models folders.
    /// </summary>
    public RelayProject CreateProject(string path)
    {
        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);
        Directory.CreateDirectory(Path.Combine(path, "ProjectSettings"));
        Directory.CreateDirectory(Path.Combine(path, "Models"));
        return new RelayProject(path);
    }
    /// <summary>
    /// Returns false for null or for a project equal to the current one. Models load one after
    /// another because every load shares the loadingModel and tcs fields.
    /// </summary>
    public async Task<bool> LoadProjectAsync(RelayProject project)
    {
        if (project != null && !project.Equals(currentProject))
        {
            loadingPage.Open("Opening Project: " + project.Name);

            // The project is set before the scene is reset, so SceneLoaded handlers already see
            // the new project.
            currentProject = project;
            NewScene();
            // Iterates over a copy because UnloadModel removes entries from loadedModels.
            List<RelayModel> toBeDeleted = new List<RelayModel>(loadedModels);
            foreach (RelayModel model in toBeDeleted)
            {
                UnloadModel(model);
            }
            foreach (RelayModel model in project.models)
            {
                await LoadModel(model);
            }

            Resources.UnloadUnusedAssets();

            loadingPage.Close();
            feedbackText.ShowFeedback(project.Name + " Opened", FeedbackText.FeedbackType.Info);

            ProjectLoaded?.Invoke(project);

            return true;
        }
        return false;
    }
    #endregion

    #region Scene Methods
    /// <summary>
    /// Clears currentScene before destroying objects, then destroys each object that has a spawned
    /// Mono. It iterates over a copy so the loop is not broken if a destroy removes the object from
    /// the scene's list. Always returns true.
    /// </summary>
    public bool CloseScene()
    {
        RelayScene sceneToClose = currentScene;
        currentScene = null;
        if (sceneToClose != null)
        {
            List<RelaySceneObject> objects = new List<RelaySceneObject>(sceneToClose.sceneObjects);
            foreach (RelaySceneObject so in objects)
            {
                if (so.Mono != null)
                    so.Mono.Destroy();
            }
        }
        return true;
    }
    public bool NewScene()
    {
        CloseScene();
        currentScene = new RelayScene();

        SceneLoaded?.Invoke( currentScene );
        return true;
    }

    /// <summary>
    /// The scene's objects are already part of the scene, so they are only spawned and are not
    /// added again.
    /// </summary>
    public bool LoadScene(RelayScene scene)
    {
        CloseScene();
        currentScene = scene;
        foreach (RelaySceneObject so in scene.sceneObjects)
        {
            SpawnSceneObject(so);
        }

        SceneLoaded?.Invoke( scene );
        feedbackText.ShowFeedback(scene.name + " Opened", FeedbackText.FeedbackType.Info);
        return true;
    }

    /// <summary>
    /// The name is assigned and UpdateData runs before serializing, so the file holds the new name.
    /// File.Create overwrites an existing file. If writing fails, the error is logged, false is
    /// returned and SceneSaved is not raised, but the scene keeps the new name.
    /// </summary>
    public bool SaveSceneAs( string sceneName )
    {
        currentScene.name = sceneName;
        currentScene.UpdateData();
        try
        {
            BFProtocol protocol = new BFProtocol();
            using (FileStream fs = File.Create(Path.Combine(currentProject.projectFolder, sceneName + ".rscene")))
            {
                protocol.Serialize(fs, currentScene);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            return false;
        }
        SceneSaved?.Invoke(currentScene);
        feedbackText.ShowFeedback("Scene saved as " + currentScene.name, FeedbackText.FeedbackType.Info);
        return true;
    }
    #endregion

    #region Model Methods

    /// <summary>
    /// Imports a gltf or glb to use as a "Scene Model"
    /// </summary>
    public async Task<RelayModel> ImportModel(string path)
    {
        // The project registers the model first; if loading then fails, it is removed from the
        // project again.
        RelayModel importedModel = currentProject.ImportModel(path);
        if(!importedModel.Equals(null))
        {
            loadingPage.Open("Importing Model: " + importedModel.name);
            if (!await LoadModel(importedModel))
                RemoveImportedModel(importedModel);
            loadingPage.Close();
            return importedModel;
        }
        return null;
    }

    /// <summary>
    /// Rejects a model whose name matches one already loaded. The import and the timeout timer are
    /// started together. A successful result is wrapped in an inactive container named after the
    /// model, which becomes model.GameObject. A null result, whether from the importer or from the
    /// timer, is reported as an error, and the method returns false.
    /// </summary>
    protected async Task<bool> LoadModel(RelayModel modelToLoad)
	{
        if(modelToLoad.Equals(null))
		{
            Debug.LogError("Cannot load null model");
            return false;
		}
        if(ModelIsLoaded(modelToLoad))
		{
            feedbackText.ShowFeedback("A model with that name has already been loaded", FeedbackText.FeedbackType.Info);
            return false;
        }

        this.loadingModel = modelToLoad;

        tcs = new TaskCompletionSource<GameObject>();
        Importer.LoadFromFileAsync(loadingModel.path, new ImportSettings(), OnFinishedLoadingModel, OnLoadingModelProgressUpdated);
        CheckTimeout();

        GameObject importedModel = await tcs.Task;
        if( importedModel != null )
        {
            Debug.Log("OnFinishedLoadingModel - " + loadingModel.name);
            GameObject modelContainer = new GameObject(loadingModel.name);
            importedModel.transform.parent = modelContainer.transform;
            modelContainer.SetActive( false );

            loadingModel.GameObject = modelContainer;
            loadedModels.Add( loadingModel );

            ModelLoaded?.Invoke(loadingModel);

            feedbackText.ShowFeedback("Model Imported: " + loadingModel.name, FeedbackText.FeedbackType.Info);
        }
        else
        {
            feedbackText.ShowFeedback("Error Importing Model: " + loadingModel.name, FeedbackText.FeedbackType.Error);
        }

        loadingModel = null;
        return importedModel != null;
    }

    CancellationTokenSource cts;
    /// <summary>
    /// Called by LoadModel and by every progress update. Each call cancels the previous timer and
    /// starts a new one, so with timeout 5000 and progress every second the result is set only 5 s
    /// after the last update. A cancelled delay throws and ends in the catch without touching tcs.
    /// </summary>
    protected async void CheckTimeout()
    {
        if(cts != null)
        {
            if(cts.Token.CanBeCanceled)
                cts.Cancel();
        }
        CancellationTokenSource source = new CancellationTokenSource();
        cts = source;
        CancellationToken ct = source.Token;
        try
        {
            await Task.Delay(timeout, ct);
            tcs.SetResult( null );
            return;
        }
        catch (Exception ex)
        {
            return;
        }
        finally
        {
            source.Dispose();
            // A newer call may already have replaced cts; only clear it if it still refers to this
            // timer.
            if(cts == source)
                cts = null;
        }
    }

    private void OnLoadingModelProgressUpdated(float progress)
    {
        CheckTimeout();
    }
    /// <summary>
    /// Stops the timer first. If the timeout has already completed the task, TrySetResult fails and
    /// the late model is destroyed so it is not left in the Unity scene.
    /// </summary>
    private void OnFinishedLoadingModel(GameObject modelObject, AnimationClip[] modelAnimations)
    {
        if(cts != null)
        {
            if(cts.Token.CanBeCanceled)
                cts.Cancel();
        }
        if(!tcs.TrySetResult( modelObject ))
        {
            UnityEngine.Object.Destroy( modelObject );
        }
    }

    public RelayModel GetLoadedModel( string modelName )
    {    
        return loadedModels.Find(m => m.name == modelName);
    }

    /// <summary>
    /// Matches by name only, so two different models with the same name count as the same.
    /// </summary>
    protected bool ModelIsLoaded( RelayModel model )
    {
        if(loadedModels.Find(m => m.name == model.name) != null)
            return true;
        return false;
    }

    public bool RemoveImportedModel( RelayModel model )
    {
        currentProject.RemoveImportedModel(model);
        return UnloadModel( model );
    }

    /// <summary>
    /// The loaded check is by name, while removal from loadedModels is by reference.
    /// </summary>
    protected bool UnloadModel( RelayModel model )
    {
        if(ModelIsLoaded( model ))
        {
            UnityEngine.Object.Destroy( model.GameObject );
            loadedModels.Remove( model );
            ModelUnloaded?.Invoke( model );
            return true;
        }
        return false;
    }
    #endregion

    #region Create Scene Object Methods
    /// <summary>
    /// Looks up a loaded model by name; an unknown name gives null, which the overload reports and
    /// returns null for.
    /// </summary>
    public RelaySceneObject_Model CreateNewSceneModel( string modelName )
    {
        RelayModel model = loadedModels.Find(m => m.name == modelName);
        return CreateNewSceneModel( model );
    }
    public RelaySceneObject_Model CreateNewSceneModel( RelayModel model )
    {
        if(model == null || model.GameObject == null)
        {
            Debug.LogError("Cant spawn Scene Model - Model does not exist");
            return null;
        }
        
        RelaySceneObject_Model sceneModel = new RelaySceneObject_Model();
        sceneModel.modelName = model.name;
        // CreateNewSceneObjectName derives a name from the model name that the current scene uses
        // to keep object names distinct.
        sceneModel.Name = currentScene.CreateNewSceneObjectName( model.name );
        currentScene.AddSceneObject( sceneModel );
        SpawnSceneObject( sceneModel );

        // Each scene model is placed under a new transformable object, which is added to the scene
        // as a separate object.
        RelaySceneObject_Transformable transformable = CreateNewTransformableObject();
        sceneModel.Mono.transform.parent = transformable.Mono.transform;

        return sceneModel;
    }
    public RelaySceneObject_Transformable CreateNewTransformableObject( )
    {
        return CreateNewSceneObject<RelaySceneObject_Transformable>();
    }

    public RelaySceneObject_Drone CreateNewDrone()
	{
        return CreateNewSceneObject<RelaySceneObject_Drone>();
	}

    public RelaySceneObject_DroneViewer CreateNewDroneViewer()
	{
        return CreateNewSceneObject<RelaySceneObject_DroneViewer>();
	}

    public RelaySceneObject_CollisionDetector CreateNewCollisionDetector()
	{
        return CreateNewSceneObject<RelaySceneObject_CollisionDetector>();
	}
    public RelaySceneObject_MeasurementTool CreateNewMeasurementTool()
	{
        return CreateNewSceneObject<RelaySceneObject_MeasurementTool>();
	}

    /// <summary>
    /// Requires a public parameterless constructor because of Activator.CreateInstance. The new
    /// object's default Name is the base for its scene-distinct name. Models are refused here
    /// because they need the model reference that CreateNewSceneModel supplies.
    /// </summary>
    protected T CreateNewSceneObject<T>() where T : RelaySceneObject
	{
        if(typeof(T) == typeof(RelaySceneObject_Model))
        {
            Debug.LogError("Cannot spawn a Scene Model without a reference to which model to spawn");
            return null;
		}
        T newObject = (T)Activator.CreateInstance(typeof(T));
        newObject.Name = currentScene.CreateNewSceneObjectName(newObject.Name);
        currentScene.AddSceneObject( newObject );
        SpawnSceneObject( newObject );
        return newObject;
	}
    /// <summary>
    /// The prefab at GetPrefabPath is spawned through the network 10 units above the origin and
    /// must carry a RelaySceneObjectMono, which is bound to the data object.
    /// </summary>
    protected T SpawnSceneObject<T>(T sceneObject) where T : RelaySceneObject
    {
        if(RelaySceneObject.IsNull(sceneObject))
            return null;
        
        var spawnedObject = BeamNetwork.Instantiate(sceneObject.GetPrefabPath(), Vector3.up * 10, Quaternion.identity);
        RelaySceneObjectMono mono = spawnedObject.GetComponent<RelaySceneObjectMono>();
        mono.Initialize(sceneObject);
        
        SceneObjectSpawned?.Invoke( sceneObject );
        
        return sceneObject;
    }

    /// <summary>
    /// Removes the object from the current scene data and raises the event; its spawned object is
    /// not destroyed here.
    /// </summary>
    public virtual void DestroySceneObject( RelaySceneObject sceneObject )
    {
        if(RelaySceneObject.IsNull(sceneObject))
            return;
        
        instance.currentScene.RemoveSceneObject( sceneObject );
        SceneObjectDestroyed?.Invoke( sceneObject );
    }
    #endregion
}
