/*
 * One sensor row on the result screen: its tag gives the translated name, the localization key and
 * the icon, and its score is shown as a truncated percentage and a fill amount.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class VulcanUIResultSensor : MonoBehaviour
{
    public Text m_SensorName;
    public LocalizationText m_SensorTag;
    public Text m_Score;
    public Image m_Icon;
    public Image m_Progress;
    public void Initialize(string sensorTag, float score)
    {
        m_SensorName.text = Quarevo.Localization.Localization.GetValue(sensorTag);
        m_SensorTag.m_Key = sensorTag;
        m_Icon.sprite = VulcanUIManager.Instance.GetSimulatorConfiguration().GetSpriteFromVulcanSensorTag(sensorTag);
        // A score of 73.6 becomes "73%" and a fill amount of 0.73.
        double scoreTruncated = Math.Truncate((double)score);
        m_Score.text = string.Format("{0}%", scoreTruncated);
        m_Progress.fillAmount = (float)scoreTruncated / 100f;
    }
}
