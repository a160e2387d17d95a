using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the job card won in a Ninja mission: its title, description and picture.
/// </summary>
public class RewardCanvas : MonoBehaviour
{
	[SerializeField]
	private Text m_Title = null;
	[SerializeField]
	private Text m_Description = null;
	[SerializeField]
	private Image m_Picture = null;

	public void SetCard(NinjaCard card)
	{
		m_Title.text = card.title;
		m_Description.text = card.desc;
		m_Picture.sprite = card.sprite;
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
