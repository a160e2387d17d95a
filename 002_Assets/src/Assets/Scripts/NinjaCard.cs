/*
 * Serializable reward card: a key that looks up a localized title and, with "_DESC" appended, a
 * description, plus a sprite and reward audio clips.
 */
using Quarevo.Localization;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class NinjaCard
{
	public string key
	{
		get { return m_Key; }
	}

	public string title
	{
		get { return Localization.GetValue(key); }
	}

	public string desc
	{
		get { return Localization.GetValue(key + "_DESC"); }
	}

	public Sprite sprite
	{
		get { return m_Sprite; }
	}

	[SerializeField]
	private string m_Key = null;

	[SerializeField]
	private Sprite m_Sprite = null;

	[SerializeField]
	public List<AudioClip> m_RewardClips = new List<AudioClip>();

}
