using StandIn;
using Torbebex.Falcon.RUNTIME;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    // What the Falcon runtime library loads from Resources: the hourglass prefab, and a blank sound to play by name.
    public static class RuntimeResources
    {
        public static void Register()
        {
            // Sablier.StartSablier instantiates it over a canvas: a background, and the hourglass's first item and its text.
            Engine.Resources["Sablier/Sablier"] = Engine.Prefab(() =>
            {
                var root = UI("Sablier", null, typeof(Sablier));
                Image("Back", root.transform);
                var sablier = UI("Sablier", root.transform);
                Image("Item0", UI("Image", sablier.transform).transform);
                Label("Text", sablier.transform);
                return root;
            });
            // Missing art: a blank second of sound, for AudioManager.PlaySound and AudioSource clips.
            Engine.Resources["Sounds/Blank"] = AudioClip.Create("Blank", 44100, 1, 44100, false);
        }
    }
}
