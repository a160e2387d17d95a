using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Box : MonoBehaviour
{
	/// <summary>
    /// Determine if this box is a trash box for non edibles parts
    /// </summary>
	[SerializeField]
	private bool m_TrashBox;

	[SerializeField]
	private Material m_HighlightMaterialForWrongMeats;

	/// <summary>
    /// Store the registered parts within this box
    /// </summary>
	private List<MeatPart> m_Meats = new List<MeatPart>();

	/// <summary>
	/// Store all meat into this box
	/// </summary>
	private HashSet<MeatPart> m_MeatsHistory = new HashSet<MeatPart>();

	/// <summary>
    /// Store the count of cutted parts, which are not what they're supposed to be.
    /// </summary>
	private int m_Fail;

	/// <summary>
	/// Store the count of cutted parts, which are what they're suppsed to be.
	/// </summary>
	private int m_Success;

	/// <summary>
    /// Event called when a MeatPart enters into this box.
    /// </summary>
	public event Action<MeatPart> onMeatEnter;

	/// <summary>
	/// Event called when a MeatPart exits this box.
	/// </summary>
	public event Action<MeatPart> onMeatExit;

	/// <summary>
	/// Event called when a MeatPart need to be add to the success pool
	/// </summary>
	public event Action<MeatPart> onSuccessMeatAdd;

	/// <summary>
	/// Event called when a MeatPart need to be add to the failure pool
	/// </summary>
	public event Action<MeatPart> onFailMeatAdd;

    /// <summary>
    /// Getter of private field m_Fail
    /// </summary>
    public int fail => m_Fail;

    /// <summary>
    /// Getter of private field m_Success
    /// </summary>
    public int success => m_Success;

	private void Start()
	{
		GameManager.GetInstance().SetMeatBox(m_TrashBox, this);
	}

	private void OnTriggerEnter(Collider other)
	{
		var meatPart = other.attachedRigidbody.GetComponent<Meat>()?.parentMeat;
		if (meatPart)
		{
			meatPart.isInBox = true;

			GameManager.instance.RefreshNextPart();

			if (!m_Meats.Contains(meatPart))
			{
				if (!meatPart.isCut) return;

				var isTrashPart = meatPart.isTrashPart;

				if (!m_MeatsHistory.Contains(meatPart))
				{
					if (m_TrashBox == isTrashPart)
					{
						m_Success++;
						onSuccessMeatAdd?.Invoke(meatPart);
					}
					else
					{
						m_Fail++;
						onFailMeatAdd?.Invoke(meatPart);
					}

					m_MeatsHistory.Add(meatPart);
				}

				m_Meats.Add(meatPart);
				onMeatEnter?.Invoke(meatPart);
			}
		}
	}

	private void OnTriggerExit(Collider other)
	{
		var meatPart = other.attachedRigidbody.GetComponent<Meat>()?.parentMeat;
		if (meatPart)
		{
			meatPart.isInBox = false;
			GameManager.instance.RefreshNextPart();
			if (m_Meats.Contains(meatPart))
			{
				m_Meats.Remove(meatPart);
				onMeatExit?.Invoke(meatPart);
			}
		}
	}

    /// <summary>
    /// Returns the count of the sucessfully cut parts.
    /// </summary>
	[Obsolete]
	public int GetSucceedMeatCount()
	{
		return m_Meats.FindAll(p => p.isTrashPart == m_TrashBox).Count;
	}

    /// <summary>
    /// Returns the count of the cut parts, successful or not.
    /// </summary>
	public int GetMeatCount()
	{
		return m_Meats.Count;
	}

    /// <summary>
    /// Returns the percentage of sucessfully cut parts out of all the cut parts.
    /// </summary>
	[Obsolete]
	public float GetPercentageSuccess()
	{
		return GetMeatCount() == 0 ? 100 : GetSucceedMeatCount() * 100f / GetMeatCount();
	}

    /// <summary>
    /// Reset all the component values to their initial values.
    /// </summary>
	public void Clear()
	{
		m_Fail = 0;
		m_Success = 0;
		m_Meats.Clear();
		m_MeatsHistory.Clear();
	}

    /// <summary>
    /// Highlight meats that are in the wrong boxes
    /// </summary>
	public void HighlightWrongMeats()
	{
		
		var fails = m_Meats.FindAll(p => p.isTrashPart != m_TrashBox);
		foreach (var part in fails)
		{
			CreateHighlightRenderers(part.gameObject);
		}
	}

	private void CreateHighlightRenderers(GameObject source)
	{
		
		SkinnedMeshRenderer[] foundSkinned = source.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		GameObject highlight = new GameObject("Highlighter");
		SkinnedMeshRenderer[] newSkinned = new SkinnedMeshRenderer[foundSkinned.Length];
		for (int i = 0; i < foundSkinned.Length; i++)
		{
			SkinnedMeshRenderer foundSkin = foundSkinned[i];
			if (foundSkin.gameObject.activeInHierarchy)
			{
				SkinnedMeshRenderer newSkin = new GameObject("SkinnedHolder") {transform = {parent = highlight.transform}}.AddComponent < SkinnedMeshRenderer>();
				Material[] sharedMaterials = new Material[foundSkin.sharedMaterials.Length];
				for (int j = 0; j < sharedMaterials.Length; j++) sharedMaterials[j] = m_HighlightMaterialForWrongMeats;
				newSkin.sharedMaterials = sharedMaterials;
				newSkin.sharedMesh = foundSkin.sharedMesh;
				newSkin.rootBone = foundSkin.rootBone;
				newSkin.updateWhenOffscreen = foundSkin.updateWhenOffscreen;
				newSkin.bones = foundSkin.bones;
				newSkinned[i] = newSkin;
			}
		}
		MeshFilter[] foundMesh = source.GetComponentsInChildren<MeshFilter>(true);
		MeshRenderer[] sourceRenderer = new MeshRenderer[foundMesh.Length];
		MeshRenderer[] highlightRenderer = new MeshRenderer[foundMesh.Length];
		for (int i = 0; i < foundMesh.Length; i++)
		{
			MeshFilter foundFilter = foundMesh[i];
			MeshRenderer foundRenderer = foundFilter.GetComponent<MeshRenderer>();
			if (foundFilter == null || foundRenderer == null || !foundRenderer.enabled || !foundRenderer.gameObject.activeInHierarchy) continue;
			// The holder takes its source's place relative to the part, where the highlight goes at the end
			GameObject rendField = new GameObject("FilterHolder") {transform = {parent = foundFilter.transform, localPosition = Vector3.zero, localRotation = Quaternion.identity, localScale = Vector3.one}};
			rendField.transform.SetParent(source.transform);
			rendField.transform.SetParent(highlight.transform, false);
			rendField.AddComponent < MeshFilter>().sharedMesh = foundFilter.sharedMesh;
			MeshRenderer rendFieldR = rendField.AddComponent < MeshRenderer>();
			Material[] sharedMaterials = new Material[foundRenderer.sharedMaterials.Length];
			for (int j = 0; j < sharedMaterials.Length; j++) sharedMaterials[j] = m_HighlightMaterialForWrongMeats;
			rendFieldR.sharedMaterials = sharedMaterials;
			highlightRenderer[i] = rendFieldR;
			sourceRenderer[i] = foundRenderer;
		}
		highlight.transform.parent = source.transform;
		highlight.transform.localPosition = Vector3.zero;
		highlight.transform.localRotation = Quaternion.identity;
		highlight.transform.localScale = Vector3.one;
	}
}
