// Stand-in for the XR Interaction Toolkit's interactors: what one reaches is hovered; its controller's select and activate actions select and activate it.
using System.Collections.Generic;

namespace UnityEngine.XR.Interaction.Toolkit
{
    public abstract class XRBaseInteractor : MonoBehaviour
    {
        // The interactables in reach, the first reached first; and the one selected.
        readonly List<XRBaseInteractable> m_Targets = new List<XRBaseInteractable>();
        XRBaseInteractable m_Selected;

        protected void Reach(XRBaseInteractable target)
        {
            if (target == null || m_Targets.Contains(target))
                return;
            m_Targets.Add(target);
            target.HoverEnter(this);
        }

        protected void Leave(XRBaseInteractable target)
        {
            if (target != null && m_Targets.Remove(target))
                target.HoverExit(this);
        }

        internal void Select(bool pressed)
        {
            if (pressed && m_Selected == null && m_Targets.Count > 0)
            {
                m_Selected = m_Targets[0];
                m_Selected.SelectEnter(this);
            }
            else if (!pressed && m_Selected != null)
            {
                XRBaseInteractable selected = m_Selected;
                m_Selected = null;
                selected.SelectExit(this);
            }
        }

        internal void Activate(bool pressed) => m_Selected?.Activate(this, pressed);
    }

    // It reaches what its trigger collider touches.
    public class XRDirectInteractor : XRBaseInteractor
    {
        void OnTriggerEnter(Collider other) => Reach(other.GetComponentInParent<XRBaseInteractable>());

        void OnTriggerExit(Collider other) => Leave(other.GetComponentInParent<XRBaseInteractable>());
    }

    // No ray is cast here: nothing comes in its reach.
    public class XRRayInteractor : XRBaseInteractor
    {
    }
}
