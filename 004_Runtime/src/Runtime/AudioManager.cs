/*
 * Plays audio in two ways: named sounds kept in a static Hashtable, each a Snd wrapping a
 * GameObject with an AudioSource plus fade state, and a pool of reusable GameObjects for one-shot
 * 3D sounds. PlaySound or PlayMusic with an unknown name creates the sound lazily by loading a
 * clip of that name from Resources. Fades are only state until Process runs; it advances them by
 * Time.deltaTime, so it is meant to be called once per frame. Process also stops sounds whose
 * fade-out has finished. Init fills the pool with twenty objects, and it grows on demand up to one
 * hundred.
 */
using System.Collections;
using UnityEngine;
using System;

namespace Torbebex.Falcon.RUNTIME
{
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// Per-name sound record. mVolume is the full level that fades move toward or away from and
        /// that is restored after a fade-out.
        /// </summary>
        public class Snd
        {
            public Snd()
            {
                mGo = null;
                mState = SoundState_NORMAL;
                mFadeVal = 0;
                mUseFadeIn = false;
                mUseFadeOut = false;
                mFadeInLength = 2f;
                mFadeOutLength = 2f;
                mVolume = 1f;
                mPlayCount = 0;
            }

            public GameObject mGo;
            /// <summary>
            /// Holds one of the SoundState constants; anything other than FADEIN or FADEOUT leaves
            /// the sound untouched in Process.
            /// </summary>
            public int mState;
            /// <summary>
            /// Seconds elapsed in the current fade, reset to zero whenever a fade starts.
            /// </summary>
            public float mFadeVal;
            public bool mUseFadeIn;
            public bool mUseFadeOut;
            public float mFadeInLength;
            public float mFadeOutLength;
            public float mVolume;
            /// <summary>
            /// Raised by PlaySound only; PlayMusic does not count.
            /// </summary>
            public int mPlayCount;
        }

        private const int SoundState_NORMAL = 0;
        private const int SoundState_FADEIN = 1;
        private const int SoundState_FADEOUT = 2;

        private static Hashtable mSound = new Hashtable();
        private static ArrayList mPool = new ArrayList();
        private static GameObject mRoot = null;

        public static string GetName()
        {
            return "Audio";
        }
        public static string GetVersion()
        {
            return "v3.0";
        }
        public static string GetDate()
        {
            return "04-03-2012";
        }

        public static void Init()
        {
            // Each call adds twenty more objects; the limit of one hundred is checked only when
            // the pool grows on demand.
            for (int i = 0; i < 20; i++)
                PoolAddObject();
        }
        public static void Process()
        {
            Snd snd;
            float vol;
            // Iterates a copy because entries are removed while walking, which a live Hashtable
            // enumeration would reject.
            foreach (DictionaryEntry pair in new Hashtable(mSound))
            {
                snd = (pair.Value as Snd);
                // Unity's null check also matches GameObjects destroyed elsewhere, so their
                // entries are dropped here.
                if (snd.mGo == null)
                {
                    mSound.Remove(pair.Key);
                    continue;
                }

                AudioSource src = snd.mGo.GetComponent<AudioSource>();

                switch (snd.mState)
                {
                    case SoundState_FADEIN:

                        {
                            snd.mFadeVal += Time.deltaTime;


                            // After the increment, the denominator equals the fade time that
                            // remained before this frame, so each step covers dt divided by
                            // remaining of the gap. With a 2 s fade from 0 to 1 and steps of 0.5
                            // s, t is 0.25 and then 1/3, giving volume 0.25 and then 0.5, a linear
                            // ramp. Mathf.Lerp clamps t, so the last step lands on the target.
                            vol = Mathf.Lerp(src.volume, snd.mVolume, Time.deltaTime / (snd.mFadeInLength - snd.mFadeVal + Time.deltaTime));
                            src.volume = vol;
                            if (snd.mFadeVal > snd.mFadeInLength)
                            {
                                snd.mState = SoundState_NORMAL;
                                src.volume = snd.mVolume;
                            }

                        }
                        break;
                    case SoundState_FADEOUT:
                        {
                            snd.mFadeVal += Time.deltaTime;

                            // Linear drop from mVolume to zero; with a 2 s fade-out, 0.5 s in
                            // gives 0.75 of mVolume.
                            vol = (1 - (snd.mFadeVal / snd.mFadeOutLength)) * snd.mVolume;
                            src.volume = vol;
                            if (snd.mFadeVal > snd.mFadeOutLength)
                            {
                                snd.mState = SoundState_NORMAL;
                                // The volume is restored before stopping, so the next play starts
                                // at full level.
                                src.volume = snd.mVolume;
                                RealStopSound(pair.Key as String);
                            }
                        }
                        break;
                    case SoundState_NORMAL:
                        break;
                }
            }
        }

