/*
 * At start, scales the event system's drag threshold by screen density relative to 160 dpi without
 * ever going below the default.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Torbebex.Falcon.RUNTIME
{
public class DragThresholdUtil : MonoBehaviour
{
    void Start()
    {
        var defaultThreshold = EventSystem.current.pixelDragThreshold;
        // For example, a default of 10 at 320 dpi gives 20. When Screen.dpi reports 0 the product
        // is 0, and Max keeps 10.
        EventSystem.current.pixelDragThreshold = Mathf.Max(defaultThreshold, (int)((float)defaultThreshold * Screen.dpi / 160f));
        Debug.Log("DragThresholdUtil is set to : " + EventSystem.current.pixelDragThreshold);
    }
}
}
