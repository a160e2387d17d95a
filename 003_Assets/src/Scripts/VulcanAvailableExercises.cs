/*
 * Maps module and exercise tags to sprites, using two lists filled in the Inspector. Lookups
 * compare tags with string.Equals, which is exact and case-sensitive. The first matching entry's
 * sprite is returned, or null when no tag matches or the list is unset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vulcan;
using Vulcan.Objects.Pedagogy;

public class VulcanAvailableExercises : MonoBehaviour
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

    [SerializeField]
    private List<AvailableModulesInfos> m_availableModulesInfos;

    [SerializeField]
    private List<AvailableExercisesInfos> m_availableExercisesInfos;

    /// <summary>
    /// Counts every match through FindAll. Unlike the sprite getters, it does not check for a null
    /// list.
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
        // Find yields null when nothing matches, and ?. turns that into a null sprite rather than
        // an exception.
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

}
