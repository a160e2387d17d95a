// Stand-in for UnityEngine.Application: the Data folder beside the Host, a writable folder, Quit and OpenURL.
using System;
using System.IO;
using StandIn;

namespace UnityEngine
{
    public static class Application
    {
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Engine.PersistentDataPath);
                return Engine.PersistentDataPath;
            }
        }

        public static bool isPlaying => true;
        public static bool isEditor => false;
        // The program is built for Windows.
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;

        public static void Quit() => Engine.QuitRequested = true;

        // There is no browser: the URL is logged.
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);

        public static bool CanStreamedLevelBeLoaded(string levelName) => Engine.IsSceneRegistered(levelName);
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        WebGLPlayer = 17
    }
}