        public static void FadeTo(String name, float vol, float length)
        {
            // Reuses the fade-in state to move from the current volume to vol. It also overwrites
            // mFadeInLength, which later fade-ins reuse. Unknown names are ignored.
            if (mSound.Contains(name))
            {
                Snd snd = (mSound[name] as Snd);
                AudioSource src = snd.mGo.GetComponent<AudioSource>();
                snd.mState = SoundState_FADEIN;
                snd.mFadeInLength = length;
                snd.mFadeVal = 0;
                snd.mVolume = vol;
            }
        }

        #region CREATION ET DESTRUCTION DE SOUND

        public static GameObject CreateSound(String name, String file, GameObject parent)
        {
            // A missing resource yields a null clip, and the sound is still registered.
            AudioClip ac = Resources.Load(file, typeof(AudioClip)) as AudioClip;
            return CreateSound(name, ac, parent);
        }
        public static GameObject CreateSound(String name, String file, Vector3 pos)
        {
            AudioClip ac = Resources.Load(file, typeof(AudioClip)) as AudioClip;
            return CreateSound(name, ac, pos);
        }
        public static GameObject CreateSound(String name, AudioClip clip, GameObject parent)
        {


            // The sound is placed at the parent's position and then parented, so it follows the
            // parent afterwards.
            GameObject go = CreateSound(name, clip, parent.transform.position);
            AttachSound(name, parent);
            return go;
        }

        public static GameObject CreateSound(String name, AudioClip clip, Vector3 pos)
        {
            Snd snd = new Snd();
            snd.mGo = new GameObject("AudioSource_" + name);
            snd.mGo.transform.position = pos;
            AudioSource src = snd.mGo.AddComponent<AudioSource>();
            src.playOnAwake = false;
            src.clip = clip;
            src.volume = 1f;

            snd.mVolume = 1f;

            // Hashtable.Add throws if the name is already registered, so each name can be created
            // only once until DestroySound.
            mSound.Add(name, snd);

            return snd.mGo;
        }
        public static Snd GetSound(String name)
        {
            if (mSound.Contains(name))
                return mSound[name] as Snd;
            else
                return null;
        }

        public static int GetPlayCount(String name)
        {
            if (mSound.Contains(name))
                return (mSound[name] as Snd).mPlayCount;
            else
                return 0;
        }

        public static void AttachSound(String name, GameObject parent)
        {
            if (mSound.Contains(name))
            {
                Snd snd = (mSound[name] as Snd);
                snd.mGo.transform.parent = parent.transform;
            }
        }

        public static void DestroySound(String name)
        {
            if (mSound.Contains(name))
            {
                Snd snd = (mSound[name] as Snd);
                // Unity destroys the object at the end of the frame, but the entry is removed at
                // once, so the name can be reused immediately.
                UnityEngine.Object.Destroy(snd.mGo);
                mSound.Remove(name);
            }
        }
        #endregion
        #region GESTION DES SONS

        public static void PlaySound(String name, bool useFade)
        {
            if (mSound.Contains(name))
            {
                Snd snd = (mSound[name] as Snd);
                AudioSource src = snd.mGo.GetComponent<AudioSource>();

                if (src)
                {
                    // The fade-in flag is replaced on every play, so only the length from
                    // SetFadeIn persists. Without fade, the sound plays at whatever volume the
                    // source currently has.
                    snd.mUseFadeIn = useFade;
                    if (snd.mUseFadeIn)
                    {
                        snd.mState = SoundState_FADEIN;
                        snd.mFadeVal = 0;
                        src.volume = 0;
                    }

                    src.Play();
                    snd.mPlayCount++;
                }
            }
            else
            {
                // An unknown name is treated as a Resources path. The sound is registered at the
                // origin, and the recursive call then takes the registered branch. If the load
                // fails, nothing plays and nothing is registered.
                AudioClip clip = Resources.Load(name, typeof(AudioClip)) as AudioClip;

                if (clip)
                {
                    CreateSound(name, clip, Vector3.zero);
                    PlaySound(name, useFade);
                }
            }
        }

