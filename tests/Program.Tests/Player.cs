using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Vulcan;
using Vulcan.Objects.Pedagogy;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    // Starts the program as the Host does and plays it: frames, clicks, texts.
    public static class Player
    {
        // The tests play the frames on a thread of the pool, which waits there for the requests and the stand-ins' answers;
        // these go on on other threads of the pool, which starts with as many as the machine has cores and adds one only
        // after a while: an answer could come a second late. The Host plays the frames on its own main thread.
        [ModuleInitializer]
        internal static void EnoughPoolThreads() => ThreadPool.SetMinThreads(16, 16);

        // A new start: what the last one kept across scenes goes, as a new process would not have it.
        public static void Start(bool envi = false)
        {
            foreach (GameObject kept in UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.root.gameObject)
                         .Where(g => g.scene.name == "DontDestroyOnLoad").Distinct().ToArray())
                UnityEngine.Object.Destroy(kept);
            Frames(1);
            Engine.QuitRequested = false;
            Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "ProgramTests-" + Guid.NewGuid().ToString("N"));
            VulcanManager.LogoutTrainee();
            typeof(VulcanManager).GetProperty("OfflineModeEnabled").SetValue(null, false);
            typeof(VulcanManager).GetField("s_Connector", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            Host.Scenes.Register(envi);
            UnityEngine.SceneManagement.SceneManager.LoadScene(Host.Scenes.Bootstrap);
            Frames(3);
            Quarevo.Localization.Localization.instance.SetLanguage(Quarevo.Localization.Language.fr);
        }

        // Offline, as the UI does once a level is confirmed: the exercise is launched and the mission starts.
        public static void Launch(string tag, Action<Exercise> setUp = null)
        {
            Start();
            VulcanUIManager.Instance.InitOfflineMode();
            Frames(5);
            Exercise exercise = VulcanManager.LearningPath.exercises.Find(e => e.tag == tag);
            setUp?.Invoke(exercise);
            var module = new Module(tag.Substring(0, tag.LastIndexOf('.')));
            module.exercises.Add(exercise);
            VulcanUIManager.Instance.m_ExercisesPanel.GetComponent<VulcanUIExercisesManager>().SetModule(module);
            VulcanUIManager.Instance.m_LevelsPanel.GetComponent<VulcanUILevelsManager>().SetLevels(exercise);
            VulcanUIManager.Instance.LaunchExercise(exercise);
            Frames(3);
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
