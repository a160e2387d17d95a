using Quarevo.Localization;
using UnityEngine;
using UnityEngine.UI;
using Vulcan;

public class VulcanUIAnchor : MonoBehaviour
{
    public Text m_Text;

    public LocalizationText m_TextKey;

    public Text m_UpperText;

    public LocalizationText m_UpperTextKey;

    public Image m_Icon;

    public Image m_Border;

    public GameObject m_Line;

    private readonly Color c_DisabledColor = new Color32(96, 96, 96, 255);

    // Start is called before the first frame update
    public void Start()
    {
        m_UpperTextKey.m_Key = m_UpperText.text;
        m_UpperText.text = Localization.GetValue(m_UpperText.text);
    }

    public void SetActive(bool status)
    {
        m_Text.color = status ? new Color(1f, 1f, 1f, 1f) : new Color(1f, 1f, 1f, 0.5f);
        m_Icon.color = status ? VulcanUIManager.Instance.m_VulcanUIColor : c_DisabledColor;
        m_Border.gameObject.SetActive(status);
    }

    /// <summary>
    /// Set the button text.
    /// It also hides the second text if reset is true.
    /// </summary>
    /// <param name="text">Text to set</param>
    /// <param name="reset">Does the text need to be reseted ?</param>
    public void SetText(string text, bool reset = false)
    {
        m_Text.text = text;
        m_TextKey.m_Key = text;
        m_UpperText.gameObject.SetActive(!reset);
    }

    public void SetLineHeight(float pHeight)
    {
        float lWidth = m_Line.GetComponent<RectTransform>().rect.width;

        m_Line.GetComponent<RectTransform>().sizeDelta = new Vector2(lWidth, pHeight);
    }
}
