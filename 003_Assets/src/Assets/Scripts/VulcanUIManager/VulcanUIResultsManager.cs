/*
 * Shows an exercise result and reports it to the Vulcan service. SetResultsAndSendToVulcan stores
 * the result and clears old sensor rows. It computes a coefficient-weighted mean of the sensor
 * scores, creating a row for each sensor found in the running exercise, and rounds it. It then
 * derives a status, fills the left side, title and logs, sends the result and stops the running
 * exercise. The status depends on the abort flag, the fatal error key and the exercise's success
 * threshold.
 */
using System.Collections;
using System.Collections.Generic;
using Vulcan.Objects.Pedagogy;
using UnityEngine;
using UnityEngine.UI;
using Vulcan;
using Localization = Quarevo.Localization.Localization;

public class VulcanUIResultsManager : MonoBehaviour
{
    public Text m_ResultScore;
    public LocalizationText m_ResultKey;
    public VulcanUIResultLeftSide m_LeftSide;

    public GameObject m_Body;
    public GameObject m_ResultsRightPanel;
    public GameObject m_SensorPrefab;

    public Text m_Logs;
    public GameObject m_RetryButton;
    public GameObject m_DetailsPanel;

    public Image m_FatalErrorScreenshot;

    /// <summary>
    /// Set in SetResultsAndSendToVulcan before SendVulcanResult reads it.
    /// </summary>
    ExerciseStatusEnum m_ResultStatus;   
    VulcanUIResult m_lastResult = null;

    public bool m_showFatalErrorsScreenshots = false;

    /// <summary>
    /// The right panel is reactivated by SetResultsAndSendToVulcan.
    /// </summary>
    private void OnDisable()
    {
        m_ResultsRightPanel.SetActive(false);
    }

    /// <summary>
    /// The checks run in order: abort wins over a fatal error, which wins over the score. With a
    /// threshold of 70, a score of 70 succeeds and 69 fails. A missing result is treated as FAILED.
    /// </summary>
    private ExerciseStatusEnum EstablishResultStatus(float pScore)
    {
        if(m_lastResult != null)
        {
            if(m_lastResult.aborted)
                return ExerciseStatusEnum.FAILURE_ABORTED;
            else if(m_lastResult.fatalErrorKey != string.Empty)
                return ExerciseStatusEnum.FAILURE_FATAL;
            else if(pScore >= VulcanManager.RunningExercise.successThreshold && m_lastResult.fatalErrorKey == string.Empty)
                return ExerciseStatusEnum.SUCCEED;
            else
                return ExerciseStatusEnum.FAILED;

        }
        else
        {
            Debug.LogError("Could not establish a result status because last result is null");
            return ExerciseStatusEnum.FAILED;
        }
    }

