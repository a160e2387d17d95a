/*
 * Shows a module's exercises as a paged list of tiles and sends a confirmed exercise to the levels
 * panel. SetModule must be called before the panel is enabled. OnEnable then rebuilds the
 * de-duplicated exercise list, derives the page count from it, resets the details panel and the
 * selection, and shows page 0. Clicking a tile highlights it and fills the details panel. Clicking
 * the same tile again, or using the details panel's validate action, confirms it.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Vulcan;
using Vulcan.Objects.Pedagogy;
using Vulcan.Utils;
using Quarevo.Localization;

public class VulcanUIExercisesManager : VulcanUIListManager
{
    public GameObject                   m_ExercisePrefab;

    public VulcanUILevelsManager        m_LevelsManager;
    public VulcanUIRightPanelDetails    m_DetailsPanel;
    public Button                       m_RetryButton;
    public Button                       m_ContinueButton;

    Module                              m_Module;

    VulcanUIExercise                    m_SelectedExercise = null;

    List<Exercise>                      m_ExercisesListWithoutDuplicates;

    protected override void OnEnable()
    {
        // GetExercisesCount also rebuilds m_ExercisesListWithoutDuplicates, which UpdateContent
        // reads, so it must run before GetPage.
        m_PagesCount = (int) Mathf.Ceil((float) GetExercisesCount() / (float) m_MaxElementsPerPage);
        m_DetailsPanel.SetActive(true);
        m_DetailsPanel.ResetContent();
        m_SelectedExercise = null;
        CleanUp();
        GetPage(0);
        Localization.TranslateTextComponents();
    }

    private int GetExercisesCount()
    {
        m_ExercisesListWithoutDuplicates = new List<Exercise>();
        if (m_Module == null)
            return 0;

        foreach (Exercise exercise in m_Module.exercises)
        {
            // An exercise counts as a duplicate when its tag and name joined together equal those
            // of an earlier one; the first occurrence is kept.
            if (m_ExercisesListWithoutDuplicates.Find(ex => ex.tag + ex.name == exercise.tag + exercise.name) == null)
                m_ExercisesListWithoutDuplicates.Add(exercise);
        }

        return m_ExercisesListWithoutDuplicates.Count;
    }

    public override void GetPage(int pPage)
    {
        if (m_Module != null)
            base.GetPage(pPage);
    }

    protected override void UpdateContent()
    {
        // For example, page 1 with 4 per page covers indices 4 to 7, stopping early at the end of
        // the list.
        for (int i = m_CurrentPage * m_MaxElementsPerPage; i < m_CurrentPage * m_MaxElementsPerPage + m_MaxElementsPerPage && i < m_ExercisesListWithoutDuplicates.Count; ++i)
        {
            Exercise lExercise = m_ExercisesListWithoutDuplicates[i];
            // A tile is not created again if one with this name already exists under the list.
            if (m_List.transform.Find("Exercise#" + lExercise.tag + "#" + lExercise.name) != null)
                continue;

            GameObject lExComponent = GameObject.Instantiate(m_ExercisePrefab, m_List.transform);
            VulcanUIExercise lExScript = lExComponent.GetComponent<VulcanUIExercise>();
            lExScript.SetExercise(lExercise);
            // Exercises the trainee has no right to are still listed, but their tile is disabled.
            if (!VulcanManager.HasRight(lExercise))
            {
                lExScript.SetInteractable(false);
            }
            VulcanUIManager.BindButton(lExComponent.GetComponent<Button>(), () => {
                OnExerciseSelected(lExercise, lExScript);
            });
        }

        base.UpdateContent();
    }

    void OnExerciseSelected(Exercise pEx, VulcanUIExercise pExComponent)
    {
        if (m_SelectedExercise != null)
        {
            // Tiles are matched by the name SetExercise gives them, so clicking the highlighted
            // tile again confirms it instead of reselecting it.
            if (m_SelectedExercise.gameObject.name == "Exercise#" + pEx.tag + "#" + pEx.name )
            {
                OnConfirmExercise(pEx);
                return;
            }
            else
                m_SelectedExercise.SetHighlight(false);
        }

        m_SelectedExercise = pExComponent;
        m_SelectedExercise.SetHighlight(true);

        Debug.Log(pEx.type);
        m_DetailsPanel.Initialize((pEx.type == ExerciseTypeEnum.Dpe) ? pEx.tag : pEx.name, pEx.tag + ".DESC", () => {
            OnConfirmExercise(pEx);
        });
    }

    void OnConfirmExercise(Exercise pEx)
    {
        if (VulcanManager.HasRight(pEx))
        {
            m_LevelsManager.SetLevels(pEx);
            VulcanUIManager.Instance.showPanel(m_LevelsManager.gameObject);

        }
        else // Right problem: Blocking Modal
        {
            // Without a right, the child object named NoRightModal is shown if it exists, and the
            // levels panel is not opened.
            if(transform.Find("NoRightModal") != null){

                transform.Find("NoRightModal").gameObject.SetActive(true);

            }
            else
            {

                Debug.LogError("NoRightModal not found");

            }

            Debug.LogError("Simulator can't start this exercise");
            
        }
    }

    public void SetModule(Module pModule) { m_Module = pModule; }
    public Module GetModule() { return m_Module; }
}
