// Stand-in for UnityEngine.ParticleSystem: nothing is drawn; it keeps whether it was played.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }
}
