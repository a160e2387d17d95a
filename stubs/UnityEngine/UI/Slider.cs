// Stand-in for UnityEngine.UI.Slider: a value kept between its bounds; a change raises onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        float m_MinValue = 0f;

        [SerializeField]
        float m_MaxValue = 1f;

        [SerializeField]
        float m_Value;

        [SerializeField]
        SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged => m_OnValueChanged;

        public float value
        {
            get => m_Value;
            set
            {
                // Bounds have no public setters and values are never rounded to whole numbers,
                // unlike Unity.
                float clamped = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (m_Value == clamped)
                    return;
                m_Value = clamped;
                m_OnValueChanged.Invoke(clamped);
            }
        }
    }
}
