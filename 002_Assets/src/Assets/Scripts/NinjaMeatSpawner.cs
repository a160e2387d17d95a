/*
 * Launch point placed in the pattern grid by its row and column, which the spawn manager matches
 * against a pattern to decide what this spawner throws. ThrowMeat resets a pooled target at this
 * position with a random rotation and no velocity, activates it, and pushes it along the spawner's
 * forward axis.
 */
using UnityEngine;

public class NinjaMeatSpawner : MonoBehaviour
{
	public PatternElem.Row row
	{
		get { return m_Row; }
	}

	public PatternElem.Column column
	{
		get { return m_Column; }
	}

	[SerializeField]
	private PatternElem.Row m_Row = PatternElem.Row.Down;
	[SerializeField]
	private PatternElem.Column m_Column = PatternElem.Column.ExtremLeft;

	[SerializeField]
	private float m_Force = 10;

	[SerializeField]
	private ForceMode m_ForceMode = ForceMode.Acceleration;

	/// <summary>
	/// Editor marker: a small cube at the spawner and a short line showing its throw direction.
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.DrawWireCube(transform.position, Vector3.one * 0.05f);
		Gizmos.DrawLine(transform.position, transform.TransformPoint(Vector3.forward * 0.2f));
	}

	public void ThrowMeat(NinjaTarget ninjaTarget)
	{
		ninjaTarget.transform.position = transform.position;
		ninjaTarget.transform.rotation = Random.rotation;
		ninjaTarget.targetRigidbody.velocity = Vector3.zero;
		ninjaTarget.targetRigidbody.angularVelocity = Vector3.zero;
		ninjaTarget.gameObject.SetActive(true);
		// Velocities are cleared before physics takes over, so motion left from a previous throw
		// does not carry over.
		ninjaTarget.targetRigidbody.isKinematic = false;
		ninjaTarget.targetRigidbody.AddForce(transform.TransformDirection(Vector3.forward) * m_Force, m_ForceMode);
	}
}
