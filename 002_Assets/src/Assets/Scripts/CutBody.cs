/*
 * Holds the renderer, mesh filter, rigidbody and collider of one sliced piece, and fades the piece
 * out near the end of its life. SetCreationTime sets an expiry time, and UpdateMaterialValues,
 * called each frame, drives the shader's _Destruction value from that expiry.
 */
using UnityEngine;

public class CutBody : MonoBehaviour
{
	[SerializeField]
	private float m_LifeDuration = 5;

	[SerializeField]
	private MeshRenderer m_MeshRenderer = null;
	[SerializeField]
	private MeshFilter m_MeshFilter = null;
	[SerializeField]
	private Rigidbody m_Rigidbody = null;
	[SerializeField]
	private MeshCollider m_MeshCollider = null;

	private float m_DestructionTime = 0f;

	public float destruction { get { return m_DestructionTime; }}

	public MeshRenderer meshRenderer { get { return m_MeshRenderer; } }
	public MeshFilter meshFilter { get { return m_MeshFilter; } }
	public Rigidbody rigidbody { get { return m_Rigidbody; } }
	public MeshCollider meshCollider { get { return m_MeshCollider; } }

	public void SetCreationTime()
	{
		m_DestructionTime = Time.time + m_LifeDuration;
	}

	public void UpdateMaterialValues()
	{
		// Ramps from 0 to 1 over the last second before expiry. With a 5 s life, 4.5 s left gives
		// 1 - 4.5, clamped to 0, and 0.5 s left gives 0.5; materials keep their old value until
		// the ramp starts.
		float desctruction = Mathf.Clamp01(1f - (m_DestructionTime - Time.time));
		if (desctruction > 0)
		{
			foreach (Material mat in m_MeshRenderer.materials)
			{
				mat.SetFloat("_Destruction", desctruction);
			}
		}
	}
}
