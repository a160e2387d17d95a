/*
 * Turns Unity's OnRectTransformDimensionsChange message into two events. One fires at once on
 * every change. The other fires from Update at most once per frame after any number of changes,
 * and never while the canvas registry is rebuilding graphics.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Torbebex.Falcon.RUNTIME
{
    [RequireComponent(typeof(RectTransform))]
    public class OnRectTransformDimensionsChangeEvent : MonoBehaviour
    {
        public class RectTranformEvent : UnityEvent<RectTransform>
        {
        }

        public RectTranformEvent onRectTransformDimensionsChange = new RectTranformEvent();
        public RectTranformEvent onRectTransformDimensionsChange_SentAtUpdate = new RectTranformEvent();   // Useful for layout to only have one change callback each maximum

        private bool onRectTransformDimensionsChange_ToFire;
        
        void OnRectTransformDimensionsChange()
        {
            // The flag is set before the immediate listeners run, so several changes before the
            // next eligible Update collapse into one deferred call.
            onRectTransformDimensionsChange_ToFire = true;
            onRectTransformDimensionsChange?.Invoke(GetComponent<RectTransform>());
        }

        private void Update()
        {
            if (onRectTransformDimensionsChange_ToFire && !CanvasUpdateRegistry.IsRebuildingGraphics())
            {
                onRectTransformDimensionsChange_SentAtUpdate?.Invoke(GetComponent<RectTransform>());
                onRectTransformDimensionsChange_ToFire = false;
            }
        }
    }
}
