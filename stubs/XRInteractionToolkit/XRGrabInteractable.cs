// Stand-in for the XR Interaction Toolkit's interactables and their event args: hovered, selected and activated by interactors; a grabbed object follows the interactor.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.XR.Interaction.Toolkit
{
    public abstract class BaseInteractionEventArgs
    {
        public XRBaseInteractor interactor { get; set; }
        public XRBaseInteractable interactable { get; set; }
    }

    public class HoverEnterEventArgs : BaseInteractionEventArgs { }
    public class HoverExitEventArgs : BaseInteractionEventArgs { }
    public class SelectEnterEventArgs : BaseInteractionEventArgs { }
    public class SelectExitEventArgs : BaseInteractionEventArgs { }
    public class ActivateEventArgs : BaseInteractionEventArgs { }
    public class DeactivateEventArgs : BaseInteractionEventArgs { }

    public abstract class XRBaseInteractable : MonoBehaviour
    {
        readonly List<XRBaseInteractor> m_Hovering = new List<XRBaseInteractor>();

        public UnityEvent<HoverEnterEventArgs> firstHoverEntered { get; } = new UnityEvent<HoverEnterEventArgs>();
        public UnityEvent<HoverExitEventArgs> lastHoverExited { get; } = new UnityEvent<HoverExitEventArgs>();
        public UnityEvent<SelectEnterEventArgs> selectEntered { get; } = new UnityEvent<SelectEnterEventArgs>();
        public UnityEvent<SelectExitEventArgs> selectExited { get; } = new UnityEvent<SelectExitEventArgs>();
        public UnityEvent<ActivateEventArgs> activated { get; } = new UnityEvent<ActivateEventArgs>();
        public UnityEvent<DeactivateEventArgs> deactivated { get; } = new UnityEvent<DeactivateEventArgs>();

        public XRBaseInteractor selectingInteractor { get; private set; }

        internal void HoverEnter(XRBaseInteractor interactor)
        {
            m_Hovering.Add(interactor);
            if (m_Hovering.Count == 1)
                firstHoverEntered.Invoke(new HoverEnterEventArgs { interactor = interactor, interactable = this });
        }

        internal void HoverExit(XRBaseInteractor interactor)
        {
            if (m_Hovering.Remove(interactor) && m_Hovering.Count == 0)
                lastHoverExited.Invoke(new HoverExitEventArgs { interactor = interactor, interactable = this });
        }

        internal void SelectEnter(XRBaseInteractor interactor)
        {
            selectingInteractor = interactor;
            selectEntered.Invoke(new SelectEnterEventArgs { interactor = interactor, interactable = this });
        }

        internal void SelectExit(XRBaseInteractor interactor)
        {
            selectingInteractor = null;
            selectExited.Invoke(new SelectExitEventArgs { interactor = interactor, interactable = this });
        }

        internal void Activate(XRBaseInteractor interactor, bool on)
        {
            if (on)
                activated.Invoke(new ActivateEventArgs { interactor = interactor, interactable = this });
            else
                deactivated.Invoke(new DeactivateEventArgs { interactor = interactor, interactable = this });
        }
    }

    // Selected, it moves with its interactor, as its instantaneous movement type does.
    public class XRGrabInteractable : XRBaseInteractable
    {
        void LateUpdate()
        {
            if (selectingInteractor == null)
                return;
            transform.position = selectingInteractor.transform.position;
            transform.rotation = selectingInteractor.transform.rotation;
        }
    }
}
