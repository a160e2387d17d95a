/*
 * Sets localized labels on a TV canvas, registers with GameManager and hides the go-to-PC text
 * during missions. Hide and Show toggle the whole canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class TVUI : MonoBehaviour
{
    [SerializeField]
    private Canvas m_Canvas = null;

    [SerializeField]
    private Text m_GoToPCText = null;

    [SerializeField]
    private Text m_Previous = null;

    /// <summary>
    /// GameManager may not exist yet, so in that case Init is deferred to the end of the frame.
    /// </summary>
    private void Start()
    {
        if (GameManager.instance != null)
        {
            Init();
        }
        else
        {
            this.ExecuteAtEndOfFrame(Init);
        }
    }

    private void Init()
    {
        m_GoToPCText.text = LocalizationShortcuts.UI.GO_TO_PC;
        m_Previous.text = LocalizationShortcuts.UI.PREVIOUS;

        GameManager.instance.SetTVUI(this);

        GameManager.instance.OnStartMission += () =>
        {
            m_GoToPCText.enabled = false;
        };

        GameManager.instance.OnEndMission += () =>
        {
            m_GoToPCText.enabled = true;
        };
    }

    public void Hide()
    {
        m_Canvas.enabled = false;
    }

    public void Show()
    {
        m_Canvas.enabled = true;
    }
}
