/*
 * Base for throwable targets. It exposes the rigidbody, mesh parts and cross-section material used
 * for launching and slicing, along with its pool key, its point value and the number of the throw
 * it belongs to. Virtual hooks run when a target leaves the pool, returns to it, or is cut.
 */
using EzySlice;
using UnityEngine;


public class NinjaTarget : MonoBehaviour
{

	[SerializeField]
	private Rigidbody m_MainBody = null;
	[SerializeField]
	public MeshFilter meshFilter = null;
	[SerializeField]
	public MeshRenderer meshRenderer = null;
	[SerializeField]
	public Material crossSectionMaterial = null;

	[SerializeField]
	private PatternElem.BladeToCutElem m_Key = PatternElem.BladeToCutElem.None;

	[SerializeField]
	private int m_NbPoints = 500;

	public Rigidbody targetRigidbody { get { return m_MainBody; } }

	public bool dirty { get; private set; }

	public int throwId { get; private set; }

	public int point { get { return m_NbPoints; } }

	public PatternElem.BladeToCutElem key { get { return m_Key; } }

	public virtual void TargetPeek()
	{

	}

	public virtual void TargetDispose()
	{
		dirty = false;
	}

	public void SetThrowId(int id)
	{
		throwId = id;
	}

	/// <summary>
	/// Deactivates the target at once; the manager's recycle pass picks it up through dirty, and
	/// TargetDispose clears the flag again.
	/// </summary>
	public void SetDirty()
	{
		dirty = true;
		gameObject.SetActive(false);
	}


	public virtual void TargetCut()
	{

	}

}
