using System;
using System.Collections.Generic;
using Quarevo.SDK;
using UnityEngine;
using UnityEngine.Events;
using Hand = Quarevo.SDK.Hand;

public class MeatPart : MonoBehaviour
{
	public enum PartName
	{
		Body,
		Breast,
		Fillet,
		NeckFat,
		Sides,
		Strip,
		Thigh,
		Wing,
		Drumette,
		Fat,
		Tip,
		Chest,
		CutFillet
	}

	public enum Side
	{
		None,
		Left,
		Right
	}

	#region Fields

	/// <summary>
	/// Joints that compose this MeatPart.
	/// </summary>
	private List<MeatJoint> m_Joints = new List<MeatJoint>();

	/// <summary>
	/// The parent body of this part.
	/// </summary>
	[SerializeField]
	private Body m_ParentBody;

	/// <summary>
	/// Determine what this part is made of.
	/// </summary>
	[SerializeField]
	private PartName m_PartType;

	/// <summary>
	/// Determine if this meat part is a trash part.
	/// </summary>
	[SerializeField]
	private bool m_IsTrashPart;

	/// <summary>
	/// Determine if this meat part needs a re-cut
	/// </summary>
	[SerializeField]
	private bool m_NeedARecut;

	/// <summary>
	/// Determine if this MeatPart is possibly a Hematoma.
	/// </summary>
	[SerializeField]
	private bool m_TryGenerateHematoma = true;

	/// <summary>
	/// The material to use as Hematoma.
	/// </summary>
	[SerializeField]
	private List<Material> m_HematomaMaterial = new List<Material>();

	/// <summary>
	/// The part side (relative to the whole center orientation)
	/// </summary>
	[SerializeField]
	private Side m_PartSide;

	/// <summary>
	/// If different from NONE, this part is representing a skeleton
	/// </summary>
	[SerializeField]
	private Transform m_Skeleton;

	/// <summary>
	/// Optional, override renderer (allow faster treatment on skeleton trigger)
	/// </summary>
	[SerializeField]
	private SkinnedMeshRenderer m_TargetRenderer;

	[SerializeField]
	private int m_MaterialIndex;

	/// <summary>
	/// Event called when this part is cut.
	/// </summary>
	[SerializeField]
	private UnityEvent m_OnMeatPartCut;

	/// <summary>
	/// The helper ArcLine showing the player where to put the part (must be assignable within the inspector)
	/// </summary>
	[SerializeField]
	private ArcLine m_ArcLineHelper;

	private Hand m_AttachedHand;

	#endregion Fields

	#region Properties

	public Action<MeatPart> onPartCut { get; set; }
	public PartName partType
	{
		get { return m_PartType; }
	}

	public Side partSide
	{
		get { return m_PartSide; }
	}

	public Hand AttachedHand => m_AttachedHand;

	public Body parentBody
	{
		get { return m_ParentBody; }
	}

	public bool hasHematoma
	{
		get { return m_HasHematoma; }
	}

	public Animal GetAnimalType() => m_ParentBody.animal;

	/// <summary>
	/// If all joint are cut then this part is cut.
	/// </summary>
	public bool isCut
	{
		get { return m_IsCut; }
	}

	public bool isTrashPart
	{
		get { return m_IsTrashPart || m_HasHematoma || m_Falled; }
	}

	public bool needARecut
	{
		get { return m_NeedARecut; }
	}

	public bool hasRenderer
	{
		get { return m_TargetRenderer != null; }
	}


	private bool m_HasHematoma = false;
	private bool m_IsCut;
	private bool m_UseArcHelper = false;
	private bool m_Falled = false;

	/// <summary>
	/// Determine if this meat part is in a box
	/// </summary>
	private bool m_InBox = false;

	#endregion Properties

	public bool falled => m_Falled;
	public bool isInBox { get => m_InBox; set => m_InBox = value; }

