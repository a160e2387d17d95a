/*
 * Registers one builder per scene with the engine. Bootstrap holds only a SceneManager that names
 * the other scenes. The poultry cut, the runtime resources, Ninja and one UI scene follow, the UI
 * scene picked by the envi flag. Program calls Register before it loads Bootstrap.
 */
using System.Collections.Generic;
using StandIn;
using UnityEngine;

namespace Host
{
    // The scenes, as C# builders that create the objects and set the fields the scene files hold.
    public static class Scenes
    {
        public const string Bootstrap = "Bootstrap";

        public static void Register(bool envi)
        {
            Engine.RegisterScene(Bootstrap, () =>
            {
                var sceneManager = new GameObject("SceneManager").AddComponent<global::SceneManager>();
                sceneManager.Set("m_PoultryCut", "PoultryCut");
                sceneManager.Set("m_PoultryCutEnvironment", "PoultryCutEnvironment");
                // This name must match the UI scene registered under the same flag below: EnViUI
                // with envi, otherwise VulcanUI.
                sceneManager.Set("m_UI", new List<string> { envi ? "EnViUI" : "VulcanUI" });
                sceneManager.Set("m_Ninja", "Ninja");
            });
            PoultryCutScene.Register(envi);
            RuntimeResources.Register();
            Engine.RegisterScene(NinjaScene.Name, NinjaScene.Build);
            if (envi)
                Engine.RegisterScene(EnViUIScene.Name, EnViUIScene.Build);
            else
                Engine.RegisterScene(VulcanUIScene.Name, VulcanUIScene.Build);
        }
    }
}
