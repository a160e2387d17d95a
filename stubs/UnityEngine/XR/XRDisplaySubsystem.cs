// Stand-in for UnityEngine.XR's display subsystem and the SubsystemManager that lists it: there is one for each headset connected (StandIn.Headset).
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine.XR
{
    public class XRDisplaySubsystem
    {
        internal float m_RefreshRate;

        public bool TryGetDisplayRefreshRate(out float refreshRate)
        {
            refreshRate = m_RefreshRate;
            return true;
        }
    }
}

namespace UnityEngine
{
    public static class SubsystemManager
    {
        public static void GetSubsystems<T>(List<T> subsystems)
        {
            subsystems.Clear();
            subsystems.AddRange(Headset.s_Displays.OfType<T>());
        }
    }
}
