/*
 * Loads the game's scenes additively on Start: the poultry cut scene, its environment, each UI
 * scene in list order, then the Ninja scene. The first instance is stored as the static instance,
 * and a later one destroys its own component.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class SceneManager : MonoBehaviour
{
    private static SceneManager s_Instance = null;

    public static SceneManager instance => s_Instance;

    [SerializeField]
    private string m_PoultryCut;

    [SerializeField]
    private string m_PoultryCutEnvironment;

    [SerializeField]
    private List<string> m_UI;

    [SerializeField]
    private string m_Ninja;

    [SerializeField]
    private string m_DynamicScene = "Dynamic";

    public static SceneManager GetInstance()
    {
        return s_Instance;
    }

    private void Start()
    {
        if (s_Instance == null)
        {
            s_Instance = this;
        }
        else
        {
            Destroy(this);
        }

        LoadScene(m_PoultryCut);
        LoadScene(m_PoultryCutEnvironment);

        foreach (string scene in m_UI)
        {
            LoadScene(scene);
        }

        LoadScene(m_Ninja);
    }

    /// <summary>
    /// With safeLoad, a name that matches any open scene is skipped. Names that
    /// Application.CanStreamedLevelBeLoaded rejects are skipped without a message. Loads start
    /// asynchronously, and this returns before they finish.
    /// </summary>
    private void LoadScene(string sceneName, bool safeLoad = true)
    {
        //Preventing loading if the scene is already loaded
        int i, nbLoadedScene = UnityEngine.SceneManagement.SceneManager.sceneCount;
        if (safeLoad)
        {
            for (i = 0; i < nbLoadedScene; ++i)
            {
                if (UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name.Equals(sceneName))
                {
                    return;
                }
            }
        }

        if (Application.CanStreamedLevelBeLoaded(sceneName))
        {
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        }
    }
}
