/*
 * Switches this transform between the scale captured in Start and that scale multiplied by
 * zoomMultiplier.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConsoleZoom : MonoBehaviour
{
    Vector3 defaultScale;

    [SerializeField]
    float zoomMultiplier;

    [SerializeField]
    VRDebugConsole console;

    Text m_Text;

    private void Start()
    {
        defaultScale = transform.localScale;
        m_Text = GetComponent<Text>();
    }

    public void Zoom()
    {
        // Multiplies the stored default rather than the current scale, so repeated calls don't
        // compound.
        transform.localScale = defaultScale * zoomMultiplier;
    }

    public void Unzoom()
    {
        transform.localScale = defaultScale;
    }
}