	private void Awake()
	{
		// Generate hematoma if possible
		if (m_HematomaMaterial.Count > 0 && m_TryGenerateHematoma &&
			UnityEngine.Random.Range(0, 100) < GameManager.instance.conformityChance)
		{
			SetHematoma(new Material(m_HematomaMaterial[UnityEngine.Random.Range(0, m_HematomaMaterial.Count)]));
		}

		// Determine number of cut joint > 0
		m_IsCut = m_ParentBody == null;

		// check for game settings about arc setting
		m_UseArcHelper = GameManager.instance.meatArcHelper;
		if (m_ArcLineHelper)
		{
			m_ArcLineHelper.gameObject.SetActive(m_UseArcHelper);
			m_ArcLineHelper.showArc = false;
			var startPosition = m_Skeleton?.GetComponentInChildren<Meat>()?.transform ?? transform;
			m_ArcLineHelper.SetArcStart(startPosition);
			onPartCut += (part) => UpdateArcStatus(null, part.AttachedHand);
		}
	}

	private void UpdateArcStatus(Meat meat, object obj)
	{
		// Prevent logic if assigns options are disabled, if part has no arc line, or if part is not cut (yet...)
		if (!m_UseArcHelper || !m_ArcLineHelper || !isCut) return;

		if (obj as Hand)
		{
			m_ArcLineHelper.showArc = true;

			// Display logic of targeted box for the end of the Arc
			if (needARecut && !m_Falled)
			{
				// Part needs a re-cut, the target is the plank
				m_ArcLineHelper.SetArcEnd(GameManager.instance.GetPlank().transform);
			}
			else if (isTrashPart)
			{
				// Part is trash, the target is the trashbox
				m_ArcLineHelper.SetArcEnd(GameManager.instance.GetMeatBox(true).transform);
			}
			else
			{
				// Part is meat, the target is the meatbox
				m_ArcLineHelper.SetArcEnd(GameManager.instance.GetMeatBox(false).transform);
			}
		}
		else
		{
			m_ArcLineHelper.showArc = false;
		}

	}

	public void SetFalled()
	{
		m_Falled = true;
	}

	/// <summary>
	/// Update part status : Part is cut if all its joints are cut
	/// </summary>
	private void UpdatePartStatus(MeatJoint joint)
	{
		for (int i = 0; i < m_Joints.Count; i++)
		{
			if (!m_Joints[i].isCut)
			{
				return;
			}
		}

		m_IsCut = true;

		// detach skeleton
		if (m_Skeleton)
		{
			m_Skeleton.transform.parent = transform;
		}

		// detach self
		transform.parent = GameManager.instance.meatsRoot;

		// regenerate scores (can handle skeleton case)
		GameManager.GetInstance().MeatPartCut(this);

		//trigger event
		onPartCut?.Invoke(this);
		m_OnMeatPartCut?.Invoke();
	}

	/// <summary>
	/// Add a Joint to this part.
	/// </summary>
	public void AddJoint(MeatJoint joint)
	{
		m_Joints.Add(joint);
		joint.onJointCut += UpdatePartStatus;
	}

	public void Destroy()
	{
		if (m_Skeleton)
		{
			Destroy(m_Skeleton.gameObject);
		}
		Destroy(gameObject);
	}

	public void SetPartSide(Side side)
	{
		m_PartSide = side;
	}

	public void RegisterMeat(Meat meat)
	{
		meat.AttachedToHand += SetAttachedHand;
		meat.DetachedFromHand += SetAttachedHand;
		meat.AttachedToHand += UpdateArcStatus;
		meat.DetachedFromHand += UpdateArcStatus;
	}

	private void SetAttachedHand(Meat meat, object obj)
	{
		var hand = obj as Hand;
		m_AttachedHand = hand;
	}

	public void SetParentBody(Body body)
	{
		m_ParentBody = body;
	}

	public void SetHematoma(Material hematomaMaterial)
	{
		m_HasHematoma = true;
		if (m_TargetRenderer)
		{
			var materials = m_TargetRenderer.materials;
			materials[m_MaterialIndex] = hematomaMaterial;
			m_TargetRenderer.materials = materials;
		}
	}

	public Material GetHematomaMaterial()
	{
		return m_TargetRenderer.materials[m_MaterialIndex];
	}
}
