/*
 * Details panel showing a title and a description as localization keys, with a validate button.
 * Initialize activates the panel when needed, sets both keys and makes the button call the
 * caller's delegate. ResetContent blanks both keys.
 */
using UnityEngine;
using UnityEngine.UI;
using Localization = Quarevo.Localization.Localization;

public class VulcanUIRightPanelDetails : MonoBehaviour
{
    public LocalizationText m_Title;
    public LocalizationText m_Description;
    public Button m_ValidateButton;
        
    // Use this for initialization
    private void OnEnable()
    {
        // Translates the text components each time the panel is shown.
        Localization.TranslateTextComponents();
    }

    public delegate void OnValidateButtonClickDelegate();
    public void Initialize(string title, string description, OnValidateButtonClickDelegate pDelegate)
    {
        if(!gameObject.activeSelf)
            SetActive(true);

        m_Title.m_Key = title;
        m_Description.m_Key = description;
        // The validate button calls the delegate passed to the latest Initialize.
        VulcanUIManager.BindButton(m_ValidateButton, delegate()
        {
            pDelegate();
        }, true);

    }


    public void ResetContent()
    {
        // Sets the keys to a single space rather than clearing them.
        m_Title.m_Key = " ";
        m_Description.m_Key = " ";
    }

    public void SetActive(bool status)
    {
        gameObject.SetActive(status);
    }

    public void ShowValidateButton(bool pState)
    {
        m_ValidateButton.gameObject.SetActive(pState);
    }
}
