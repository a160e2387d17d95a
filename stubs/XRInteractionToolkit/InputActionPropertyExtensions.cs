// Stand-in for the XR Interaction Toolkit's InputActionPropertyExtensions: enables or disables a property's own (direct) action.
using UnityEngine.InputSystem;

namespace UnityEngine.XR.Interaction.Toolkit.Inputs
{
    public static class InputActionPropertyExtensions
    {
        public static void EnableDirectAction(this InputActionProperty property) => property.action?.Enable();

        public static void DisableDirectAction(this InputActionProperty property) => property.action?.Disable();
    }
}
