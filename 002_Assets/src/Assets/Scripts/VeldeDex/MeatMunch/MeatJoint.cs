using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MeatJoint : MonoBehaviour
{
	#region Fields

	/// <summary>
	/// The list of joint to break when this joint is cut.
	/// </summary>
	[SerializeField]
	private List<Joint> m_JointsToBreakOnCut = new List<Joint>();

	/// <summary>
	/// The amount of worn added to the knife when this joint is cut.
	/// </summary>
	[SerializeField]
	[Range(0.0f, 10.0f)]
	private float m_KnifeWorn = 1.0f;

	/// <summary>
	/// Determine if this joint must be the one must be cut to mark the part as EZMode is enabled
	/// </summary>
	[SerializeField]
	private bool m_EZModeMainJoint = true;

	/// <summary>
	/// The parent part of this joint.
	/// </summary>
	[SerializeField]
	private MeatPart m_ParentPart;

	/// <summary>
	/// The list of links that compose this joint.
	/// </summary>
	private List<MeatLink> m_Links = new List<MeatLink>();

	/// <summary>
	/// Event triggered when the joint is cut.
	/// </summary>
	[SerializeField]
	private UnityEvent m_OnMeatJointCut;

	/// <summary>
	/// Get teh event called when this joint is cut.
	/// </summary>
	public Action<MeatJoint> onJointCut { get; set; }

	public float knifeWorn
	{
		get
		{
			return m_KnifeWorn;
		}
	}

	[SerializeField]
	private bool m_DisableAfterInit;

	#endregion Fields

	#region Properties

	/// <summary>
	/// Check if this joint is cut.
	/// </summary>
	public bool isCut
	{
		get { return m_IsCut; }
	}

	private bool m_IsCut;

	/// <summary>
	/// Get the parent MeatPart of this Joint.
	/// </summary>
	public MeatPart parentPart
	{
		get { return m_ParentPart; }
	}

	public bool EZModeMainJoint
	{
		get
		{
			return m_EZModeMainJoint;
		}
	}

	#endregion Properties

	#region MonoBehaviour

	/// <summary>
	/// Add this Joint to the MeatPart.
	/// </summary>
	private void Start()
	{
		if (m_ParentPart)
		{
			m_ParentPart.AddJoint(this);
		}
		else
		{
			Debug.LogWarning(string.Format("[{0}] {1} no parent found, search in parent", GetType(), gameObject.name));
			m_ParentPart = GetComponentInParent<MeatPart>();

			if (!m_ParentPart)
			{
				Debug.LogError(string.Format("[{0}] {1} no parent found", GetType(), gameObject.name));
			}
			else
			{
				m_ParentPart.AddJoint(this);
			}
		}

		if (m_DisableAfterInit)
			gameObject.SetActive(false);
	}

	#endregion MonoBehaviour

	#region Private Methods

	/// <summary>
	/// Update the status of the link. If all link are cut then this joint is cut too.
	/// </summary>
	private void UpdateJointStatus(MeatLink link)
	{
		for (int i = 0; i < m_Links.Count; i++)
		{
			if (!m_Links[i].isCut)
			{
				return;
			}
		}

		m_IsCut = true;

		//Apply knife wear
		link.GetCuttingKnife()?.ApplyWorn(m_KnifeWorn);

		//break Joint to detach the meat
		//store the rigidbody to make the detach and release the momentum
		var rigidbodies = new List<Rigidbody>();

		for (int i = 0; i < m_JointsToBreakOnCut.Count; i++)
		{
			var rigidbody = m_JointsToBreakOnCut[i].GetComponent<Rigidbody>();
			rigidbodies.Add(rigidbody);
			rigidbody.constraints |= RigidbodyConstraints.FreezePosition;

			rigidbody = m_JointsToBreakOnCut[i].connectedBody;
			rigidbodies.Add(rigidbody);
			rigidbody.constraints |= RigidbodyConstraints.FreezePosition;
		}

		for (int i = 0; i < m_JointsToBreakOnCut.Count; i++)
		{
			Destroy(m_JointsToBreakOnCut[i]);
		}

		if (gameObject.activeInHierarchy)
		{
			UnityExtensionMethods.ExecuteAtEndOfFrame(this, () =>
			{
				for (int i = 0; i < rigidbodies.Count; i++)
				{
					rigidbodies[i].constraints &= ~RigidbodyConstraints.FreezePosition;
				}
			});
		}
		else
		{
			for (int i = 0; i < rigidbodies.Count; i++)
			{
				rigidbodies[i].constraints &= ~RigidbodyConstraints.FreezePosition;
			}
		}

		//trigger event
		onJointCut?.Invoke(this);
		m_OnMeatJointCut?.Invoke();
	}

	#endregion Private Methods

	#region Public Methods

	/// <summary>
	/// Add a link to this joint.
	/// </summary>
	public void AddLink(MeatLink link)
	{
		m_Links.Add(link);
		link.onLinkCut += UpdateJointStatus;
	}

	public void ForceDisableAfterInit()
	{
		m_DisableAfterInit = true;
	}

	public void EnableJoint()
	{
		if (!GameManager.instance.nextMeatHelper)
			gameObject.SetActive(true);
	}

	#endregion Public Methods
}