        public static void PlaySound(String name, Vector3 pos, bool useFade)
        {
            PlaySound(name, useFade);
            if (mSound.Contains(name))
            {
                Snd snd = (mSound[name] as Snd);
                // Moved after playing, so this also places sounds that PlaySound has just created.
                snd.mGo.transform.position = pos;
            }
        }

        public static void PlaySound(String name, float volume, bool useFade)
        {
            PlaySound(name, useFade);
            // The volume is applied after the sound exists, since PlaySound may create it lazily
            // and SetVolume ignores unknown names.
            SetVolume(name, volume);
        }

        public static void PlaySound(String name, Vector3 pos, float volume, bool useFade)
        {
            PlaySound(name, pos, useFade);
            SetVolume(name, volume);
        }

        public static void PauseSound(String name)
        {
            if (mSound.Contains(name))
            {
                Snd snd = (mSound[name] as Snd);
                snd.mGo.GetComponent<AudioSource>().Pause();
            }
        }
        public static void StopSound(String name)
        {
            if (mSound.Contains(name))
            {
                Snd snd = (mSound[name] as Snd);
                AudioSource src = snd.mGo.GetComponent<AudioSource>();

                // Fades out only when fade-out is enabled and the sound is playing; Process stops
                // it once the fade ends. Otherwise it stops at once.
                if (snd.mUseFadeOut && src.isPlaying)
                {
                    snd.mState = SoundState_FADEOUT;
                    snd.mFadeVal = 0;
                }
                else
                    RealStopSound(name);
            }
        }

        /// <summary>
        /// Stops immediately, with no fade; the Snd fade state is left as it is.
        /// </summary>
        public static void RealStopSound(String name)
        {
            if (mSound.Contains(name))
            {
                Snd snd = (mSound[name] as Snd);
                snd.mGo.GetComponent<AudioSource>().Stop();
            }
        }

        public static void RealStopAllSound()
        {

            // Affects named sounds only; pooled 3D sounds keep playing.
            foreach (DictionaryEntry pair in mSound)
            {
                (pair.Value as Snd).mGo.GetComponent<AudioSource>().Stop();
            }
        }

        public static void PlayMusic(String name, bool useFade)
        {
            if (mSound.Contains(name))
            {
                Snd snd = (mSound[name] as Snd);
                AudioSource src = snd.mGo.GetComponent<AudioSource>();

                if (src)
                {
                    // Music always loops; otherwise this follows PlaySound, including the lazy
                    // load, except that the play count is not raised.
                    src.loop = true;
                    snd.mUseFadeIn = useFade;
                    if (snd.mUseFadeIn)
                    {
                        snd.mState = SoundState_FADEIN;
                        snd.mFadeVal = 0;
                        src.volume = 0;
                    }

                    src.Play();
                }
            }
            else
            {
                AudioClip clip = Resources.Load(name, typeof(AudioClip)) as AudioClip;

                if (clip)
                {
                    CreateSound(name, clip, Vector3.zero);
                    PlayMusic(name, useFade);
                }
            }
        }

        public static void PauseMusic(String name)
        {
            PauseSound(name);
        }
        public static void StopMusic(String name)
        {
            StopSound(name);
        }

        public static void SetFadeIn(String name, bool state, float length)
        {
            if (mSound.Contains(name))
            {
                Snd snd = (mSound[name] as Snd);

                snd.mUseFadeIn = state;
                snd.mFadeInLength = length;
            }
        }

        /// <summary>
        /// Read only by StopSound and StopMusic when deciding whether to fade.
        /// </summary>
        public static void SetFadeOut(String name, bool state, float length)
        {
            if (mSound.Contains(name))
            {
                Snd snd = (mSound[name] as Snd);

                snd.mUseFadeOut = state;
                snd.mFadeOutLength = length;
            }
        }

