using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	#region Private fields

	/// <summary>
	/// Singleton.
	/// </summary>
	private static SoundManager s_Instance;
	/// <summary>
	/// Success sound.
	/// </summary>
	[SerializeField]
	private AudioClip m_SuccesSound;
	/// <summary>
	/// Fail sound.
	/// </summary>
	[SerializeField]
	private AudioClip m_FailSound;
	/// <summary>
	/// Audio source playing the sounds.
	/// </summary>
	[SerializeField]
	private AudioSource m_AudioSource;
	/// <summary>
	/// Ambiant sound source.
	/// </summary>
	[SerializeField]
	private AudioSource m_Ambiant;
	/// <summary>
	/// Play the sounds into a many subroutines this hashset stores them.
	/// </summary>
	private HashSet<Coroutine> m_Routines = new HashSet<Coroutine>(); 

	#endregion Private fields

	#region Public properties

	/// <summary>
	/// Getter Singleton.
	/// </summary>
	public static SoundManager instance => s_Instance;

	#endregion Public properties

	public static SoundManager GetInstance()
	{
		return s_Instance;
	}

	#region MoBehaviour

	private void Awake()
	{
		if (s_Instance == null)
		{
			s_Instance = this;
		}
		else
		{
			Debug.LogWarning(string.Format("[{0}] : Two instance of {1}, destroying gameObject", name, GetType()));
			Destroy(gameObject);
		}
	}

	#endregion MoBehaviour

	#region Private internals

	/// <summary>
	/// Play success sound.
	/// </summary>
	private void __PlaySuccessSound()
	{
		m_AudioSource.PlayOneShot(m_SuccesSound);
	}

	/// <summary>
	/// Play failure sound.
	/// </summary>
	private void __PlayFailSound()
	{
		m_AudioSource.PlayOneShot(m_FailSound);
	}

	/// <summary>
	/// Play ambiant sound.
	/// </summary>
	private void __PlayAmbiantSound()
	{
		m_Ambiant.Play();
	}

	/// <summary>
	/// Stop ambiant sound.
	/// </summary>
	private void __StopAmbiantSound()
	{
		m_Ambiant.Stop();
	}

	/// <summary>
	/// Play an AudioSource with a delay.
	/// </summary>
	private IEnumerator PlayDelayedRoutine(AudioClip clip, float timer)
	{
		yield return new WaitForSeconds(timer);

		m_AudioSource.PlayOneShot(clip);
	}

	/// <summary>
	/// Register a delayed sound play.
	/// </summary>
	private void PlayClipDelayed(AudioClip clip, float timer)
	{
		m_Routines.Add(StartCoroutine(PlayDelayedRoutine(clip, timer)));
	}

	/// <summary>
	/// Play all sounds of a given list.
	/// </summary>
	private float __PlayAll(List<AudioClip> list)	
	{
		__CancelAll();

		float delay = 0.0f;

		foreach (AudioClip clip in list)
		{
			PlayClipDelayed(clip, delay);
			delay += clip.length;
		}

		return delay;
	}

	/// <summary>
	/// Stop all sounds.
	/// </summary>
	private void __CancelAll()
	{
		m_AudioSource.Stop();

		foreach (Coroutine coroutine in m_Routines)
		{
			StopCoroutine(coroutine);
		}
		m_Routines.Clear();
	}

	#endregion Private internals

	#region Public front

	/// <summary>
	/// Play success singleton.
	/// </summary>
	public static void PlaySuccessSound()
	{
		instance.__PlaySuccessSound();
	}

	/// <summary>
	/// Play fail singleton.
	/// </summary>
	public static void PlayFailSound()
	{
		instance.__PlayFailSound();
	}

	/// <summary>
	/// Play or stop the ambiant sound.
	/// </summary>
	public static void PlayAmbiantSound(bool play)
	{
		if (play)
		{
			instance.__PlayAmbiantSound();
		}
		else
		{
			instance.__StopAmbiantSound();
		}
	}

	/// <summary>
	/// Play all sounds of a given list.
	/// </summary>
	public static float PlayAll(List<AudioClip> list)
	{
		return instance.__PlayAll(list);
	}

	/// <summary>
	/// Cancel all sounds.
	/// </summary>
	public static void CancelAll()
	{
		instance.__CancelAll();
	}
	#endregion Public front
}
