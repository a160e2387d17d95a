/*
 * Results panel that hands itself to GameManager through SetResultUI in Start and fills five star
 * blocks from a scored Result. UpdateResults also enables the canvas, so it needs no Show call
 * before it. Hide and Show only toggle the canvas.
 */
using CutVR;
using UnityEngine;

public class EVUIResults : MonoBehaviour, IResultsUI
{
    [SerializeField]
    private Canvas m_ResultCanvasRoot;

    [SerializeField]
    private UIResultBlock m_GlobalScore;

    [SerializeField]
    private UIResultBlock m_ProcessScore;

    [SerializeField]
    private UIResultBlock m_QualityScore;

    [SerializeField]
    private UIResultBlock m_KnifeScore;

    [SerializeField]
    private UIResultBlock m_TimeScore;

    [SerializeField]
    private EnViConnector m_EnviConnector;

    void Start()
    {
        GameManager.instance.SetResultUI(this);
    }

    public void Hide()
    {
        m_ResultCanvasRoot.enabled = false;
    }

    public void Show()
    {
        m_ResultCanvasRoot.enabled = true;
    }

    public void UpdateResults(CutVR.Result result)
    {
        m_ResultCanvasRoot.enabled = true;
        // The global block's title is success or fail. The mm\:ss pattern escapes the colon and
        // prints only the minutes and seconds of the TimeSpan, so 1h05m00s shows as 05:00.
        m_GlobalScore.SetResult(result.globalScore, result.isSuccess ? LocalizationShortcuts.UI.SUCCESS : LocalizationShortcuts.UI.FAIL, result.totalTime.ToString(@"mm\:ss"));
        // Each error line joins the count with its localized word, which is chosen from that same
        // count.
        m_ProcessScore.SetResult(result.cutScore, LocalizationShortcuts.UI.CUT_SCORE, string.Format("{0} {1}", result.cutError, LocalizationShortcuts.UI.ERRORS(result.cutError)));
        m_QualityScore.SetResult(result.qualityScore, LocalizationShortcuts.UI.HEMATOMA_SCORE, string.Format("{0} {1}", result.hematomaError, LocalizationShortcuts.UI.ERRORS(result.hematomaError)));
        m_KnifeScore.SetResult(result.knifeScore, LocalizationShortcuts.UI.KNIFE_SCORE, string.Format("{0} {1}", result.knifeError, LocalizationShortcuts.UI.ERRORS(result.knifeError)));
        m_TimeScore.SetResult(result.timeScore, LocalizationShortcuts.UI.TIME_SCORE, result.averageTime.ToString(@"mm\:ss"));
    }
}
