/*
 * One result row. SetResult sets a fill for each star image, a percent text, a title and a
 * comment, and skips any text field that was left unassigned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIResultBlock : MonoBehaviour
{
    [SerializeField]
    private List<Image> m_Stars;

    [SerializeField]
    private Text m_Score;

    [SerializeField]
    private Text m_Title;

    [SerializeField]
    private Text m_Com;

    public void SetScore(float nbStars)
    {
        if (m_Score)
            m_Score.text = string.Format("{0}%", (int)(nbStars * 100));

        if (m_Stars != null)
        {
            int count = m_Stars.Count;

            for (int i = 0; i < count; ++i)
            {
                // Star i gets nbStars minus i, capped at 1: with 2.5 and three stars the fills are
                // 1, 1 and 0.5. Stars past the score get zero or negative values, since there is
                // no lower cap.
                float fillValue = (nbStars - i);

                if (fillValue > 1.0f)
                    fillValue = 1.0f;

                m_Stars[i].fillAmount = fillValue;
            }
        }
    }

    public void SetTitle(string title)
    {
        if (m_Title)
            m_Title.text = title;
    }

    public void SetCom(string com)
    {
        if (m_Com)
            m_Com.text = com;
    }

    public void SetResult(float nbStars, string title, string com)
    {
        SetScore(nbStars);
        SetTitle(title);
        SetCom(com);
    }
}
