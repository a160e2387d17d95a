// Stand-in for the hands on the controllers: presses and releases the enabled input actions of a name.
using System;
using System.Linq;
using UnityEngine.InputSystem;

namespace StandIn
{
    public static class Controllers
    {
        /// <summary>Presses every enabled InputAction of that name (performed), to a value (1 for a button); false if all were already down so.</summary>
        public static bool Press(string action, float value = 1f) => Set(action, true, value);

        /// <summary>Releases every enabled InputAction of that name (canceled); false if none was down.</summary>
        public static bool Release(string action) => Set(action, false);

        static bool Set(string name, bool down, float value = 1f)
        {
            InputAction[] actions = InputAction.s_Enabled.Where(a => a.name == name).ToArray();
            if (actions.Length == 0)
                throw new ArgumentException("no enabled input action " + name);
            return actions.Count(a => a.Press(down, value)) > 0;
        }
    }
}
