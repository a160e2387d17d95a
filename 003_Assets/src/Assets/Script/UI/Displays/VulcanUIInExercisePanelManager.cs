/*
 * Switches the in-exercise panel between an app logo page and a briefing page, with only one
 * visible at a time. Every enable shows the logo page, and Start takes its sprite from the
 * simulator configuration.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Quarevo.Localization;

public class VulcanUIInExercisePanelManager : MonoBehaviour
{
    // Header
    [Header("App logo page")]
    [SerializeField]
    private GameObject m_AppLogoPage;
    [SerializeField]
    private Image m_AppLogoImage;
    [Header("Briefing page")]
    [SerializeField]
    private GameObject m_BriefingPage;
    [SerializeField]
    private TextMeshProUGUI m_BriefingTMP;

    // Start is called before the first frame update
    void Start()
    {
        m_AppLogoImage.sprite = VulcanUIManager.Instance.GetSimulatorConfiguration().GetProductLogoSprite();
    }

    public void ShowBriefingPage(string pBriefingLocale)
    {
        HideAllPages();
        m_BriefingPage.SetActive(true);
        // pBriefingLocale is a localization key, not the text itself.
        m_BriefingTMP.text = Localization.GetValue(pBriefingLocale);
    }

    public void ShowAppLogoPage()
    {
        HideAllPages();
        m_AppLogoPage.SetActive(true);
    }

    private void HideAllPages()
    {
        m_AppLogoPage.SetActive(false);
        m_BriefingPage.SetActive(false);
    }

    private void OnEnable()
    {
        ShowAppLogoPage();
    }
}
