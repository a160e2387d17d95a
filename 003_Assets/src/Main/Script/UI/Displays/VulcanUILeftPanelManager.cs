/*
 * Keeps the left breadcrumb (authentication, machine, module, exercise, level) in step with
 * whichever main panel is active, and handles back navigation from it. UpdateAnchors first resets
 * the anchors to their default labels. It then shows and labels them cumulatively, so a deeper
 * active panel shows more anchors. For the imposed learning path, it instead takes module,
 * exercise and level from the next unfinished exercise and pushes them into the exercises and
 * levels panels. GoToPrevPanel only moves back from a panel to one of its ancestors.
 */
using UnityEngine;
using UnityEngine.UI;

using Quarevo.Localization;
using Vulcan;
using System.Text.RegularExpressions;
using Vulcan.Objects.Pedagogy;

public class VulcanUILeftPanelManager : MonoBehaviour
{
    public VulcanUIManager m_UIManager;
    public VulcanUIAnchor m_Authentication;
    public VulcanUIAnchor m_Machine;
    public VulcanUIAnchor m_Module;
    public VulcanUIAnchor m_Exercise;
    public VulcanUIAnchor m_Level;
    public GameObject m_DetailsPanel;
    public Button m_BottomLogoutButton;

    void Start()
    {
        m_Authentication.SetActive(true);

        // Case we don't use domains, update the left panel to make reflect breadcrumb accordingly
        if (!m_UIManager.GetUseDomains())
        {
            // Without domains, the machine step is hidden and module and exercise are spread
            // evenly between authentication and level. For example, with authentication at y 900
            // and level at y 300, module moves to 700 and exercise to 500.
            m_Machine.gameObject.SetActive(false);
            m_Module.gameObject.transform.position = new Vector3(m_Module.gameObject.transform.position.x, (m_Level.gameObject.transform.position.y - m_Authentication.gameObject.transform.position.y)/3f + m_Authentication.gameObject.transform.position.y, m_Module.gameObject.transform.position.z);
            m_Exercise.gameObject.transform.position = new Vector3(m_Exercise.gameObject.transform.position.x, (m_Level.gameObject.transform.position.y - m_Authentication.gameObject.transform.position.y) * 2f /3f + m_Authentication.gameObject.transform.position.y, m_Exercise.gameObject.transform.position.z);
            // The three remaining steps each get a line height of 540 / 2 = 270.
            m_Module.SetLineHeight(540f / 2f);
            m_Exercise.SetLineHeight(540f / 2f);
            m_Level.SetLineHeight(540f / 2f);
        }
    }

    void OnEnable()
    {
        Localization.TranslateTextComponents();
    }

