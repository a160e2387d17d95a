// Stand-in for the Input System's InputAction, InputActionProperty and InputActionReference: the console presses and releases them by name, as the controller its binding names would.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public sealed class InputAction
    {
        // The enabled actions, as the Input System lists them; StandIn.Controllers presses them by name.
        internal static readonly List<InputAction> s_Enabled = new List<InputAction>();

        readonly InputDevice m_Device;
        readonly bool m_WholeDevice;
        bool m_Pressed;
        float m_Value;

        // The binding's device is the XR controller of its usage: "<XRController>{RightHand}/gripPressed"; "/*" binds every control of it.
        public InputAction(string name = null, InputActionType type = default, string binding = null)
        {
            this.name = name;
            if (binding == null)
                return;
            m_Device = InputDevice.Controller(binding.Substring(binding.IndexOf('{') + 1, binding.IndexOf('}') - binding.IndexOf('{') - 1));
            m_WholeDevice = binding.EndsWith("/*");
        }

        public string name { get; }

        // The control that drives the action: its controller, once the action (or, bound whole, any control of it) has been pressed.
        public InputControl activeControl { get; private set; }

        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable()
        {
            if (!s_Enabled.Contains(this))
                s_Enabled.Add(this);
        }

        // As in Unity, disabling an action that is in progress cancels it.
        public void Disable()
        {
            Press(false);
            s_Enabled.Remove(this);
        }

        // The value of its control: 1 for a button down, or what the control is pressed to; 0 when up.
        public TValue ReadValue<TValue>() where TValue : struct => (TValue)(object)m_Value;

        // A control goes down (performed) or up (canceled); false if it already was. Held down, it only takes the new value.
        // An exception in a callback is logged and the others still run.
        internal bool Press(bool down, float value = 1f)
        {
            if (!s_Enabled.Contains(this) || m_Pressed == down && m_Value == (down ? value : 0f))
                return false;
            m_Value = down ? value : 0f;
            if (m_Pressed == down)
                return true;
            m_Pressed = down;
            if (down && m_Device != null)
                foreach (InputAction a in s_Enabled.FindAll(x => x == this || x.m_WholeDevice && x.m_Device == m_Device))
                    a.activeControl = m_Device;
            foreach (Delegate callback in (down ? performed : canceled)?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try
                {
                    ((Action<CallbackContext>)callback)(new CallbackContext());
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return true;
        }

        public struct CallbackContext
        {
        }

        public override string ToString() => name + (activeControl == null ? "" : " on " + activeControl.device);
    }

    // The kind of an action: the project's actions take the default.
    public enum InputActionType
    {
        Value
    }

    public struct InputActionProperty
    {
        public InputActionProperty(InputAction action)
        {
            this.action = action;
        }

        public InputAction action { get; }

        public override string ToString() => action?.ToString() ?? "none";
    }

    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }

        public static InputActionReference Create(InputAction action) => new InputActionReference { action = action, name = action?.name };
    }
}
