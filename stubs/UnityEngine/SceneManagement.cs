// Stand-in for UnityEngine.SceneManagement: scenes are builders registered by name, loaded single or additive.
using System;
using StandIn;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public enum UnloadSceneOptions
    {
        None,
        UnloadAllEmbeddedSceneObjects
    }

    public struct Scene
    {
        internal int m_Handle;

        public string name => Engine.SceneName(m_Handle);

        // Scenes are registered by name: that is their path too.
        public string path => name;

        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public override bool Equals(object other) => other is Scene s && s == this;
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);

        public static int sceneCount => Engine.LoadedScenes.Count;

        public static Scene GetSceneAt(int index) => new Scene { m_Handle = Engine.LoadedScenes[index] };

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.LoadScene(sceneName, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.LoadSceneAsync(sceneName, mode);

        // The scene leaves the loaded ones and its objects are destroyed at the end of the frame; the embedded objects option has nothing to free here.
        public static AsyncOperation UnloadSceneAsync(string sceneName, UnloadSceneOptions options)
        {
            int handle = Engine.LoadedScenes.Find(h => Engine.SceneName(h) == sceneName);
            if (handle == 0)
                throw new ArgumentException("Scene to unload is invalid");
            foreach (GameObject root in Engine.Roots(handle))
                Object.Destroy(root);
            Engine.LoadedScenes.Remove(handle);
            var operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }
    }
}
