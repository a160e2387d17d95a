// Stand-in for UnityEngine.Animator: it keeps its parameters (bools, floats, triggers) and speed; no state machine runs and nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();

        public float speed { get; set; } = 1f;

        public void SetFloat(string name, float value) => m_Floats[name] = value;

        public float GetFloat(string name) => m_Floats.TryGetValue(name, out float value) ? value : 0f;

        public void SetBool(string name, bool value) => m_Bools[name] = value;

        public bool GetBool(string name) => m_Bools.TryGetValue(name, out bool value) && value;

        // A trigger stays set until a transition uses it, and no transition runs here.
        public void SetTrigger(string name) => m_Bools[name] = true;
    }
}
