/*
 * Reuses instances of one prefab. Peek hands out an available instance, first creating a batch of
 * nbInstance copies when none are left. Dispose deactivates an instance and makes it available
 * again. GetInstance returns the last pool constructed for that type.
 */
using System.Collections.Generic;
using UnityEngine;

class ObjectPool<T> where T : MonoBehaviour
{
	private HashSet<T> m_Available = new HashSet<T>();

	private int m_NbNewInstance = 100;
	private T m_Prefab = null;

	private bool m_Disable = true;

	private static ObjectPool<T> s_Instance = null;

	public static ObjectPool<T> GetInstance() { return s_Instance; }

	public ObjectPool(T src, int nbInstance = 100, bool disableOnInstanciation = true)
	{
		s_Instance = this;
		m_Prefab = src;
		m_Disable = disableOnInstanciation;
		m_NbNewInstance = nbInstance;
	}

	private void Generate()
	{
		for (int i = 0; i < m_NbNewInstance; i++)
		{
			var instance = Object.Instantiate(m_Prefab);
			if (m_Disable)
			{
				instance.gameObject.SetActive(false);
			}
			m_Available.Add(instance);
		}
	}

	public T Peek()
	{
		if (m_Available.Count <= 0)
		{
			Generate();
		}

		// A HashSet has no defined order, so which available instance comes back is arbitrary.
		var enumerator = m_Available.GetEnumerator();
		enumerator.MoveNext();
		var current = enumerator.Current;
		m_Available.Remove(current);
		return current;
	}

	public void Dispose(T value)
	{
		value.gameObject.SetActive(false);
		m_Available.Add(value);
	}
}
