/*
 * Flips the open state of the linked toolbox when a hand presses use on the latch; with no toolbox
 * assigned, the press does nothing.
 */
using UnityEngine;

namespace Quarevo.SDK
{
    public class ToolboxLatch : GenericTellaNexObject
    {
        [SerializeField]
        Toolbox m_Toolbox;
        public override void OnUseButtonPressed(Hand hand)
        {
            if (m_Toolbox)
            {
                m_Toolbox.open = !m_Toolbox.open;
            }
        }
    }
}
