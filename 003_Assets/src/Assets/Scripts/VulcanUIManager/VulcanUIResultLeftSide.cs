/*
 * Left side of the result screen. Every frame it matches its height to a body RectTransform, and
 * it shows three stars, a whole-number score percentage and a duration.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class VulcanUIResultLeftSide : MonoBehaviour
{
    /// <summary>
    /// Colour given to stars beyond the filled count.
    /// </summary>
    public readonly Color GRAY_STAR = new Color32(65, 65, 65, 255);

    public RectTransform m_Body;
    public Image[] m_Stars;
    public Text m_Score;
    public Text m_Duration;

    private RectTransform m_Rect;

    // Start is called before the first frame update
    void Start()
    {
        m_Rect = gameObject.GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        // Resizes only when the body height has changed, so an unchanged layout is left alone.
        if(m_Body.rect.height != m_Rect.rect.height)
        {
            m_Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_Body.rect.height);
        }
    }

    public void SetStars(int filledStarsCount)
    {
        // Always handles three stars, so m_Stars needs at least three entries. SetStars(2) shows
        // two white stars and one gray.
        for(int i = 0; i < 3; ++i)
        {
            m_Stars[i].enabled = true;
            m_Stars[i].color = (i < filledStarsCount) ? Color.white : GRAY_STAR;
        }
    }

    public void HideStars()
    {
        for(int i = 0; i < 3; ++i)
        {
            m_Stars[i].enabled = false;
        }
    }

    public void SetDuration(double duration)
    {
        // The duration is in milliseconds. 3725000 shows "01:02:05", while 125000 shows "02:05"
        // because the hours field is dropped below one hour.
        TimeSpan elapsedTime = TimeSpan.FromMilliseconds(duration);
        if(elapsedTime.Hours > 0)
            m_Duration.text = string.Format("{0:00}:{1:00}:{2:00}", elapsedTime.Hours, elapsedTime.Minutes, elapsedTime.Seconds);
        else
            m_Duration.text = string.Format("{0:00}:{1:00}", elapsedTime.Minutes, elapsedTime.Seconds);
    }

    public void SetScore(float score)
    {
        // A score of -1 means no score and shows a blank. Otherwise 87.9 is truncated to "87%".
        if(score != -1)
        {
            m_Score.text = string.Format("{0}%", Math.Truncate(score));
        }
        else
        {
            m_Score.text = " ";
        }
    }
}
