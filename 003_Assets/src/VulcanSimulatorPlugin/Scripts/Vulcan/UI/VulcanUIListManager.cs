using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Quarevo.Localization;

public abstract class VulcanUIListManager : MonoBehaviour
{
    /// <summary>
    /// The number max of elements to be displayed per page.
    /// </summary>
    public int m_MaxElementsPerPage;
    /// <summary>
    /// The gameObject which will contain every elements buttons.
    /// </summary>
    public GameObject m_List;
    /// <summary>
    /// The game object button to go the the previous page.
    /// </summary>
    public GameObject m_PrevPageButton;
    /// <summary>
    /// The game object button to go the the next page.
    /// </summary>
    public GameObject m_NextPageButton;
    /// <summary>
    /// The text element that will display the number of pages.
    /// </summary>
    public Text m_Count;

    /// <summary>
    /// The current page the user is on.
    /// </summary>
    protected int m_CurrentPage;
    /// <summary>
    /// The total number of pages.
    /// </summary>
    protected int m_PagesCount;

    /// <summary>
    /// Called when the object this script is attached to is active.
    /// Resets content and fetch elements for the first page.
    /// </summary>
    protected virtual void OnEnable()
    {
        CleanUp();
        GetPage(0);
        Localization.TranslateTextComponents();
    }

    /// <summary>
    /// Responds the event of a user's request of a certain page.
    /// Resets content, get elements that belong to the wanted page and updates the page interface (page count and page change button).
    /// </summary>
    /// <param name="pPage">The page number wanted by the user.</param>
    public virtual void GetPage(int pPage)
    {
        CleanUp();
        m_CurrentPage = pPage;
        m_PrevPageButton.GetComponent<Button>().interactable = false;
        m_NextPageButton.GetComponent<Button>().interactable = false;

        StartCoroutine(WaitForFetch());
    }

    /// <summary>
    /// Respond to a user's request of next page.
    /// </summary>
    public void NextPage()
    {
        if (m_NextPageButton.GetComponent<Button>().interactable)
        {
            GetPage(m_CurrentPage + 1);
        }
    }

    /// <summary>
    /// Responds to a user's request of previous page.
    /// </summary>
    public void PrevPage()
    {
        if (m_PrevPageButton.GetComponent<Button>().interactable)
        {
            GetPage(m_CurrentPage - 1);
        }
    }

    private IEnumerator WaitForFetch()
    {
        do
        {
            yield return null;
        }
        while (VulcanUIManager.loading);

        m_PrevPageButton.GetComponent<Button>().interactable = m_CurrentPage != 0;
        m_NextPageButton.GetComponent<Button>().interactable = m_CurrentPage != m_PagesCount - 1;

        UpdateContent();
    }

    /// <summary>
    /// Updates the page count visual.
    /// </summary>
    protected virtual void UpdateContent()
    {
        m_Count.text = (m_CurrentPage + 1).ToString() + "/" + m_PagesCount.ToString();
    }

    /// <summary>
    /// Destroys every elements from the elements list.
    /// </summary>
    protected void CleanUp()
    {
        foreach (Transform child in m_List.transform) Destroy(child.gameObject);
    }
}
