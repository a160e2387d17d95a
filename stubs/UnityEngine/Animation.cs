// Stand-in for UnityEngine.Animation and AnimationClip: a named clip plays for its length in simulated time; nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        List<(string name, AnimationClip clip)> m_Clips = new List<(string, AnimationClip)>();
        float m_PlayingUntil = float.NegativeInfinity;

        public bool isPlaying => Time.time < m_PlayingUntil - 1e-4f;

        public void AddClip(AnimationClip clip, string newName)
        {
            m_Clips.RemoveAll(c => c.name == newName);
            m_Clips.Add((newName, clip));
        }

        public bool Play(string animation)
        {
            AnimationClip clip = m_Clips.Find(c => c.name == animation).clip;
            if (clip == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            m_PlayingUntil = Time.time + clip.length;
            return true;
        }
    }

    // The length is given by the scene builder, as the clip's curves would give it.
    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
    }
}
