using System;
using System.IO;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Vulcan;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    // Starts the program as the Host does and plays it: frames, clicks, texts.
    public static class Player
    {
        public static void Start(bool envi = false)
        {
            Engine.QuitRequested = false;
            Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "ProgramTests-" + Guid.NewGuid().ToString("N"));
            VulcanManager.LogoutTrainee();
            typeof(VulcanManager).GetProperty("OfflineModeEnabled").SetValue(null, false);
            Host.Scenes.Register(envi);
            UnityEngine.SceneManagement.SceneManager.LoadScene(Host.Scenes.Bootstrap);
            Frames(3);
            Quarevo.Localization.Localization.instance.SetLanguage(Quarevo.Localization.Language.fr);
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Engine.Frame();
        }

        public static GameObject Find(string path) => Engine.Resolve(path);

        public static string Text(string path) => Find(path).GetComponent<Text>().text;

        // As the console does: the pointer goes down, up and clicks, then the frames run on.
        public static void Click(string path, int frames = 3)
        {
            StandIn.Console.Execute("click \"" + path + "\"");
            Frames(frames);
        }
    }
}
