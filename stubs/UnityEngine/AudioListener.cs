// Stand-in for UnityEngine.AudioListener: the global volume is kept; there is no audio output.
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
