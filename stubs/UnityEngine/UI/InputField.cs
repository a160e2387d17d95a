// Stand-in for UnityEngine.UI.InputField: a text field; a changed text raises onValueChanged, the console's type ends the edit.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        string m_Text = "";

        [SerializeField]
        OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        [SerializeField]
        SubmitEvent m_OnEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged => m_OnValueChanged;
        public SubmitEvent onEndEdit => m_OnEndEdit;

        public string text
        {
            get => m_Text;
            // No character limit or content validation is applied, unlike Unity's input field.
            set
            {
                value ??= "";
                if (m_Text == value)
                    return;
                m_Text = value;
                m_OnValueChanged?.Invoke(value);
            }
        }
    }
}
