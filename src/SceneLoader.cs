/*
 * Keeps a single persistent loader that switches scenes through BeamNetwork. LoadScene pauses
 * network message processing, opens a loading page, waits delay seconds and then loads the scene
 * by build index. The page closes whenever any scene finishes loading. Awake keeps the first
 * instance across loads, destroys later copies and turns off automatic scene sync.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using BeamNetworking;

public class SceneLoader : MonoBehaviour
{
    public static SceneLoader instance;

    public LoadingPage loadingPage;

    public float delay = 0.5f;

    public virtual void LoadScene(int index, string status = "", bool forceReload = false)
    {
        // Asking for the scene that is already active does nothing unless forceReload is set.
        if (SceneManager.GetActiveScene().buildIndex != index || forceReload)
        {
            // The pause flags are set before the delay, so network messages are held while the
            // loading page covers the switch.
            BeamNetwork.IsMessageQueueRunning = false;
            BeamNetwork.loadingLevelAndPausedNetwork = true;
            loadingPage.Open(status);
            StartCoroutine(WaitAndLoadScene(index));
        }
    }

    protected virtual IEnumerator WaitAndLoadScene(int index)
    {
        yield return new WaitForSeconds(delay);
        BeamNetwork.LoadLevel(index);
    }

    protected virtual void Awake()
    {
        if (instance != null && instance != this)
        {
            GameObject.Destroy(gameObject);
            return;
        }
        instance = this;
        GameObject.DontDestroyOnLoad(gameObject);
        BeamNetwork.AutomaticallySyncScene = false;
    }

    public virtual void OnEnable()
    {
        SceneManager.activeSceneChanged += ActiveSceneChanged;
        SceneManager.sceneLoaded += SceneLoaded;
        SceneManager.sceneUnloaded += SceneUnloaded;
    }

    public virtual void OnDisable()
    {
        SceneManager.activeSceneChanged -= ActiveSceneChanged;
        SceneManager.sceneLoaded -= SceneLoaded;
        SceneManager.sceneUnloaded -= SceneUnloaded;
    }

    protected virtual void ActiveSceneChanged(Scene current, Scene next)
    {
    }

    protected virtual void SceneLoaded(Scene scene, LoadSceneMode mode)
    {
        loadingPage.Close();
    }

    protected virtual void SceneUnloaded(Scene scene)
    {
    }
}
