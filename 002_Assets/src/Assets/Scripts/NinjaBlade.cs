/*
 * Slices ninja targets that hit the blade. FixedUpdate keeps a short queue of recent blade
 * positions so that a collision can estimate the swing, and OnCollisionEnter turns that swing into
 * a cutting plane. It then reports the cut to NinjaSpawnerManager, plays a cycling sound, slices
 * the target's mesh with EzySlice, pushes the two halves apart and marks the target dirty so it
 * gets recycled.
 */
using System.Collections.Generic;
using UnityEngine;
using EzySlice;

[RequireComponent(typeof(AudioSource))]
public class NinjaBlade : MonoBehaviour
{
	enum BladeType
	{
		Laser,
		Steel
	}

	[SerializeField]
	private BladeType m_BladeType = BladeType.Laser;

	[SerializeField]
	private Material m_CutMaterial = null;

	[SerializeField]
	private List<AudioClip> m_CutFX = new List<AudioClip>();

	private Queue<Vector3> m_LastPositions = new Queue<Vector3>();
	private Vector3 m_LastPos = Vector3.zero;
	private Quaternion m_Right;

	private AudioSource m_AudioSource = null;
	private int m_AudioIndex = 0;

	private const int __MAX_LAST_POS_QUEUE_SIZE = 4;
	private const float __VELOCITY_MULTIPLIER = 100f;

	private void Start()
	{
		m_Right = Quaternion.Euler(0, 0, 90f);
		m_AudioSource = GetComponent<AudioSource>();
	}

	private void FixedUpdate()
	{
		// With at most four samples kept, m_LastPos ends up as the position four physics steps
		// back once the queue is full, and as the oldest sample before that.
		m_LastPositions.Enqueue(transform.position);
		if (m_LastPositions.Count > __MAX_LAST_POS_QUEUE_SIZE)
		{
			m_LastPos = m_LastPositions.Dequeue();
		}
		else
		{
			m_LastPos = m_LastPositions.Peek();
		}

	}

	private void SetPosAndRotation(Transform src, Transform target)
	{
		target.position = src.position;
		target.rotation = src.rotation;
		target.localScale = src.lossyScale;
	}

	private void OnCollisionEnter(Collision collision)
	{
		NinjaTarget target = collision.rigidbody?.GetComponent<NinjaTarget>();

		if (target)
		{
			// Swing displacement since m_LastPos, scaled up and rotated 90 degrees about Z. The
			// result serves both as the slice plane's normal and as the push direction for the
			// halves.
			Vector3 newDir = (transform.position - m_LastPos) * __VELOCITY_MULTIPLIER;
			newDir = m_Right * newDir;
			float newForce = newDir.magnitude;

			// The swing is slower than the target: a laser blade still cuts, using the target's
			// reversed velocity, while a steel blade ignores the hit.
			if (newDir.magnitude < collision.rigidbody.velocity.magnitude)
			{
				if (m_BladeType == BladeType.Laser)
				{
					newDir = collision.rigidbody.velocity * -1f;
					newForce = newDir.magnitude;
				}
				else
				{
					return;
				}
			}

			NinjaSpawnerManager.instance.TargetCut(target);

			// Advances the clip index on every cut, even when nothing plays because a clip is
			// still sounding; m_CutFX must hold at least one clip.
			m_AudioIndex = (m_AudioIndex + 1) % m_CutFX.Count;
			if (!m_AudioSource.isPlaying)
				m_AudioSource.PlayOneShot(m_CutFX[m_AudioIndex]);

			var hull = target.meshFilter.gameObject.Slice(transform.position, newDir.normalized, m_CutMaterial);

			// If the swing plane misses the mesh, the slice is retried through the first contact
			// point, with the contact normal rotated the same way.
			if (hull == null)
			{
				ContactPoint contact = collision.GetContact(0);
				newDir = m_Right * contact.normal;
				hull = target.meshFilter.gameObject.Slice(contact.point, newDir.normalized, m_CutMaterial);
			}

			if (hull != null)
			{
				var lowCut = hull.CreateLowerHull(target.meshFilter.gameObject, m_CutMaterial);
				var upCt = hull.CreateUpperHull(target.meshFilter.gameObject, m_CutMaterial);

				// Both halves take the source mesh's world position and rotation, with its lossy
				// scale used as their local scale.
				SetPosAndRotation(target.meshFilter.transform, lowCut.transform);
				SetPosAndRotation(target.meshFilter.transform, upCt.transform);

				// Each collider receives its half's generated mesh, so the pieces collide with
				// their new shape.
				lowCut.meshCollider.sharedMesh = lowCut.meshFilter.mesh;
				upCt.meshCollider.sharedMesh = upCt.meshFilter.mesh;

				// The lower half is pushed along the Inverse() of the direction and the upper half
				// along the direction itself, both scaled by newForce.
				lowCut.rigidbody.AddForce(newDir.normalized.Inverse() * newForce);
				upCt.rigidbody.AddForce(newDir.normalized * newForce);
			}

			// SetDirty also deactivates the target; the manager's recycle pass then returns it to
			// its pool.
			target.SetDirty();

		}
	}
}
