/*
 * Holds the Inspector-set look of one simulator product: its tag and logo, tag-to-sprite lists for
 * modules, exercises and sensors, and one sprite for each difficulty. Tag lookups return the first
 * exact, case-sensitive match, or null with a logged error when a list is unset. Missing product
 * tags are reported both at edit time and when read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vulcan;
using Vulcan.Objects.Pedagogy;

public class VulcanSimulatorConfiguration : MonoBehaviour
{

    [System.Serializable]
    public class AvailableModulesInfos
    {
        [SerializeField]
        public string ModuleTag;
        [SerializeField]
        public Sprite ModuleSprite;
    }

    [System.Serializable]
    public class AvailableExercisesInfos
    {
        [SerializeField]
        public string ExerciseTag;
        [SerializeField]
        public Sprite ExerciseSprite;
    }

    [System.Serializable]
    public class AvailableSensorsInfos
    {
        [SerializeField]
        public string SensorTag;
        [SerializeField]
        public Sprite SensorSprite;
    }

    [Header("Product")]
    [SerializeField]
    private string m_ProductTag;
    [SerializeField]
    private Sprite m_ProductLogoSprite;

    [Header("Modules")]
    [SerializeField]
    private List<AvailableModulesInfos> m_availableModulesInfos;

    [Header("Exercises")]
    [SerializeField]
    private List<AvailableExercisesInfos> m_availableExercisesInfos;

    [Header("Sensors")]
    [SerializeField]
    private List<AvailableSensorsInfos> m_availableSensorsInfos;

    [Header("Difficulty")]
    [SerializeField]
    private Sprite m_BeginnerDifficultySprite;

    [SerializeField]
    private Sprite m_AdvancedDifficultySprite;

    [SerializeField]
    private Sprite m_ExpertDifficultySprite;

    /// <summary>
    /// Any number of matching entries counts as present. There is no null guard on the list here.
    /// </summary>
    public bool ContainsExerciseWithTag(string pExerciseVulcanTag)
    {
        return m_availableExercisesInfos.FindAll(x => x.ExerciseTag.Equals(pExerciseVulcanTag)).Count > 0;
    }

    public Sprite GetSpriteFromModuleVulcanTag(string pModuleVulcanTag)
    {
        if (m_availableModulesInfos == null)
        {
            Debug.LogError("Modules infos not set");
            return null;
        }
        return m_availableModulesInfos.Find(x => x.ModuleTag.Equals(pModuleVulcanTag))?.ModuleSprite;
    }

    public Sprite GetSpriteFromExerciseVulcanTag(string pExerciseVulcanTag)
    {
        if (m_availableExercisesInfos == null)
        {
            Debug.LogError("Exercises infos not set");
            return null;
        }
        return m_availableExercisesInfos.Find(x => x.ExerciseTag.Equals(pExerciseVulcanTag))?.ExerciseSprite;
    }

    /// <summary>
    /// Works the same as the module and exercise lookups: an unset list is logged and returns null,
    /// and an unknown tag silently returns null.
    /// </summary>
    public Sprite GetSpriteFromVulcanSensorTag(string pVulcanSensorTag)
    {
        if (m_availableSensorsInfos == null)
        {
            Debug.LogError("Sensors infos not set");
            return null;
        }
        return m_availableSensorsInfos.Find(x => x.SensorTag.Equals(pVulcanSensorTag))?.SensorSprite;
    }

    /// <summary>
    /// Logs when the tag is null but still returns it, so callers receive the null.
    /// </summary>
    public string GetProductTag()
    {
        if(m_ProductTag == null)
        {
            Debug.LogError("Product tag not set on VulcanSimulatorConfiguration !");
        }

        return m_ProductTag;
    }

    public Sprite GetProductLogoSprite()
    {
        return m_ProductLogoSprite;
    }

    /// <summary>
    /// Unity calls OnValidate in the editor when Inspector values change. This check catches an
    /// empty tag, while GetProductTag catches a null one.
    /// </summary>
    private void OnValidate()
    {
        if(m_ProductTag == string.Empty)
        {
            Debug.LogError("Product tag not set on VulcanSimulatorConfiguration !");
        }
    }

    /// <summary>
    /// Exactly three levels map to sprites. Any other enum value logs an error and returns null.
    /// </summary>
    public Sprite GetDifficultySprite(DifficultyEnum pDifficulty)
    {
        switch (pDifficulty)
        {
            case DifficultyEnum.BEGINNER:
                return m_BeginnerDifficultySprite;
            case DifficultyEnum.ADVANCED:
                return m_AdvancedDifficultySprite;
            case DifficultyEnum.EXPERT:
                return m_ExpertDifficultySprite;
            default:
                Debug.LogError("Looks like you just created a new difficulty level. Is it NIGHTMARE ?");
                return null;
        }
    }
}
