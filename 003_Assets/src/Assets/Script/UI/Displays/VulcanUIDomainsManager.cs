/*
 * Builds a paged list of the trainee's learning path domains and sends a chosen domain to the
 * modules panel. Each enable rebuilds the domain list, clears the view and shows page 0.
 * GetDomains must run first, because UpdateContent reads m_Domains and the page count that it
 * sets. Choosing a domain, by its tile or by the details panel's validate action, passes it to
 * m_ModulesPanel and shows that panel.
 */
using Quarevo.Localization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Vulcan;
using Vulcan.Objects.Pedagogy;
using Vulcan.Utils;
using Logger = Vulcan.Utils.Logger;

public class VulcanUIDomainsManager : VulcanUIListManager
{
    public GameObject m_DomainPrefab;
    public VulcanUIRightPanelDetails m_DetailsPanel;
    public VulcanUIModulesManager m_ModulesPanel;

    // List of Domains the simulator should display
    public List<string> m_AllowedDomains;

    List<Domain> m_Domains = null;

    protected override void OnEnable()
    {
        GetDomains();
        CleanUp();
        GetPage(0);
        VulcanUIManager.Instance.ShowPincodeModal(false);
    }

    private void GetDomains()
    {
        // Each domain is added once, on the first exercise that uses it, and only if no entry
        // already has its id and its tag is listed in m_AllowedDomains.
        m_Domains = new List<Domain>();

        // Get the domains of the learning path
        VulcanManager.LearningPath.exercises.ForEach(exercise => {
            if (!m_Domains.Any(domain => domain.id == exercise.domain.id) && m_AllowedDomains.IndexOf(exercise.domain.tag) != -1)
            {
                m_Domains.Add(exercise.domain);
            }
        });

        // Check if the exercises of the user learning path are compatible with the running simulator
        bool canRunLp = !VulcanManager.LearningPath.exercises.Any(exercise => { return !exercise.tag.Contains(VulcanUIManager.Instance.GetSimulatorConfiguration().GetProductTag()); });
        // canRunLp is true only when every exercise tag contains the simulator's product tag; a
        // mismatch is only logged, and the list is still built.
        if (!canRunLp)
        {
            string msg = "At least one of the learning path exercise is not supported by this simulator";
            Logger.LogError(msg);
            Debug.LogError(msg);
        }

        // With no allowed domain, a modal's OK button logs the trainee out and returns to the
        // classes panel, and m_PagesCount keeps its previous value.
        if (m_Domains.Count == 0)
        {
            VulcanUIManager.Instance.m_Modal.Initialize(Localization.GetValue("LEARNING_PATH_VC_ERROR"));
            VulcanUIManager.Instance.m_Modal.AddCustomActionButton(Localization.GetValue("OK"), () => {
                VulcanUIManager.Instance.LogoutTrainee();
                VulcanUIManager.Instance.showPanel(VulcanUIManager.Instance.m_ClassesPanel);
            });
            return;
        }

        // Compute how many page should exist
        m_PagesCount = Mathf.CeilToInt((float)m_Domains.Count / (float)m_MaxElementsPerPage);
    }

    /// <summary>
    /// Nothing is paged until GetDomains has created m_Domains. For example, 5 domains with 4 per
    /// page gives ceil(1.25) = 2 pages.
    /// </summary>
    public override void GetPage(int pPage)
    {
        if (m_Domains != null)
            base.GetPage(pPage);
    }

    protected override void UpdateContent()
    {
        if (m_Domains.Count == 0)
            return;

        // Each call builds one tile, for the domain at the current page index, and fills the
        // details panel with that same domain.
        Domain lDomain = m_Domains[m_CurrentPage];

        GameObject lDomainComponent = GameObject.Instantiate(m_DomainPrefab, m_List.transform);
        lDomainComponent.name = "Domain#" + lDomain.id;
        lDomainComponent.transform.Find("Text").GetComponent<LocalizationText>().m_Key = lDomain.tag;
        lDomainComponent.transform.Find("MachinePicture").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/Icons/" + lDomain.tag);
        VulcanUIManager.BindButton(lDomainComponent.GetComponent<Button>(), () => {
            OnDomainSelected(lDomain);
        });

        m_DetailsPanel.Initialize(lDomain.tag, lDomain.tag + ".DESC", () => {
            OnDomainSelected(lDomain);
        });

        base.UpdateContent();
    }

    void OnDomainSelected(Domain pSelectedDomain)
    {
        m_ModulesPanel.SetDomain(pSelectedDomain);
        VulcanUIManager.Instance.showPanel(m_ModulesPanel.gameObject);
    }
}
