/*
 * Generic singleton that loads and unloads scenes additively from an inspector list of scene
 * paths, each with a load-on-start flag and an enum tag. Start keeps the first instance for each
 * T, records every path and loads the flagged ones. Subclasses then load or unload whole tag
 * groups. Loads are asynchronous and are skipped when the scene is already open or cannot be
 * loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[DisallowMultipleComponent]
public class SceneManager<T> : MonoBehaviour, ISceneManager where T : System.Enum
{
    [System.Serializable]
    class SceneConfig
    {
        [SerializeField]
        [ReadOnly]
        public string scenePath;
        [SerializeField]
        public bool loadOnStart;
        [SerializeField]
        public T tag;
    }

    [SerializeField]
    [ReadOnly]
    List<SceneConfig> m_AvailableScenes = new List<SceneConfig>();
    protected List<string> m_Scenes = new List<string>();

    /// <summary>
    /// A static field in a generic class, so each enum type T gets its own singleton.
    /// </summary>
    private static SceneManager<T> s_Instance;

    /// <summary>
    /// Returns a copy so callers cannot change the registered list; the list is empty until Start
    /// has run.
    /// </summary>
    public List<string> GetAvailableScenes()
    {
        return new List<string>(m_Scenes);
    }

    void Start()
    {
        if (s_Instance == null)
        {
            s_Instance = this;
        }
        else
        {
            // Only the duplicate component is removed, and it returns before registering any
            // scenes.
            Destroy(this);
            return;
        }

        foreach (SceneConfig config in m_AvailableScenes)
        {
            m_Scenes.Add(config.scenePath);
            if (config.loadOnStart)
            {
                LoadScene(config.scenePath);
            }
        }
    }

    /**
     * Load scene additively
     */
    protected void LoadScene(string sceneName, bool safeLoad = true, System.Action<AsyncOperation> onCompleted = null)
    {
        // safeLoad skips any scene the scene manager already holds, matched by either name or full
        // path, because the configs store paths.
        if (safeLoad)
        {
            int count = UnityEngine.SceneManagement.SceneManager.sceneCount;
            for (int i = 0; i < count; i++)
            {
                Scene scene = UnityEngine.SceneManagement.SceneManager.GetSceneAt(i);
                if (scene.name.Equals(sceneName) || scene.path.Equals(sceneName))
                {
                    return;
                }
            }
        }

        // A scene that cannot be loaded, such as one missing from the build settings, is skipped
        // silently, and onCompleted never runs.
        if (Application.CanStreamedLevelBeLoaded(sceneName))
        {
            var operation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            if (onCompleted != null) operation.completed += onCompleted;
        }
    }

    protected void UnloadScene(string sceneName, bool destroyAllObjects = false, System.Action<AsyncOperation> onCompleted = null)
    {
        var operation = UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(
            sceneName,
            destroyAllObjects
            ? UnloadSceneOptions.UnloadAllEmbeddedSceneObjects
            : UnloadSceneOptions.None);
        if (onCompleted != null) operation.completed += onCompleted;
    }

    /// <summary>
    /// Loads every config whose tag matches; no completion callback is passed.
    /// </summary>
    protected virtual void LoadScenesWithTag(T tag, bool safeLoad = true)
    {
        foreach (var config in m_AvailableScenes)
        {
            if (config.tag.Equals(tag))
            {
                LoadScene(config.scenePath, safeLoad);
            }
        }
    }

    protected virtual void UnloadScenesWithTag(T tag, bool destroyAllObjects = false)
    {
        foreach (var config in m_AvailableScenes)
        {
            if (config.tag.Equals(tag))
            {
                UnloadScene(config.scenePath, destroyAllObjects);
            }
        }
    }
}