    private void SendVulcanResult(float pScore)
    {   
        // Fields not set here come from InitResultData.
        Result lResult = VulcanManager.InitResultData();
        lResult.score = pScore.ToString();
        lResult.status = m_ResultStatus;

        lResult.sensors = new List<ResultSensor>();
        foreach(KeyValuePair<string, float> sensorResult in m_lastResult.sensorsScores)
        {
            ResultSensor lResultSensor = new ResultSensor
            {
                tag = sensorResult.Key,
                result = sensorResult.Value
            };
            lResult.sensors.Add(lResultSensor);
        }

        // The cast applies before the multiplication, so 12.7 s becomes 12 * 1000 = "12000".
        lResult.duration = ((int)m_lastResult.duration*1000).ToString();
        lResult.comment = m_lastResult.markdownComment;
        // Cleared by the send callback, so other code polling the flag waits for the upload.
        VulcanUIManager.loading = true;

        UnityEngine.Debug.LogWarning("send score to vulcan: exerciseId:" + lResult.exerciseId);
        UnityEngine.Debug.LogWarning("send score to vulcan: learningPathId:" + lResult.learningPathId);
        UnityEngine.Debug.LogWarning("send score to vulcan: pathExerciseOrder:" + lResult.pathExerciseOrder.ToString());
        UnityEngine.Debug.LogWarning("send score to vulcan: id:" + lResult.id);
        UnityEngine.Debug.LogWarning("send score to vulcan: stepId:" + lResult.stepId);
        UnityEngine.Debug.LogWarning("send score to vulcan: duration:" + lResult.duration);
        UnityEngine.Debug.LogWarning("send score to vulcan: failureCode:" + lResult.failureCode);
        UnityEngine.Debug.LogWarning("send score to vulcan: score:" + lResult.score);
        UnityEngine.Debug.LogWarning("send score to vulcan: comment:" + lResult.comment);
        UnityEngine.Debug.LogWarning("send score to vulcan: status:" + lResult.status.ToString());
        foreach(ResultSensor resultSensor in lResult.sensors)
        {
            UnityEngine.Debug.LogWarning("send score to vulcan: sensors: tag:" + resultSensor.tag + " result:" + resultSensor.result.ToString());
        }
        VulcanManager.SendSimpleResult(lResult, delegate ()
        {
            VulcanUIManager.loading = false;
            Debug.Log("Result sent (duration : " + lResult.duration + ", score : " + lResult.score + ")");
        });
    }

    /// <summary>
    /// Weighted mean of the sensor scores. Sensor A at 80 with coef 2 and sensor B at 50 with coef
    /// 1 give (160 + 50) / 3 = 70. Each sensor found also gets a row added through DisplaySensor.
    /// </summary>
    protected float ComputeGlobalScore()
    {
        float lGlobalScore = 0;
        float lTotalCoefs = 0;

        if(m_lastResult != null)
        {
            foreach(KeyValuePair<string, float> sensorResult in m_lastResult.sensorsScores)
            {
                try
                {
                    // When the exercise has no sensor with this tag, Find returns null, the next
                    // access throws, and the catch counts the score with coefficient 1.
                    Sensor foundSensor = VulcanManager.RunningExercise.sensors.Find(sensor => sensor.tag == sensorResult.Key);
                    DisplaySensor(foundSensor, sensorResult.Value);
                    lGlobalScore += sensorResult.Value * foundSensor.coef;
                    lTotalCoefs += foundSensor.coef;
                }
                catch(System.Exception exn)
                {
                    Debug.LogError("Incoherence between vulcan exercise sensor and result sensor, applying default coef" + exn);
                    lGlobalScore += sensorResult.Value;
                    lTotalCoefs += 1;
                }
            }
        }
        else
        {
            Debug.LogError("No result exist");
        }

        // With zero total coefficient the sum is returned unscaled; it is 0 when there are no
        // sensor scores.
        if(lTotalCoefs > 0)
            lGlobalScore = lGlobalScore / lTotalCoefs;
        else
            Debug.LogError("Coeff is 0, division not possible !");

        return lGlobalScore;
    }

    /// <summary>
    /// A score up to 30 gives 1 star, above 30 up to 60 gives 2, and above 60 gives 3. A score of 0
    /// still shows one star.
    /// </summary>
    protected int ComputeNumberOfStars(float pGlobalScore)
    {
        if(pGlobalScore <= 30)
            return 1;
        if(pGlobalScore <= 60)
            return 2;
        else
            return 3;
    }

    protected void DisplaySensor(Sensor pSensor, float pSensorScore)
    {
        var lInstance = Instantiate(m_SensorPrefab, m_Body.transform);
        // The row name combines the sensor tag and id.
        lInstance.name = "Sensor#" + pSensor.tag + "#" + pSensor.id;
        lInstance.GetComponent<VulcanUIResultSensor>().Initialize(pSensor.tag, pSensorScore);
    }
    protected void CleanUp()
    {
        // Unity's Destroy is deferred to the end of the frame, so the old rows are still children
        // until then.
        foreach(Transform child in m_Body.transform)
        {
            Destroy(child.gameObject);
        }
    }

