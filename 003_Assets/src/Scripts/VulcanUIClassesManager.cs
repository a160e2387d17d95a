/*
 * A paged list of classes. GetPage requests one page of classes from VulcanManager and computes
 * the page count when the reply arrives. UpdateContent builds one button per class, or shows a
 * refresh modal when there are none. Selecting a class hands it to the users manager and shows
 * that panel.
 */
using Quarevo.Localization;
using UnityEngine;
using UnityEngine.UI;
using Vulcan;
using Vulcan.Objects;
using Vulcan.Objects.User;

public class VulcanUIClassesManager : VulcanUIListManager
{
    //Classes
    public GameObject m_ClassPrefab;
    /// <summary>
    /// Receives the selected class before its panel is shown.
    /// </summary>
    public VulcanUIUsersManager m_UsersManager;

    public VulcanUIRightPanelDetails m_DetailsPanel;

    /// <summary>
    /// The request offset is pPage × m_MaxElementsPerPage. For example, page 2 with 10 per page
    /// asks for 10 classes starting at 20.
    /// </summary>
    public override void GetPage(int pPage)
    {
        VulcanUIManager.loading = true;
        VulcanManager.GetClassesList(pPage * m_MaxElementsPerPage, m_MaxElementsPerPage, () =>
        {
            VulcanUIManager.loading = false;
            // The page count rounds up. With 45 classes and 20 per page, 45 / 20 = 2.25, which
            // gives 3 pages. A null class list gives 0.
            m_PagesCount = VulcanManager.Classes != null ? Mathf.CeilToInt((float)VulcanManager.Classes.size / m_MaxElementsPerPage) : 0;
        });
        // base.GetPage runs right after the request is issued, not from the callback.
        base.GetPage(pPage);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Hides the details panel every time the list is enabled, after the base setup.
        m_DetailsPanel.SetActive(false);
    }

    protected override void UpdateContent()
    {
        if (VulcanManager.Classes != null && VulcanManager.Classes.List.Count != 0)
        {
            for (int i = 0; i < VulcanManager.Classes.List.Count; i++)
            {
                // Copied into a loop-local variable, so each button's lambda captures its own
                // class.
                Class lClass = VulcanManager.Classes.List[i];

                /// Create a new class
                var c = Instantiate(m_ClassPrefab, m_List.transform);

                /// Name the class
                c.name = "Class#" + lClass.id;

                /// Show the name of the class
                c.transform.Find("Text").GetComponent<Text>().text = lClass.name;

                // Each button passes its captured class to OnClassSelected.
                VulcanUIManager.BindButton(c.GetComponent<Button>(), () => OnClassSelected(lClass), false);
            }

            // Reached only when classes exist. The empty branch shows the modal instead.
            base.UpdateContent();
        }
        else
        {
            VulcanUIManager.Instance.m_Modal.Initialize(Localization.GetValue("NO_CLASSES_MSG"));
            // Refresh reloads page 0, which triggers a new request.
            VulcanUIManager.Instance.m_Modal.AddCustomActionButton(Localization.GetValue("REFRESH"), () => { GetPage(0); });
        }
    }

    private void OnClassSelected(Class pSelectedClass)
    {
        // The class is set before the panel is shown, so the users panel opens with the chosen
        // class.
        m_UsersManager.SetClass(pSelectedClass);
        VulcanUIManager.Instance.showPanel(m_UsersManager.gameObject);
    }
}
