/*
 * Turns a light on, spins its transform around the world Y axis at m_Speed turns per second for
 * the given duration, then turns the light off again. Each Play call starts its own coroutine.
 */
using System.Collections;
using UnityEngine;

public class LightAnim : MonoBehaviour
{
	[SerializeField]
	private UnityEngine.Transform m_LightTransform = null;

	[SerializeField]
	private float m_Speed = 2f;

	[SerializeField]
	private Light m_Light = null;

	private IEnumerator PlayRoutine(float duration)
	{
		m_Light.enabled = true;

		while ((duration -= Time.deltaTime) > 0)
		{
			m_LightTransform.Rotate(new Vector3(0, Time.deltaTime * m_Speed * 360f, 0), Space.World);
			yield return null;
		}

		m_Light.enabled = false;
	}

	public void Play(float duration)
	{
		StartCoroutine(PlayRoutine(duration));
	}
}
