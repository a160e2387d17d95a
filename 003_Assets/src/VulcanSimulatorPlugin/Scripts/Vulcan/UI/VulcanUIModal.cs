/*
 * Shows a message popup. Initialize must come first: it activates the modal, sets the text and
 * clears old buttons. Each added button closes the modal when clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class VulcanUIModal : MonoBehaviour
{
    public Text m_Text;
    public GameObject m_ButtonsDiv;
    public GameObject m_ButtonPrefab;

    public delegate void OnClickHandlerDelegate();

    public void Initialize(string pText)
    {
        gameObject.SetActive(true);
        m_Text.text = pText;
        // Destroy is deferred to the end of the frame, so old buttons linger until then.
        foreach (Transform child in m_ButtonsDiv.transform) Destroy(child.gameObject);
    }

    public void AddCloseModalButton(string pText)
    {
        GameObject button = Instantiate(m_ButtonPrefab, m_ButtonsDiv.transform);
        button.transform.Find("Text").GetComponent<Text>().text = pText;
        VulcanUIManager.BindButton(button.GetComponent<Button>(), delegate { gameObject.SetActive(false); }, true);
    }

    public void AddCustomActionButton(string pText, OnClickHandlerDelegate pHandler)
    {
        GameObject button = Instantiate(m_ButtonPrefab, m_ButtonsDiv.transform);
        button.transform.Find("Text").GetComponent<Text>().text = pText;
        // The handler runs first; if it throws, the modal stays open.
        VulcanUIManager.BindButton(button.GetComponent<Button>(), delegate {
            pHandler();
            gameObject.SetActive(false);
        }, true);
    }
}
