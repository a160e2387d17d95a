using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    // The engine stand-in is one static player: the tests that run it share one collection.
    [Collection("Engine")]
    public class BootstrapTests
    {
        [Fact]
        public void Bootstrap_LoadsTheGameTheUIAndTheNinjaScenes()
        {
            Host.Scenes.Register(false);

            UnityEngine.SceneManagement.SceneManager.LoadScene(Host.Scenes.Bootstrap);
            Engine.Frame();
            Engine.Frame();

            var loaded = Enumerable.Range(0, UnityEngine.SceneManagement.SceneManager.sceneCount)
                .Select(i => UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name);
            Assert.Equal(new[] { "Bootstrap", "PoultryCut", "PoultryCutEnvironment", "VulcanUI", "Ninja" }, loaded);
            Assert.NotNull(GameManager.instance);
            Assert.Same(Object.FindObjectOfType<global::SceneManager>(), global::SceneManager.instance);
        }
    }
}
