using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class MeatLink : MonoBehaviour
{
	#region Fields

	/// <summary>
	/// Possibles CutType for a MeatLink.
	/// </summary>
	private enum CutType
	{
		Free,
		AxisConstraint
	};

	/// <summary>
	/// The CutType of this MeatLink.
	/// </summary>
	[SerializeField]
	private CutType m_CutType;

	/// <summary>
	/// D this meat link can be cut from up to down and down to up?.
	/// </summary>
	[SerializeField]
	private bool m_Bidirectionnal;

	/// <summary>
	/// The allowed angle tolerancy between the knive blade and the DownCutDirection;
	/// </summary>
	[SerializeField]
	private float m_DownCutTolerancy = 30.0f;
	/// <summary>
	/// The direction to cut to cause damages on the Knife.
	/// </summary>
	[SerializeField]
	private Vector3 m_DownCutDirection;

	/// <summary>
	/// The radius used to compute which vertices are targeted by this MeatLink.
	/// </summary>
	[SerializeField]
	[Range(0.0f, 1.0f)]
	private float m_InfluenceRadius = 0.00325f;

	/// <summary>
	/// The parent joint of this MeatLink.
	/// </summary>
	[SerializeField]
	private MeatJoint m_ParentJoint;

	/// <summary>
	/// The target mesh renderer to apply the height map dillusion.
	/// </summary>
	[SerializeField]
	private SkinnedMeshRenderer m_TargetMeshRenderer;

	/// <summary>
	/// The material index of the target mesh renderer to apply the height map dillusion.
	/// </summary>
	[SerializeField]
	private int m_MaterialIndex;

	/// <summary>
	/// Determine if this link is enable by default.
	/// </summary>
	[SerializeField]
	private bool m_Enable = true;

	/// <summary>
	/// The material to apply on the cut tip.
	/// </summary>
	[SerializeField]
	private Material m_TipMaterial;

	private SphereCollider m_Collider;

	/// <summary>
	/// The cutTip.
	/// </summary>
	private Transform m_CutTip;

	/// <summary>
	/// A set of all height maps that are already generated.
	/// </summary>
	private static Dictionary<SkinnedMeshRenderer, Texture2D> s_HeightTextures = new Dictionary<SkinnedMeshRenderer, Texture2D>();

	/// <summary>
	/// Store the vertexes targeted by this MeatLink.
	/// </summary>
	private List<int> m_MatchingVertexIndexes = new List<int>();

	/// <summary>
	/// Determine if the targeted height map value is 1.0f to mark it as cut.
	/// </summary>
	[SerializeField]
	private bool m_MarkAsCut;

	private const float __DISPLACEMENT_HEIGHT_VALUE = 1.0f;
	private const float __CUT_SEIL = 0.01f;
	private const int __BRUSH_SIZE = 1;
	private const int __HEIGHTMAP_WIDTH_AND_HEIGHT = 512;

	private Knife m_CuttingKnife;

	#endregion Fields


	#region Properties

	/// <summary>
	/// The height texture of m_TargetMeshRenderer.
	/// </summary>
	private Texture2D heightTexture
	{
		get
		{
			if (s_HeightTextures.ContainsKey(m_TargetMeshRenderer))
				return s_HeightTextures[m_TargetMeshRenderer];

			return null;
		}
		set
		{
			if (!s_HeightTextures.ContainsKey(m_TargetMeshRenderer))
				s_HeightTextures.Add(m_TargetMeshRenderer, value);
			else
				s_HeightTextures[m_TargetMeshRenderer] = value;
		}
	}

	/// <summary>
	/// Is this link is cut.
	/// </summary>
	public bool isCut { get; private set; }

	/// <summary>
	/// Get the event called when this link is cut.
	/// </summary>
	public Action<MeatLink> onLinkCut { get; set; }

	/// <summary>
	/// Get the DownCutDirection.
	/// </summary>
	public Vector3 DownCutDirection
	{
		get { return m_DownCutDirection; }
	}

	#endregion Properties

	#region MonoBehaviour

	/// <summary>
	/// Add this MeatLink to its parent joint.
	/// </summary>
	private void Start()
	{
		//Joint setup
		if (m_ParentJoint)
		{
			m_ParentJoint.AddLink(this);
		}
		else
		{
			Debug.LogWarning(string.Format("[{0}] {1} no parent found", GetType(), gameObject.name));
		}

		//set caches
		m_Collider = GetComponent<SphereCollider>();

		//Compute and cache the vertices to deform
		var vertices = m_TargetMeshRenderer.sharedMesh.vertices;

		float influenceRadiusWithScale = m_InfluenceRadius * Mathf.Max(transform.lossyScale.x, transform.lossyScale.y, transform.lossyScale.z);

		for (int i = 0; i < vertices.Length; i++)
		{
			//transform vertices to be in world space
			if (Vector3.Distance(transform.position, m_TargetMeshRenderer.transform.TransformPoint(vertices[i])) < influenceRadiusWithScale)
			{
				m_MatchingVertexIndexes.Add(i);
			}
		}

		//create the tip to display the wanted down cut direction
		{
			m_CutTip = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
			Destroy(m_CutTip.GetComponent<Collider>());
			m_CutTip.name = "CutTip - " + name;
			m_CutTip.parent = transform;
			m_CutTip.localPosition = Vector3.zero;
			m_CutTip.localScale = new Vector3(0.005f / transform.lossyScale.x, 0.005f / transform.lossyScale.y, 0.005f / transform.lossyScale.z);
			m_CutTip.rotation = transform.rotation * Quaternion.LookRotation(DownCutDirection);
			m_CutTip.GetComponent<Renderer>().material = m_TipMaterial;
		}

		// deactivate cut tip is link is disable
		SetEnable(m_Enable);

		//create height texture for mesh renderer
		if (heightTexture == null)
		{
			//make material made for height texture
			var materials = m_TargetMeshRenderer.sharedMaterials;
			materials[m_MaterialIndex] = new Material(materials[m_MaterialIndex]);
			m_TargetMeshRenderer.sharedMaterials = materials;

			heightTexture = new Texture2D(__HEIGHTMAP_WIDTH_AND_HEIGHT, __HEIGHTMAP_WIDTH_AND_HEIGHT);
			heightTexture.SetPixels(new Color[heightTexture.width * heightTexture.height]);
			heightTexture.Apply();
			materials[m_MaterialIndex].SetTexture("_ParallaxMap", heightTexture);
		}

		//mark directly as cut for debug reason
		if (m_MarkAsCut)
		{
			ApplyCut();
			SetEnable(false);
		}
	}

	private void OnDrawGizmosSelected()
	{
		//Influence radius
		Gizmos.DrawWireSphere(transform.position, m_InfluenceRadius);
	}

	#endregion MonoBehaviour

	#region Private Methods

	/// <summary>
	/// Get DeltaAngle_DownCutDirection_TransformForward as 0.0f to 1.0f.
	/// 1.0f means the knife blade is facing in the same direction as this link down cut direction meaning a perfect cut.
	/// </summary>
	private float GetDeltaAngle(Knife knife, ContactPoint contact)
	{
		float deltaAngle;
		switch (m_CutType)
		{
			case CutType.Free:
				deltaAngle = Vector3.Angle((transform.position - contact.point).normalized, -knife.transform.forward);
				break;
			case CutType.AxisConstraint:
				deltaAngle = Vector3.Angle(-knife.transform.up, transform.TransformDirection(DownCutDirection));
				break;
			default:
				throw new InvalidEnumArgumentException();
		}

		if (m_Bidirectionnal)
		{
			deltaAngle = Mathf.Min(deltaAngle, Mathf.Abs(deltaAngle - 180.0f));
		}

		return (1.0f - Mathf.Clamp(deltaAngle, 0.0f, m_DownCutTolerancy) / m_DownCutTolerancy);
	}

	/// <summary>
	/// Execute cut result logic.
	/// </summary>
	protected void ApplyCut()
	{
		for (int i = 0; i < m_MatchingVertexIndexes.Count; i++)
		{
			var uv = m_TargetMeshRenderer.sharedMesh.uv[m_MatchingVertexIndexes[i]];
			var uvX = (int)(uv.x * heightTexture.width);
			var uvY = (int)(uv.y * heightTexture.height);

			for (int u = 0; u < __BRUSH_SIZE; u++)
			{
				int x = uvX + u;

				if (x > 0 && x < heightTexture.width)
				{
					for (int v = 0; v < __BRUSH_SIZE; v++)
					{
						int y = uvY + v;

						if (y > 0 && y < heightTexture.height)
						{
							if (heightTexture.GetPixel(x, y).r < __DISPLACEMENT_HEIGHT_VALUE)
								heightTexture.SetPixel(x, y, Color.white * __DISPLACEMENT_HEIGHT_VALUE);
						}
					}
				}
			}
		}
		heightTexture.Apply();
		isCut = true;
	}

	#endregion Private Methods

	#region Public Methods

	/// <summary>
	/// Apply height map displacement on mesh associated to this link.
	/// Determine the difference of angle between this link down cut direction and chef knife blade direction.
	/// Apply the height map displacement by vertex using the vertex uv associated.
	/// Trigger cut event is a cut is really made.
	/// When cut is made, disable physics after n frames and reactivate them.
	/// </summary>
	public void Cut(Knife knife, ContactPoint contact)
	{
		if (isCut) return;

		m_CuttingKnife = knife;

		float deltaAngle = GetDeltaAngle(knife, contact);

		if (deltaAngle >= __CUT_SEIL)
		{
			ApplyCut();
		}

		if (isCut)
		{
			GameManager.instance.StartTimers();
			onLinkCut?.Invoke(this);
			SetEnable(false);
		}
	}

	public void SetEnable(bool state)
	{
		if (state && isCut) return;

		m_Enable = state;
		m_CutTip?.gameObject.SetActive(state);
		if (m_Collider)
			m_Collider.enabled = state;
	}
	#endregion Public Methods

	public Knife GetCuttingKnife() => m_CuttingKnife;
}
