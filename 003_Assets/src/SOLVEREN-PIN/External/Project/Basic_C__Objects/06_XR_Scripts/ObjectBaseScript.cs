/*
 * Finds whether the current interactor carries an XR Interaction Toolkit ActionBasedController,
 * and hands that controller out.
 */
using UnityEngine.XR.Interaction.Toolkit;

namespace Quarevo.SDK
{
    public partial class ObjectBaseScript
    {
        private bool IsControllerActionBased(out ActionBasedController pController)
        {
            pController = m_interactor != null ? m_interactor.GetComponent<ActionBasedController>() : null;
            return pController != null;
        }
    }
}
