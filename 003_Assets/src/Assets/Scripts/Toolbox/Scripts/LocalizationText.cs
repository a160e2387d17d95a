/*
 * Sets a UI Text to the localized value of its key at Start, and again through SetText whenever
 * the key changes; the abstract base exposes SetText so other code can trigger a refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using Quarevo.Localization;

public abstract class ALocalizationText : MonoBehaviour
{
    public abstract void SetText();
}

public class LocalizationText : ALocalizationText
{
    public string m_Key;
    Text m_Text;

    string m_Check;

    void Start()
    {
        m_Text = GetComponent<Text>();
        if (m_Text != null && m_Key != null)
        {
            m_Text.text = Localization.GetValue(m_Key);
        }
    }

    public override void SetText()
    {
        if (m_Text != null && m_Key != null)
        {
            m_Text.text = Localization.GetValue(m_Key);
        }
    }

    void Update()
    {
        // m_Check starts null, so the first Update reapplies the text once even if Start already
        // set it.
        if (m_Key != null && !m_Key.Equals(m_Check))
        {
            SetText();
            m_Check = m_Key;
        }
    }
}
