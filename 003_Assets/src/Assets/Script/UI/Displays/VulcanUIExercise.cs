/*
 * Shows one exercise as a list tile, setting its picture, title, highlight and enabled state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Vulcan.Objects.Pedagogy;
using Quarevo.Localization;

public class VulcanUIExercise : MonoBehaviour
{
    public Image            m_Background;
    public Image            m_Border;
    public Image            m_Picture;
    public Text             m_Text;
    public LocalizationText m_Key;

    private readonly Color c_HighlightColor = new Color32(0, 167, 173, 255);
    private readonly Color c_DisabledColor = new Color32(96, 96, 96, 255);

    public void SetHighlight(bool status)
    {
        m_Background.enabled = status;
        m_Border.enabled = !status;
    }

    public void SetExercise(Exercise lExercise)
    {
        // The sprite is replaced only when the configuration returns one for this tag; otherwise
        // the prefab's picture stays.
        if (VulcanUIManager.Instance.GetSimulatorConfiguration().GetSpriteFromExerciseVulcanTag(lExercise.tag))
            m_Picture.sprite = VulcanUIManager.Instance.GetSimulatorConfiguration().GetSpriteFromExerciseVulcanTag(lExercise.tag);

        // VulcanUIExercisesManager searches for this exact name to skip tiles that already exist
        // and to detect a second click on the selected tile.
        gameObject.name = "Exercise#" + lExercise.tag + "#" + lExercise.name;
        // Dpe exercises show their localized tag and keep the tag as the localization key; other
        // types show their raw name with no key.
        m_Text.text = (lExercise.type == ExerciseTypeEnum.Dpe) ? Localization.GetValue(lExercise.tag) : lExercise.name;
        m_Key.m_Key = (lExercise.type == ExerciseTypeEnum.Dpe) ? lExercise.tag : null;
    }

    public void SetInteractable(bool status)
    {
        GetComponent<Button>().interactable = status;
        GetComponent<EventTrigger>().enabled = status;
        // Disabled tiles keep their picture at a quarter opacity.
        if (status)
            m_Picture.color = new Color(1f, 1f, 1f, 1f);
        else
            m_Picture.color = new Color(1f, 1f, 1f, 0.25f);
    }
}