    public void ResultScreenshotPointerEnter()
    {
        // Zooms the fatal error screenshot on hover over 0.15 s, and the exit handler zooms it
        // back.
        StartCoroutine(ReScale(m_FatalErrorScreenshot.transform, new Vector3(3.44f, 3.44f, 3.44f), 0.15f));
    }

    public void ResultScreenshotPointerExit()
    {
        StartCoroutine(ReScale(m_FatalErrorScreenshot.transform, new Vector3(1f, 1f, 1f), 0.15f));
    }

    /// <summary>
    /// Interpolates from the scale at the start of the call, then sets the exact target at the end
    /// in case the last frame fell short.
    /// </summary>
    IEnumerator ReScale(Transform pTransform, Vector3 pNewScale, float pDuration)
    {
        Vector3 initialScale = pTransform.localScale;
        for(float time = 0; time < pDuration; time += Time.deltaTime)
        {
            var lScaleFactor = time / pDuration;
            pTransform.localScale = Vector3.Lerp(initialScale, pNewScale, lScaleFactor);
            yield return null;
        }
        pTransform.localScale = pNewScale;
    }

    public void SetResultsAndSendToVulcan(VulcanUIResult pNewResult)
    {
        // Must be stored first, because ComputeGlobalScore and EstablishResultStatus read it.
        m_lastResult = pNewResult;
        // Runs before ComputeGlobalScore, which adds the new sensor rows.
        CleanUp();

        m_ResultsRightPanel.SetActive(true);
        m_DetailsPanel.SetActive(false);
        m_Body.SetActive(true);
        m_LeftSide.gameObject.SetActive(true);
        m_ResultScore.gameObject.SetActive(true);

        // Rounding happens before the threshold check, so 69.6 becomes 70 and succeeds against a
        // threshold of 70.
        float lGlobalScore = Mathf.Round(ComputeGlobalScore());
        m_ResultStatus = EstablishResultStatus(lGlobalScore);

        // The retry button is only hidden here, on an imposed path after a success, and is never
        // shown again in this method.
        if(m_ResultStatus == ExerciseStatusEnum.SUCCEED && VulcanManager.LearningPath.pathType == LearningPathExercisesOrderEnum.IMPOSED)
            m_RetryButton.SetActive(false);

        m_ResultScore.text = (m_ResultStatus == ExerciseStatusEnum.SUCCEED) ? Localization.GetValue("SUCCESS") : Localization.GetValue("FAILURE");
        m_ResultKey.m_Key = (m_ResultStatus == ExerciseStatusEnum.SUCCEED) ? "SUCCESS" : "FAILURE";
        m_LeftSide.SetScore(lGlobalScore);
        m_LeftSide.SetStars(ComputeNumberOfStars(lGlobalScore));
        // Whole seconds are converted to milliseconds, the unit SetDuration expects.
        m_LeftSide.SetDuration(Mathf.Round(m_lastResult.duration) * 1000f);        
        // The screenshot appears only when the flag is on and a fatal error key is present.
        if(m_showFatalErrorsScreenshots == false || m_lastResult.fatalErrorKey == string.Empty)
        {
            m_FatalErrorScreenshot.gameObject.SetActive(false);
        }
        else
        {
            m_FatalErrorScreenshot.gameObject.SetActive(true);
            if(m_lastResult.fatalErrorKey != string.Empty)
                m_FatalErrorScreenshot.sprite = m_lastResult.fatalErrorSprite;
        }

        if(m_lastResult.fatalErrorKey != string.Empty)
            m_Logs.text = Localization.GetValue("FATAL_ERROR") + Localization.GetValue(m_lastResult.fatalErrorKey);
        else
            m_Logs.text = " ";

        // Sends the result using m_ResultStatus set above, then stops the exercise.
        SendVulcanResult(lGlobalScore);
        VulcanManager.StopExercise();        
        Localization.TranslateTextComponents();
    }
}
