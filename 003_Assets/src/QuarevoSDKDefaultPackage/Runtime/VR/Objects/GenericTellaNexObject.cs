/*
 * Lets hands hover over, grab and release an object, moves it while it is held, and can throw it
 * with the hand's recent velocity on release. Grab and UnGrab call the hand's own Grab and UnGrab
 * and store the object's pose relative to the hand. Init binds one movement action to the Update
 * or FixedUpdate phase according to the move type, and UpdateGrabbedObject runs it. After each
 * movement step, hand velocities are sampled into a ring buffer, and these samples are averaged
 * when the object is released. A set of hovering hands decides when the outline is shown or
 * hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Quarevo.SDK
{
	[DisallowMultipleComponent]
	public class GenericTellaNexObject : MonoBehaviour
	{
		#region CONSTANTS

		/// <summary>
		/// Size of the ring buffers for throw samples; 20 slots cover the smoothing window when
		/// frames are short enough.
		/// </summary>
		private const int __THROW_SMOOTHING_FRAME_COUNT = 20;

		#endregion CONSTANTS

		#region PUBLIC METHODS

		/// <summary>
		/// A free object is grabbed, a different hand takes it over, and the same hand pressing
		/// again does nothing.
		/// </summary>
		public virtual void OnGrabButtonPressed(Hand hand)
		{
			if (!m_GrabbingHand)
			{
				Grab(hand);
			}
			else if (m_GrabbingHand != hand)
			{
				SwitchHand(hand);
			}
		}

		public virtual void OnGrabButtonReleased(Hand hand)
		{
			// Only the hand that holds the object can release it.
			if (!grabbed || m_GrabbingHand != hand) return;
			UnGrab();
		}

		public virtual void OnUseButtonPressed(Hand hand)
		{
		}

		public virtual void OnUseButtonReleased(Hand hand)
		{
		}

		public virtual void OnStartHover(Hand hand)
		{
			// The count is read before adding, so a second hand, or the same hand reported twice,
			// does not fire OnFirstHover again.
			var first = m_Hovering.Count <= 0;
			m_Hovering.Add(hand);
			if (first)
			{
				OnFirstHover(hand);
			}
		}

		public virtual void OnEndHover(Hand hand)
		{
			// Removing a hand that is not in the set does nothing, but an empty set still reaches
			// OnLastEndHover, so an extra end call hides the outline again.
			m_Hovering.Remove(hand);
			if (m_Hovering.Count <= 0)
			{
				OnLastEndHover(hand);
			}
		}

		protected virtual void OnFirstHover(Hand hand)
		{
			// While the object is held, hover leaves the outline alone; grab and release manage it
			// instead.
			if (m_Outliner != null && !grabbed)
			{
				m_OutlinerController?.UpdateOutline();
				m_Outliner.Show();
			}
		}

		protected virtual void OnLastEndHover(Hand hand)
		{
			if (m_Outliner != null && !grabbed)
			{
				m_Outliner.Hide();
			}
		}

		public virtual void UpdateHoverObject(Hand hand)
		{
		}

		public virtual void FixedUpdateHoverObject(Hand hand)
		{
		}

		#endregion PUBLIC METHODS

		#region PROTECTED VIRTUAL METHODS

		protected virtual void OnGrab(Hand hand)
		{
			m_OnAttachedToHand?.Invoke();

			if (m_Outliner != null)
			{
				m_OutlinerController?.UpdateOutline();
			}
		}

		protected virtual void OnUngrab(Hand hand)
		{
			m_OnDetachedToHand?.Invoke();
			if (m_Outliner != null)
			{
				m_OutlinerController?.UpdateOutline();

				// After release the outline stays visible if some hand still hovers over the
				// object.
				if (m_Hovering.Count <= 0)
				{
					m_Outliner.Hide();
				}
			}
		}

		#endregion PROTECTED VIRTUAL METHODS

		#region PUBLIC PROPERTIES

		public bool grabbable => m_Grabbable;
		public bool grabbed => m_GrabbingHand != null;
		/// <summary>
		/// UsableOnlyIfGrabbed is true only while a hand holds the object; Unusable is never
		/// usable.
		/// </summary>
		public bool usable => m_Usable == UseType.Usable || (m_Usable == UseType.UsableOnlyIfGrabbed && grabbed);

		public MoveType moveType => m_MoveType;

		public int hoveringObjectsCount => m_Hovering.Count;

		//GENERIC INTERACTION
		public OnHandExitBehaviour onHandExitBehaviour => m_HandExitBehaviour;

		#endregion PUBLIC PROPERTIES

		#region UNITY EVENTS

		/// <summary>
		/// Editor defaults: velocity-driven movement and throw enabled, matching the field
		/// initialisers.
		/// </summary>
		private void Reset()
		{
			m_Outliner = GetComponentInChildren<Outliner>();
			m_Grabbable = true;

			m_MoveType = MoveType.Velocity;
			m_Usable = UseType.Usable;
			m_Rigidbody = GetComponent<Rigidbody>();

			m_ThrowOnDetach = true;
			m_ThrowSmoothingDuration = 0.25f;
			m_ThrowVelocityScale = 1.5f;
		}

		protected virtual void Awake()
		{
			if (m_Outliner != null)
			{
				m_Outliner.Hide();
			}
			else
			{
				Debug.LogWarning(gameObject + " object does not have a outline script !");
			}

			// The controller is the serialized one, else one on this object, else a new
			// GenericQuarevoVRObjectOutlineController linked back to this object.
			if (!m_OutlinerController)
			{
				if (!(m_OutlinerController = GetComponent<OutlinerDefaultController>()))
				{
					m_OutlinerController = gameObject.AddComponent<GenericQuarevoVRObjectOutlineController>();
					((GenericQuarevoVRObjectOutlineController) m_OutlinerController).genericObject = this;
				}
			}

			m_OutlinerController.outliner = m_Outliner;

			// Init must run only once, because Dictionary.Add throws on a key that already exists.
			Init();
		}

		#endregion UNITY EVENTS

		#region PRIVATE METHODS

		private void Init()
		{
			// Both keys start as null, so the lookups in UpdateGrabbedObject never miss, and a
			// phase with no action does nothing.
			m_PhaseSelector.Add(Phase.Update, null);
			m_PhaseSelector.Add(Phase.FixedUpdate, null);

			// Instantaneous snaps in Update, Kinematic snaps in FixedUpdate, and Velocity pushes
			// the rigidbody toward the hand in FixedUpdate.
			switch (m_MoveType)
			{
				case MoveType.Instantaneous:
					m_PhaseSelector[Phase.Update] += UpdateTransform;
					break;
				case MoveType.Kinematic:
					m_PhaseSelector[Phase.FixedUpdate] += UpdateTransform;
					break;
				case MoveType.Velocity:
					m_PhaseSelector[Phase.FixedUpdate] += UpdateVelocity;
					break;
			}
		}

		public virtual void Grab(Hand hand)
		{
			if (!grabbable)
			{
				return;
			}

			if (m_GrabbingHand == hand)
			{
				return;
			}

			// A different hand goes through SwitchHand, which releases the object before grabbing
			// it with the new hand.
			if (m_GrabbingHand != null)
			{
				SwitchHand(hand);
				return;
			}

			// The old kinematic flag is saved for every move type, but it is forced and restored
			// only for Kinematic.
			m_KinematicBackup = m_Rigidbody.isKinematic;
			if (m_MoveType == MoveType.Kinematic)
			{
				m_Rigidbody.isKinematic = true;
			}

			// Set before hand.Grab runs, so grabbed already reads true during that call.
			m_GrabbingHand = hand;

			hand.Grab(this);

			// The offsets are stored in the hand's local space; UpdateTransform and UpdateVelocity
			// rebuild the target with TransformPoint and hand rotation times this delta.
			m_GrabPositionDelta = hand.transform.InverseTransformPoint(transform.position);
			m_GrabRotationDelta = Quaternion.Inverse(hand.transform.rotation) * transform.rotation;

			if (m_ThrowOnDetach)
			{
				// This must come after m_GrabbingHand is set, because SmoothVelocityStart returns
				// early on a null hand.
				SmoothVelocityStart();
			}

			OnGrab(m_GrabbingHand);
		}

		private void SwitchHand(Hand hand)
		{
			if (m_GrabbingHand == hand) return;

			// This is a full release, so throw velocities and the detach event are applied before
			// the new hand grabs.
			UnGrab();
			Grab(hand);
		}

		public virtual void UnGrab()
		{
			if (m_GrabbingHand == null)
			{
				return;
			}

			var previousHand = m_GrabbingHand;

			// Cleared before previousHand.UnGrab, so a repeated UnGrab during that call stops at
			// the null check.
			m_GrabbingHand = null;

			previousHand.UnGrab();

			if (m_MoveType == MoveType.Kinematic)
			{
				m_Rigidbody.isKinematic = m_KinematicBackup;
			}

			// The averaged throw replaces whatever velocity the rigidbody had.
			if (m_ThrowOnDetach)
			{
				SmoothVelocityEnd();
				m_Rigidbody.velocity = m_DetachVelocity;
				m_Rigidbody.angularVelocity = m_DetachAngularVelocity;
			}

			OnUngrab(previousHand);
		}

		private void UpdateTransform()
		{
			transform.position = m_GrabbingHand.transform.TransformPoint(m_GrabPositionDelta);
			transform.rotation = m_GrabbingHand.transform.rotation * m_GrabRotationDelta;
		}

		private void UpdateVelocity()
		{
			float num = Time.fixedDeltaTime;

			Vector3 position = m_GrabbingHand.transform.TransformPoint(m_GrabPositionDelta);
			Quaternion rotation = m_GrabbingHand.transform.rotation * m_GrabRotationDelta;

			// Old velocity decays by 40% each step, and the added velocity would cover the gap in
			// one fixed step: a 0.02 m gap with a 0.02 s step adds 1 m/s.
			m_Rigidbody.velocity *= 0.6f;
			var velocity = (position - m_Rigidbody.worldCenterOfMass) / num;

			// Squared magnitudes are compared, so a limit of 25 releases the object above 5 m/s;
			// zero or less means no limit.
			if (m_MaximumVelocitySqrMagnitude > 0f && velocity.sqrMagnitude > m_MaximumVelocitySqrMagnitude)
			{
				UnGrab();
				return;
			}

			if (!float.IsNaN(velocity.x))
			{
				m_Rigidbody.velocity += velocity * 1f;
			}

			m_Rigidbody.angularVelocity *= 0.6f;
			// ToAngleAxis returns 0 to 360 degrees, and angles above 180 are made negative so the
			// turn takes the short way: 270 becomes -90.
			Quaternion rotate = rotation * Quaternion.Inverse(m_Rigidbody.rotation);
			rotate.ToAngleAxis(out var angle, out var axis);
			if (angle > 180f)
			{
				angle -= 360f;
			}

			if (Mathf.Abs(angle) > Mathf.Epsilon)
			{
				// Degrees over one fixed step become radians per second, and only 95% is added.
				Vector3 angularVelocity = axis * angle * (Mathf.Deg2Rad) / num;
				if (!float.IsNaN(angularVelocity.x))
				{
					m_Rigidbody.angularVelocity += angularVelocity * 0.95f;
				}
			}
		}

		public enum Phase
		{
			Update,
			FixedUpdate,
		}

		public enum MoveType
		{
			Velocity,
			Kinematic,
			Instantaneous
		}

		enum UseType
		{
			Usable,
			UsableOnlyIfGrabbed,
			Unusable
		}

		public enum OnHandExitBehaviour
		{
			StopUsing,
			ContinueToUse
		}

		#endregion PRIVATE METHODS

		#region FIELDS AND PROPERTIES

		[SerializeField]
		protected Outliner m_Outliner;

		[SerializeField]
		protected OutlinerDefaultController m_OutlinerController;

		[SerializeField]
		protected bool m_Grabbable = true;

		[SerializeField]
		private MoveType m_MoveType;

		[SerializeField]
		private UseType m_Usable;

		[SerializeField]
		private OnHandExitBehaviour m_HandExitBehaviour;

		[SerializeField]
		private bool m_ThrowOnDetach = true;

		[SerializeField]
		private float m_ThrowSmoothingDuration = 0.25f;

		[SerializeField]
		private float m_ThrowVelocityScale = 1.5f;

		[SerializeField]
		[Tooltip("Maximum velocity allowed when grabbing the object (value <= 0 == Infinite)")]
		protected float m_MaximumVelocitySqrMagnitude;

		private HashSet<Hand> m_Hovering = new HashSet<Hand>();

		[SerializeField]
		protected Rigidbody m_Rigidbody;

		private Vector3 m_GrabPositionDelta;
		private Quaternion m_GrabRotationDelta;
		private bool m_KinematicBackup;

		#region THROW

		private Vector3 m_LastPosition;
		private Quaternion m_LastRotation;
		private readonly float[] m_ThrowSmoothingFrameTimes = new float[__THROW_SMOOTHING_FRAME_COUNT];
		private readonly Vector3[] m_ThrowSmoothingVelocityFrames = new Vector3[__THROW_SMOOTHING_FRAME_COUNT];

		private readonly Vector3[] m_ThrowSmoothingAngularVelocityFrames =
			new Vector3[__THROW_SMOOTHING_FRAME_COUNT];

		private int m_ThrowSmoothingCurrentFrame;

		#endregion THROW

		#region EXIT

		private Vector3 m_DetachVelocity;
		private Vector3 m_DetachAngularVelocity;

		#endregion EXIT

		#region PHASE

		private Dictionary<Phase, Action> m_PhaseSelector = new Dictionary<Phase, Action>();

		#endregion PHASE

		protected Hand m_GrabbingHand;

		#endregion FIELDS AND PROPERTIES

		#region EVENTS

		[SerializeField]
		private UnityEvent m_OnHandHoverBegin;

		[SerializeField]
		private UnityEvent m_OnHandHoverEnd;

		[SerializeField]
		private UnityEvent m_OnAttachedToHand;

		[SerializeField]
		private UnityEvent m_OnDetachedToHand;

		#endregion EVENTS

		/// <summary>
		/// The sampling step runs only for a phase that has an action, so it shares the movement's
		/// timing.
		/// </summary>
		public void UpdateGrabbedObject(Phase phase)
		{
			if (m_PhaseSelector[phase] != null)
			{
				m_PhaseSelector[phase]();

				if (m_ThrowOnDetach)
				{
					SmoothVelocityUpdate();
				}
			}
		}

		#region VELOCITY

		private void SmoothVelocityStart()
		{
			if (m_GrabbingHand == null)
			{
				return;
			}

			m_LastPosition = m_GrabbingHand.transform.position;
			m_LastRotation = m_GrabbingHand.transform.rotation;

			// Zero times mark slots as empty, and GetSmoothedVelocityValue stops at the first one.
			Array.Clear(m_ThrowSmoothingFrameTimes, 0, m_ThrowSmoothingFrameTimes.Length);
			Array.Clear(m_ThrowSmoothingVelocityFrames, 0, m_ThrowSmoothingVelocityFrames.Length);
			Array.Clear(m_ThrowSmoothingAngularVelocityFrames, 0, m_ThrowSmoothingAngularVelocityFrames.Length);
			m_ThrowSmoothingCurrentFrame = 0;
		}

		private void SmoothVelocityEnd()
		{
			if (m_ThrowOnDetach)
			{
				Vector3 velocity = GetSmoothedVelocityValue(m_ThrowSmoothingVelocityFrames);
				Vector3 angularVelocity = GetSmoothedVelocityValue(m_ThrowSmoothingAngularVelocityFrames);

				m_DetachVelocity = velocity * m_ThrowVelocityScale;
				m_DetachAngularVelocity = angularVelocity;
			}
		}

		private void SmoothVelocityUpdate()
		{
			if (m_GrabbingHand == null)
			{
				return;
			}

			m_ThrowSmoothingFrameTimes[m_ThrowSmoothingCurrentFrame] = Time.time;
			// Time.deltaTime equals the fixed step when this runs from FixedUpdate.
			m_ThrowSmoothingVelocityFrames[m_ThrowSmoothingCurrentFrame] =
				(m_GrabbingHand.transform.position - m_LastPosition) / Time.deltaTime;

			Quaternion rotationDelta = m_GrabbingHand.transform.rotation * Quaternion.Inverse(m_LastRotation);
			// DeltaAngle maps each Euler component into -180 to 180, so 350 degrees counts as -10,
			// before the result is turned into radians per second.
			m_ThrowSmoothingAngularVelocityFrames[m_ThrowSmoothingCurrentFrame] =
				new Vector3(Mathf.DeltaAngle(0.0f, rotationDelta.eulerAngles.x),
					Mathf.DeltaAngle(0.0f, rotationDelta.eulerAngles.y),
					Mathf.DeltaAngle(0.0f, rotationDelta.eulerAngles.z)) / Time.deltaTime * Mathf.Deg2Rad;

			// The index wraps, so after slot 19 the next sample goes to slot 0.
			m_ThrowSmoothingCurrentFrame = (m_ThrowSmoothingCurrentFrame + 1) % __THROW_SMOOTHING_FRAME_COUNT;

			m_LastPosition = m_GrabbingHand.transform.position;
			m_LastRotation = m_GrabbingHand.transform.rotation;
		}

		private Vector3 GetSmoothedVelocityValue(Vector3[] velocityFrames)
		{
			var smoothedVelocity = new Vector3();

			var velocityCount = 0f;
			for (var i = 0; i < __THROW_SMOOTHING_FRAME_COUNT; i++)
			{
				// This walks back from the newest sample, and the double modulo keeps the index
				// non-negative: with current 0 and i 0, -1 becomes 19.
				var frameIndex = (((m_ThrowSmoothingCurrentFrame - i - 1) % __THROW_SMOOTHING_FRAME_COUNT) +
				                  __THROW_SMOOTHING_FRAME_COUNT) % __THROW_SMOOTHING_FRAME_COUNT;
				if (m_ThrowSmoothingFrameTimes[frameIndex] == 0.0f)
				{
					break;
				}

				smoothedVelocity += velocityFrames[frameIndex];
				velocityCount++;

				// The sample that first goes past the duration is still counted before the loop
				// stops.
				var velocityTime = Time.time - m_ThrowSmoothingFrameTimes[frameIndex];
				if (velocityTime > m_ThrowSmoothingDuration)
				{
					break;
				}
			}

			// With no samples the throw is zero; only linear velocity is scaled by
			// m_ThrowVelocityScale.
			return velocityCount > 0 ? smoothedVelocity / velocityCount : Vector3.zero;
		}

		#endregion VELOCITY
	}
}
