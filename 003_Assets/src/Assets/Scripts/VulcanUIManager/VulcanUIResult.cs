using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The result of an exercise, as the simulator gives it to the results panel.
/// </summary>
public class VulcanUIResult
{
    /// <summary>
    /// Score of each sensor, by sensor tag, from 0 to 100.
    /// </summary>
    public Dictionary<string, float> sensorsScores;
    /// <summary>
    /// Duration of the exercise in seconds.
    /// </summary>
    public float duration;
    /// <summary>
    /// Localization key of the fatal error, empty when there was none.
    /// </summary>
    public string fatalErrorKey;
    public Sprite fatalErrorSprite;
    public bool aborted;
    public string markdownComment;

    public VulcanUIResult(Dictionary<string, float> pSensorsScores, float pDuration, string pFatalErrorKey, Sprite pFatalErrorSprite, bool pAborted)
    {
        sensorsScores = pSensorsScores;
        duration = pDuration;
        fatalErrorKey = pFatalErrorKey ?? string.Empty;
        fatalErrorSprite = pFatalErrorSprite;
        aborted = pAborted;
    }
}
