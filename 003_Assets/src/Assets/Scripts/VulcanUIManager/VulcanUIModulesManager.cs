/*
 * Builds the paged list of modules from the learning path's exercises and lets the user pick one.
 * Exercises are grouped into modules by the first two dot-separated parts of their tags,
 * optionally limited to one domain. OnEnable rebuilds the modules and resets the details panel and
 * selection, then asks the base list manager for page 0. UpdateContent creates one prefab instance
 * per module on the current page. A first click on a module highlights it and fills the details
 * panel; a second click on the same module, or the panel's validate button, hands the module to
 * the exercises panel and shows that panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Vulcan;
using Vulcan.Utils;
using static VulcanUIManager;
using Localization = Quarevo.Localization.Localization;

public class VulcanUIModulesManager : VulcanUIListManager
{
    /// <summary>
    /// Exercise tags are matched as three dot-separated parts. Groups 1 and 2 form the module tag,
    /// so "X.Y.Z" belongs to module "X.Y". A tag that does not match leaves the groups empty, so
    /// that exercise lands in a module tagged ".".
    /// </summary>
    public static readonly Regex EXERCISE_REGEXP = new(@"^([a-zA-Z0-9 -_]+)\.([a-zA-Z0-9 -_]+)\.([a-zA-Z0-9 -_]+)$");

    public GameObject m_ModulePrefab;

    public VulcanUIRightPanelDetails m_DetailsPanel;

    public VulcanUIExercisesManager m_ExercisesPanel;

    /// <summary>
    /// A null domain means no filter, so every exercise of the learning path is grouped.
    /// </summary>
    private Vulcan.Objects.Pedagogy.Domain m_Domain = null;
    /// <summary>
    /// Stays null until the first OnEnable, which is why GetPage checks it before paging.
    /// </summary>
    private List<Vulcan.Objects.Pedagogy.Module> m_Modules;
    /// <summary>
    /// Instance of the highlighted module, compared by name to tell a second click from a new
    /// selection.
    /// </summary>
    private GameObject m_SelectedModuleGO;

    protected override void OnEnable()
    {
        // Modules and the page count must exist before GetPage runs further down.
        GetModules();

        m_DetailsPanel.SetActive(true);
        m_DetailsPanel.ResetContent();
        // Clearing the selection makes the next click select a module rather than confirm one.
        m_SelectedModuleGO = null;

        CleanUp();
        GetPage(0);

        // Runs after the text keys are assigned so the new entries get translated.
        Localization.TranslateTextComponents();
    }
    private void GetModules()
    {
        m_Modules = new List<Vulcan.Objects.Pedagogy.Module>();

        // Modules are created the first time their tag is seen and then collect every later
        // exercise with the same two-part prefix.
        VulcanManager.LearningPath.exercises.FindAll(exercise => m_Domain == null || exercise.domain.id == m_Domain.id).ForEach(exercise =>
        {
            Match exerciseMatch = EXERCISE_REGEXP.Match(exercise.tag);
            var lModuleTag = exerciseMatch.Groups[1] + "." + exerciseMatch.Groups[2];
            if(!m_Modules.Any(module => module.tag == lModuleTag))
            {
                m_Modules.Add(new Vulcan.Objects.Pedagogy.Module(lModuleTag));
            }
            // The module was added just above if it was missing, so Find always returns it here.
            m_Modules.Find(module => module.tag == lModuleTag).exercises.Add(exercise);
        });

        // Sorting by tag keeps the module order on each page stable, whatever order the exercises
        // arrive in.
        m_Modules = m_Modules.OrderBy(module => module.tag).ToList();

        // Unsupported exercises are only logged; they are still grouped into modules above.
        if(VulcanManager.LearningPath.exercises.Any(exercise => !exercise.tag.Contains(VulcanUIManager.Instance.GetSimulatorConfiguration().GetProductTag())))
        {
            StringBuilder lErrorBuilder = new StringBuilder();
            lErrorBuilder.AppendLine("At least one of the learning path exercise is not supported by this simulator :");

            VulcanManager.LearningPath.exercises.FindAll(p => !p.tag.Contains(VulcanManager.PRODUCT_TAG)).ForEach(foundExercise =>
                lErrorBuilder.AppendLine(foundExercise.tag)
            );

            Vulcan.Utils.Logger.LogError(lErrorBuilder.ToString());
            Debug.LogError(lErrorBuilder.ToString());
        }

        // With nothing to show, the modal's OK button logs the trainee out and returns to the
        // classes panel. The page count is left unchanged in this case.
        if(m_Modules.Count == 0)
        {
            VulcanUIManager.Instance.m_Modal.Initialize(Localization.GetValue("LEARNING_PATH_VC_ERROR"));
            VulcanUIManager.Instance.m_Modal.AddCustomActionButton(Localization.GetValue("OK"), delegate () {
                VulcanUIManager.Instance.LogoutTrainee();
                VulcanUIManager.Instance.showPanel(VulcanUIManager.Instance.m_ClassesPanel);
                });
        }
        else
        {
            // For example, 7 modules with 3 per page gives ceil(2.33) = 3 pages.
            m_PagesCount = Mathf.CeilToInt((float)m_Modules.Count / m_MaxElementsPerPage);
        }
    }

    public override void GetPage(int pPage)
    {
        // Ignores page requests made before the modules have ever been built.
        if(m_Modules != null)
        {
            base.GetPage(pPage);
        }
    }
    protected override void UpdateContent()
    {
        // Page 2 with 3 per page covers indices 6 to 8, and the loop stops early at the end of the
        // list.
        int i = m_CurrentPage * m_MaxElementsPerPage;
        for(; i < m_CurrentPage * m_MaxElementsPerPage + m_MaxElementsPerPage && i < m_Modules.Count; ++i)
        {
            Vulcan.Objects.Pedagogy.Module lModule = m_Modules[i];
            GameObject lInstance = Instantiate(m_ModulePrefab,m_List.transform);
            lInstance.name = "Module#" + lModule.tag;
            // The module tag is used directly as the localization key of the label.
            lInstance.transform.Find("Text").GetComponent<LocalizationText>().m_Key = lModule.tag;

            // The prefab's default picture stays when the configuration has no sprite for this
            // tag.
            if(VulcanUIManager.Instance.GetSimulatorConfiguration().GetSpriteFromModuleVulcanTag(lModule.tag) != null)
            {
                lInstance.transform.Find("ModulePicture").GetComponent<Image>().sprite = VulcanUIManager.Instance.GetSimulatorConfiguration().GetSpriteFromModuleVulcanTag(lModule.tag);
            }

            // lModule and lInstance are declared inside the loop, so each button's delegate keeps
            // its own module.
            BindButton(lInstance.GetComponent<Button>(),
                delegate()
                {
                    OnModuleSelected(lModule, lInstance);
                });
        }
        base.UpdateContent();
    }

    private void OnModuleSelected(Vulcan.Objects.Pedagogy.Module pSelectedModule, GameObject pSelectedModuleGO)
    {
        // The comparison uses the instance name, set as "Module#" plus the tag in UpdateContent.
        if(m_SelectedModuleGO != null)
        {
            if(m_SelectedModuleGO.name == "Module#" + pSelectedModule.tag)
            {
                OnConfirmModule(pSelectedModule);
                return;
            }
            else
            {
                // Removes the highlight from the previous module before the new one is selected.
                SetSelectedModuleHighlight(false);
            }
        }

        m_SelectedModuleGO = pSelectedModuleGO;
        SetSelectedModuleHighlight(true);

        // The description key is the module tag followed by ".DESC".
        m_DetailsPanel.Initialize(pSelectedModule.tag, pSelectedModule.tag + ".DESC", new VulcanUIRightPanelDetails.OnValidateButtonClickDelegate(() => { OnConfirmModule(pSelectedModule); }));
    }

    private void OnConfirmModule(Vulcan.Objects.Pedagogy.Module pSelectedModule)
    {
        // Sets the module before showing the panel so the module is in place when the panel
        // appears.
        m_ExercisesPanel.SetModule(pSelectedModule);
        VulcanUIManager.Instance.showPanel(m_ExercisesPanel.gameObject);
    }

    private void SetSelectedModuleHighlight(bool status)
    {
        // Requires the module prefab to have a child named "Background".
        m_SelectedModuleGO.transform.Find("Background").gameObject.SetActive(status);
    }

    /// <summary>
    /// Only read by GetModules, so a new domain takes effect at the next OnEnable.
    /// </summary>
    public void SetDomain(Vulcan.Objects.Pedagogy.Domain pDomain)
    {
        m_Domain = pDomain;
    }
}