    public void UpdateAnchors()
    {
        // Starting from the defaults on each call hides the anchors of panels that have been left.
        Reset();

        // Logout is enabled again only by the next block, when a panel past the classes panel is
        // active.
        if(VulcanUIManager.Instance.m_ClassesPanel.activeSelf)
        {
            VulcanUIManager.Instance.ShowPincodeModal(false);
            m_BottomLogoutButton.interactable = false;
        }

        if (VulcanUIManager.Instance.m_MachinesPanel.activeSelf 
            || VulcanUIManager.Instance.m_ModulesPanel.activeSelf 
            || VulcanUIManager.Instance.m_ExercisesPanel.activeSelf 
            || VulcanUIManager.Instance.m_LevelsPanel.activeSelf
            || VulcanUIManager.Instance.m_ImposedLearningPathPanel.activeSelf
            || VulcanUIManager.Instance.m_ResultsPanel.activeSelf)
        {
            // This line reads LoggedUser on every panel listed above, so a logged-in user must
            // exist whenever any of them is active.
            m_Authentication.SetText(VulcanManager.LoggedUser.firstName + " " + VulcanManager.LoggedUser.lastName.ToUpper());
            m_Machine.SetActive(true);
            m_BottomLogoutButton.interactable = true;
        }

        if (VulcanUIManager.Instance.m_ModulesPanel.activeSelf 
            || VulcanUIManager.Instance.m_ExercisesPanel.activeSelf 
            || VulcanUIManager.Instance.m_LevelsPanel.activeSelf
            || VulcanUIManager.Instance.m_ResultsPanel.activeSelf)
        {
            m_Module.SetActive(true);
        }

        if (VulcanUIManager.Instance.m_ExercisesPanel.activeSelf 
            || VulcanUIManager.Instance.m_LevelsPanel.activeSelf
            || VulcanUIManager.Instance.m_ResultsPanel.activeSelf)
        { 
            // The module label comes from the module stored on the exercises panel, so SetModule
            // must have been called before these panels are shown.
            m_Module.SetText(VulcanUIManager.Instance.m_ExercisesPanel.GetComponent<VulcanUIExercisesManager>().GetModule().tag);
            m_Exercise.SetActive(true);
        }

        if(VulcanUIManager.Instance.m_LevelsPanel.activeSelf
              || VulcanUIManager.Instance.m_ResultsPanel.activeSelf)
        {
            Exercise ex = VulcanUIManager.Instance.m_LevelsPanel.GetComponent<VulcanUILevelsManager>().GetExercise();
            // Dpe exercises are labelled by tag and others by name, as VulcanUIExercise keys Dpe
            // titles by tag.
            string lExerciseName = (ex.type == ExerciseTypeEnum.Dpe) ? ex.tag : ex.name;
            m_Exercise.SetText(lExerciseName);
            m_Level.SetActive(true);
        }

        if (VulcanUIManager.Instance.m_ResultsPanel.activeSelf)
        {
            if (VulcanManager.RunningExercise != null)
            {
                // The level label shows a difficulty only on the results panel, and only while an
                // exercise is running.
                m_Level.SetText(VulcanManager.RunningExercise.difficulty.ToString());
            }
        }

        if (VulcanUIManager.Instance.m_ImposedLearningPathPanel.activeSelf && VulcanManager.LearningPathSummary.status != ProgressionStatusEnum.DONE)
        {
            Exercise lCurrentExerciseTBD = VulcanManager.LearningPath.exercises.Find(ex => ex.status != ExerciseStatusEnum.SUCCEED);

            Match lMatch = VulcanUIModulesManager.EXERCISE_REGEXP.Match(lCurrentExerciseTBD.tag);


            // The module tag is rebuilt from the first three regex groups as
            // group1.group2._EXERCISES_.group3.
            string lModuleTag = lMatch.Groups[1] + "." + lMatch.Groups[2] + "._EXERCISES_." + lMatch.Groups[3];

            m_Module.SetActive(true);
            m_Exercise.SetActive(true);
            m_Level.SetActive(true);

            // The derived module and exercise are stored on the exercises and levels panels, so
            // their GetModule and GetExercise return them on later calls.
            VulcanUIManager.Instance.m_ExercisesPanel.GetComponent<VulcanUIExercisesManager>().SetModule(new Module(lModuleTag));
            VulcanUIManager.Instance.m_LevelsPanel.GetComponent<VulcanUILevelsManager>().SetLevels(lCurrentExerciseTBD);

            m_Module.SetText(lModuleTag);
            m_Exercise.SetText((lCurrentExerciseTBD.type == ExerciseTypeEnum.Dpe) ? lCurrentExerciseTBD.tag : lCurrentExerciseTBD.name);
            m_Level.SetText(lCurrentExerciseTBD.difficulty.ToString());
        }

        Localization.TranslateTextComponents();
    }

    void Reset()
    {
        m_Authentication.SetText("AUTHENTICATION", true);
        m_Module.SetActive(false);
        m_Module.SetText("MODULE", true);
        m_Exercise.SetActive(false);
        m_Exercise.SetText("EXERCISE", true);
        m_Level.SetActive(false);
        m_Level.SetText("LEVEL", true);
    }

    public void GoToPrevPanel(GameObject prevPanel)
    {
        if (!VulcanUIManager.loading) // When we are loading we don't want to go back to the previous panel
        {
            // shouldGoToPrev becomes true only when prevPanel is an ancestor of the active panel,
            // in the order machines, modules, exercises, levels.
            bool shouldGoToPrev = false;

            // In this specific case we want to show the modal showing confirmation message for trainee logout
            if (prevPanel == VulcanUIManager.Instance.m_MachinesPanel && !VulcanUIManager.Instance.GetUseDomains())
            {
                VulcanUIManager.Instance.ShowLogoutConfirmModal();
                return;
            }

            // Opposite case we want the modal to go back to the last active panel
            if (prevPanel == VulcanUIManager.Instance.m_ExercisesPanel && VulcanUIManager.Instance.m_LevelsPanel.activeSelf
               || prevPanel == VulcanUIManager.Instance.m_ModulesPanel && (VulcanUIManager.Instance.m_ExercisesPanel.activeSelf || VulcanUIManager.Instance.m_LevelsPanel.activeSelf)
               || prevPanel == VulcanUIManager.Instance.m_MachinesPanel && (VulcanUIManager.Instance.m_ModulesPanel.activeSelf || VulcanUIManager.Instance.m_ExercisesPanel.activeSelf || VulcanUIManager.Instance.m_LevelsPanel.activeSelf))
                shouldGoToPrev = true;

            // Imposed machine only need one out of two buttons (Modules/exercise/levels are all on the same panel in our version of imposedLP)
            if (shouldGoToPrev && !VulcanUIManager.Instance.m_ImposedLearningPathPanel.activeSelf)
                VulcanUIManager.Instance.showPanel(prevPanel);

        }
    }
}
