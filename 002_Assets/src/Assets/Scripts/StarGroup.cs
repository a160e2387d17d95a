using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stars won in a Ninja mission, from none to three.
/// </summary>
public class StarGroup : MonoBehaviour
{
	[SerializeField]
	private List<GameObject> m_Stars = new List<GameObject>();

	public void Show(int nbStars)
	{
		for (int i = 0; i < m_Stars.Count; i++)
		{
			m_Stars[i].SetActive(i < nbStars);
		}
	}
}
