// Stand-in for UnityEngine.AudioSource and AudioClip: a clip plays for its length in simulated time; there is no audio output.
namespace UnityEngine
{
    /// <summary>
    /// Tracks playing only as start times and clip lengths against Time.time, which isPlaying and
    /// time read.
    /// </summary>
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public sealed class AudioSource : Behaviour
    {
        AudioClip m_Playing;
        float m_PlayStart;
        float m_OneShotsEnd = float.NegativeInfinity;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float spatialBlend { get; set; }
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }

        // The position in the playing clip, in seconds.
        public float time
        {
            get => m_Playing != null ? Time.time - m_PlayStart : 0f;
            set => m_PlayStart = Time.time - value;
        }

        public bool isPlaying
            => isActiveAndEnabled && (m_Playing != null && (loop || Time.time < m_PlayStart + m_Playing.length - 1e-4f) || Time.time < m_OneShotsEnd - 1e-4f);

        public void Play()
        {
            if (CanPlay())
            {
                m_Playing = clip;
                m_PlayStart = Time.time;
            }
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null)
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
            else if (CanPlay())
                m_OneShotsEnd = Mathf.Max(m_OneShotsEnd, Time.time + clip.length);
        }

        /// <summary>
        /// Unity keeps the position for UnPause, while this stub forgets the clip (time then reads
        /// 0) and leaves one-shots running.
        /// </summary>
        public void Pause() => m_Playing = null;

        public void Stop()
        {
            m_Playing = null;
            m_OneShotsEnd = float.NegativeInfinity;
        }

        bool CanPlay()
        {
            if (!isActiveAndEnabled)
                Debug.LogWarning("Can not play a disabled audio source");
            return isActiveAndEnabled;
        }
    }

    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear,
        Custom
    }
}
