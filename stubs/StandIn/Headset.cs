// Stand-in for the XR headset: none is there until the host or a test connects one, whose display runs at a refresh rate.
using System.Collections.Generic;
using UnityEngine.XR;

namespace StandIn
{
    public static class Headset
    {
        internal static readonly List<XRDisplaySubsystem> s_Displays = new List<XRDisplaySubsystem>();

        public static void Connect(float refreshRate) => s_Displays.Add(new XRDisplaySubsystem { m_RefreshRate = refreshRate });

        public static void Disconnect() => s_Displays.Clear();
    }
}
