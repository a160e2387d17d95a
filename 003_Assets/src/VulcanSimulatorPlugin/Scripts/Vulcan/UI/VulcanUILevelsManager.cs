using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Vulcan;
using Vulcan.Objects.Pedagogy;
using Quarevo.SDK;
using Quarevo.Localization;


public class VulcanUILevelsManager : MonoBehaviour
{
    /// <summary>
    /// The gameObject that will contain every levels buttons.
    /// </summary>
    public GameObject m_List;
    /// <summary>
    /// A prefab of a level button.
    /// </summary>
    public GameObject m_LevelPrefab;
    /// <summary>
    /// A reference to the right_panel_details component.
    /// </summary>
    public VulcanUIRightPanelDetails m_DetailsPanel;
    /// <summary>
    /// A reference ot the modal component.
    /// </summary>
    public VulcanUIModal m_Modal;
    /// <summary>
    /// A reference to the retry button prefab.
    /// </summary>
    public Button m_RetryButton;
    /// <summary>
    /// A reference to the continue button prefab.
    /// </summary>
    public Button m_ContinueButton;

    public List<DifficultyEnum> m_levelsList;
    /// <summary>
    /// A privae list of levels.
    /// </summary>
    private List<Exercise> m_Levels;
    /// <summary>
    /// A reference to the exercises panel.
    /// </summary>
    public VulcanUIExercisesManager m_ExercisesPanel;
    /// <summary>
    /// A private reference to the selected level's gameObject.
    /// </summary>
    private GameObject m_SelectedLevel;

    /// <summary>
    /// Called when the object this script is attached to is active.
    /// Resets content and fetch levels for the first page.
    /// </summary>
    void OnEnable()
    {
        m_SelectedLevel = null;
        UpdateContent();
        Localization.TranslateTextComponents();
        m_DetailsPanel.gameObject.SetActive(true);
        m_DetailsPanel.ResetContent();
    }

    private void UpdateContent()
    {
        if (m_Levels != null && m_Levels.Count > 0)
        {
            foreach (Transform child in m_List.transform) Destroy(child.gameObject);
            foreach (Exercise lLevel in m_Levels)
            {
                GameObject lInstance = Instantiate(m_LevelPrefab, m_List.transform);
                lInstance.name = "Level#" + lLevel.difficulty.ToString();
                lInstance.transform.Find("Text").GetComponent<Text>().text = Quarevo.Localization.Localization.GetValue(lLevel.difficulty.ToString());
                lInstance.transform.Find("Text").GetComponent<LocalizationText>().m_Key = lLevel.difficulty.ToString();

                lInstance.transform.Find("LevelPicture").GetComponent<Image>().sprite = VulcanUIManager.Instance.GetSimulatorConfiguration().GetDifficultySprite(lLevel.difficulty);

                VulcanUIManager.BindButton(lInstance.GetComponent<Button>(), delegate { OnLevelSelected(lLevel, lInstance); });
            }
        }
    }

    /// <summary>
    /// Handles the case of a level selection by the user.
    /// Updates the right panel details and loads the concerned scene if confirmed.
    /// </summary>
    /// <param name="pLevel">The Level object corresponding to the level button that has been pressed by the user.</param>
    /// <param name="pLevelGO">The gameObject of the level button pressed by the user.</param>
    public void OnLevelSelected(Exercise pLevel, GameObject pLevelGO)
    {
        if (m_SelectedLevel != null)
        {
            if (m_SelectedLevel.name == "Level#" + pLevel.difficulty.ToString())
            {
                OnConfirmLevel(pLevel);
                return;
            }
            else
            {
                SetSelectedLevelHighlight(false);
            }
        }
        m_SelectedLevel = pLevelGO;
        SetSelectedLevelHighlight(true);
        m_DetailsPanel.Initialize(pLevel.type.Equals(ExerciseTypeEnum.CATEGORY) ? pLevel.tag : pLevel.name,
            pLevel.tag + ".DESC",
            delegate { OnConfirmLevel(pLevel); });
    }

    /// <summary>
    /// Highlights or unhighlights a level button.
    /// </summary>
    /// <param name="status">A boolean used to define whether we want to highlight or unhighlight.</param>
    private void SetSelectedLevelHighlight(bool status)
    {
        m_SelectedLevel.transform.Find("Background").gameObject.SetActive(status);
    }

    /// <summary>
    /// Switch to the concerned scene after a confirmation by the user.
    /// </summary>
    /// <param name="pSelectedLevel">The Level object corresponding to concerned scene.</param>
    private void OnConfirmLevel(Exercise pSelectedLevel)
    {
        if (VulcanManager.HasRight(pSelectedLevel))
        {
            VulcanUIManager.Instance.LaunchExercise(pSelectedLevel);
            VulcanUIManager.BindButton(m_RetryButton, delegate { VulcanUIManager.Instance.LaunchExercise(pSelectedLevel); }, true);
            m_RetryButton.gameObject.SetActive(true);
            VulcanUIManager.BindButton(m_ContinueButton, delegate { VulcanUIManager.Instance.showPanel(VulcanUIManager.Instance.m_ExercisesPanel); }, true);
            m_DetailsPanel.SetActive(false);
        }
        else
        {
            m_Modal.Initialize(Quarevo.Localization.Localization.GetValue("NO_RIGHT_EXERCISE"));
            m_Modal.AddCloseModalButton(Quarevo.Localization.Localization.GetValue("OK"));
            Debug.LogError("Simulator can't start this exercise");
        }
    }

    /// <summary>
    /// Setter for the "m_Levels" attribute.
    /// </summary>
    /// <param name="pEx">The exercise whose levels are to be set.</param>
    public void SetLevels(Exercise pEx)
    {
        m_Levels = VulcanManager.LearningPath.exercises.Where(ex => ex.tag == pEx.tag && ex.name == pEx.name).ToList();
    }

    public Exercise GetExercise()
    {
        return m_Levels.First();
    }
}
