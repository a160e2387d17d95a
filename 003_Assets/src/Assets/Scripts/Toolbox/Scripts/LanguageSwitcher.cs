/*
 * Keeps a single switcher that records the chosen language, passes it to the localization
 * singleton and re-translates the text components. Each switch method fetches
 * Localization.instance lazily on first use, then sets the language and calls
 * TranslateTextComponents after it.
 */
using UnityEngine;
using Quarevo.Localization;

public class LanguageSwitcher : MonoBehaviour
{
    /// <summary>
    /// French until a switch method is called.
    /// </summary>
    private Language m_CurrentLanguage = Language.fr;
    private Localization m_Localization;

    public Language currentLanguage => m_CurrentLanguage;

    public GameObject m_Panel;

    private static LanguageSwitcher s_Instance;
    public static LanguageSwitcher instance => s_Instance;

    public void SwitchLanguage(Language language)
    {
        if(m_Localization == null)
        {
            m_Localization = Localization.instance;
        }
        m_CurrentLanguage = language;
        m_Localization.SetLanguage(language);
        Localization.TranslateTextComponents();
    }

    public void SwitchToEnglish()
    {
        if (m_Localization == null)
        {
            m_Localization = Localization.instance;
        }
        m_CurrentLanguage = Language.en;
        m_Localization.SetLanguage(m_CurrentLanguage);
        Localization.TranslateTextComponents();
    }

    public void SwitchToFrench()
    {
        if (m_Localization == null)
        {
            m_Localization = Localization.instance;
        }
        m_CurrentLanguage = Language.fr;
        m_Localization.SetLanguage(m_CurrentLanguage);
        Localization.TranslateTextComponents();
    }

    /// <summary>
    /// A second switcher destroys only this component, not its GameObject, and the first one stays
    /// as instance.
    /// </summary>
    private void Awake()
    {
        if(s_Instance == null)
        {
            s_Instance = this;
        }
        else
        {
            Destroy(this);
        }
    }
}
