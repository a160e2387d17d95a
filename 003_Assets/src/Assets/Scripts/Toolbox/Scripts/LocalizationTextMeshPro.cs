/*
 * TextMeshPro counterpart of LocalizationText: writes the localized value of m_Key into a
 * TextMeshProUGUI at Start, through SetText, and from Update whenever m_Key does not equal
 * m_Check.
 */
using UnityEngine;
using TMPro;
using Quarevo.Localization;

public class LocalizationTextMeshPro : ALocalizationText
{
    public string m_Key;
    TextMeshProUGUI m_Text;

    string m_Check;

    void Start()
    {
        m_Text = GetComponent<TextMeshProUGUI>();
        if (m_Text != null)
        {
            m_Text.SetText(Localization.GetValue(m_Key));
        }
    }

    public override void SetText()
    {
        if (m_Text != null)
        {
            m_Text.SetText(Localization.GetValue(m_Key));
        }
    }

    void Update()
    {
        if(!m_Key.Equals(m_Check))
        {
            SetText();
        }
    }
}
