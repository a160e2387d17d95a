/*
 * Shared values for the XR avatar: highlight colors, outline tag names, string keys for the event
 * manager's dictionary, and the hand side and glove type enums. All fields are public static and
 * not readonly, so any code can reassign them at run time.
 */
using UnityEngine;

namespace Quarevo.SDK
{
    public static class Constants
    {
        public static Color C_XR_CAN_GRAB_COLOR = new Color(0f, 10f, 30f);
        public static Color C_XR_CAN_NOT_GRAB_COLOR = new Color(40f, 0f, 0f);
        public static Color C_XR_CAN_INTERACT_COLOR = new Color(36f, 20f, 0f);
        public static Color C_XR_TELEPORT_COLOR = new Color(0.8f , 0f, 1f);

        public static string C_GRAB_OUTLINE_TAG = "OutlineGrab";
        public static string C_ACTION_OUTLINE_TAG = "OutlineAction";

        /// <summary>
        /// These two end with an underscore and act as prefixes for a longer key. The other event
        /// keys are used whole, as QuarevoTeleportationProvider does with C_EVENT_END_TELEPORT when
        /// locomotion ends.
        /// </summary>
        public static string C_EVENT_GRAB_OBJECT_KEY_PREFIX = "GRAB_";
        public static string C_EVENT_RELEASE_OBJECT_KEY_PREFIX = "RELEASE_";
        public static string C_EVENT_END_TELEPORT = "END_TELEPORT";
        public static string C_EVENT_ASK_SCENARIO_EXIT = "ASK_SCENARIO_EXIT";
        public static string C_EVENT_NEW_STEP_REACHED = "SCENARIO_NEW_STEP_REACHED";
        public static string C_EVENT_VULCAN_UI_EXERCISE_CONFIRM = "VULCAN_UI_EXERCISE_CONFIRM";
        public static string C_EVENT_VULCAN_UI_USER_LOGGED_IN = "VULCAN_UI_USER_LOGGED_IN";
        public static string C_EVENT_TABLET_VALIDATE_BUTTON_CLICK = "UI_TABLET_VALIDATE_BUTTON_CLICKED";
        public static string C_EVENT_TABLET_HELP_BUTTON_CLICK = "UI_TABLET_HELP_BUTTON_CLICKED";

        /// <summary>
        /// Player.ChangeHandModel sends any value other than Left to the right hand.
        /// </summary>
        public enum HandSide
        {
            Left,
            Right,
        }

        /// <summary>
        /// HandRenderer hides every model whose type differs, so a value with no entry in its list
        /// leaves that hand hidden.
        /// </summary>
        public enum HandType
        {
            NoGlove,
            RubberGlove,
        }
    }
}