        public static void SetVolume(String name, float volume)
        {
            if (mSound.Contains(name))
            {
                Snd snd = (mSound[name] as Snd);
                snd.mGo.GetComponent<AudioSource>().volume = volume;
                // Also sets the fade target, so changing it during a fade-in redirects the fade.
                snd.mVolume = volume;
            }
        }

        public static void SetLoop(String name, bool loop)
        {
            if (mSound.Contains(name))
            {
                Snd snd = (mSound[name] as Snd);
                snd.mGo.GetComponent<AudioSource>().loop = loop;
            }
        }

        public static void SetPitch(String name, float pitch)
        {
            if (mSound.Contains(name))
            {
                Snd snd = (mSound[name] as Snd);
                snd.mGo.GetComponent<AudioSource>().pitch = pitch;
            }
        }

        public static void SetTime(String name, float time)
        {
            if (mSound.Contains(name))
            {
                Snd snd = (mSound[name] as Snd);
                snd.mGo.GetComponent<AudioSource>().time = time;
            }
        }
        public static float GetLength(String name)
        {
            if (mSound.Contains(name))
            {
                Snd snd = (mSound[name] as Snd);
                // Unknown names return 0.
                return snd.mGo.GetComponent<AudioSource>().clip.length;
            }
            return 0f;
        }

        public static bool isPlaying(String name)
        {
            if (mSound.Contains(name))
            {
                Snd snd = (mSound[name] as Snd);
                return snd.mGo.GetComponent<AudioSource>().isPlaying;
            }

            return false;
        }
        public static bool somethingIsPlaying()
        {

            // Checks named sounds only, not the pool.
            foreach (DictionaryEntry pair in mSound)
            {
                Snd snd = (pair.Value as Snd);
                if (snd.mGo.GetComponent<AudioSource>().isPlaying)
                    return true;
            }
            return false;
        }
        public static GameObject GetObject(String name)
        {
            if (mSound.Contains(name))
            {
                Snd snd = (mSound[name] as Snd);
                return snd.mGo;
            }
            else return null;
        }

        #endregion
        #region SOURCE AUDIO POOL

        public static void Play3DSound(String file, Vector3 position, float volume, float maxDistance)
        {

            Play3DSound(Resources.Load(file, typeof(AudioClip)) as AudioClip, position, volume, maxDistance);
        }

        public static void Play3DSound(AudioClip clip, Vector3 position, float volume, float maxDistance)
        {
            GameObject go = GetFreeObjectInPool();

            if (go == null)
            {
                Debug.LogWarning("Play3DSound: No more Free GameObject in Pool");
                return;
            }

            go.transform.position = position;

            AudioSource src = go.GetComponent<AudioSource>();
            // Pool sources are fully 3D and take the caller's clip, volume and range on each
            // reuse.
            src.spatialBlend = 1;
            src.maxDistance = maxDistance;
            src.clip = clip;
            src.volume = volume;
            src.Play();
        }

        private static GameObject GetFreeObjectInPool()
        {
            // Takes the first pooled object whose source is idle, scanning in insertion order.
            foreach (GameObject go in mPool)
            {
                AudioSource src = go.GetComponent<AudioSource>();

                if (src != null)
                {
                    if (!src.isPlaying)
                        return go;
                }
            }

            // When every pooled source is busy, the pool grows until it holds 100 objects; after
            // that the sound is dropped with a warning.
            if (mPool.Count < 100) //max 100 gameObject
                return PoolAddObject();

            return null;
        }

        private static GameObject PoolAddObject()
        {
            // The name suffix is the object's index in the pool, taken before it is added.
            GameObject newGo = new GameObject("PoolObject_" + mPool.Count);

            // The root is created once and kept across scene loads, so pooled children survive
            // too.
            if (mRoot == null)
            {
                mRoot = new GameObject("Root_Audio");
                UnityEngine.Object.DontDestroyOnLoad(mRoot);
            }

            newGo.transform.parent = mRoot.transform;
            AudioSource src = newGo.AddComponent<AudioSource>();

            src.spatialBlend = 1;
            src.rolloffMode = AudioRolloffMode.Custom;

            mPool.Add(newGo);

            Debug.Log("cAudio: Adding new object to pool: " + newGo.name);

            return newGo;
        }

        #endregion
    }

}
