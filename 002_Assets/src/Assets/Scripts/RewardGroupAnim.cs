using System.Collections;
using UnityEngine;

/// <summary>
/// The group of the reward cards: it grows back from zero scale when shown.
/// </summary>
public class RewardGroupAnim : MonoBehaviour
{
	[SerializeField]
	private float m_Duration = 1f;

	public void Show()
	{
		StartCoroutine(Grow());
	}

	private IEnumerator Grow()
	{
		for (float timer = 0f; timer < m_Duration; timer += Time.deltaTime)
		{
			transform.localScale = Vector3.one * (timer / m_Duration);
			yield return null;
		}
		transform.localScale = Vector3.one;
	}
}
