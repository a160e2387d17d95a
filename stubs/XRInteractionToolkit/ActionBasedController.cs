// Stand-in for the XR Interaction Toolkit's ActionBasedController: its select and activate actions, pressed by the console, select and activate for the interactor on its object.
using UnityEngine.InputSystem;
using UnityEngine.XR.Interaction.Toolkit.Inputs;

namespace UnityEngine.XR.Interaction.Toolkit
{
    public class ActionBasedController : XRBaseController
    {
        // The toolkit's defaults: the controller's own actions, enabled with it.
        [SerializeField]
        InputActionProperty m_SelectAction = new InputActionProperty(new InputAction("Select"));
        [SerializeField]
        InputActionProperty m_ActivateAction = new InputActionProperty(new InputAction("Activate"));

        public InputActionProperty activateAction => m_ActivateAction;

        void OnEnable()
        {
            m_SelectAction.EnableDirectAction();
            m_ActivateAction.EnableDirectAction();
            m_SelectAction.action.performed += Select;
            m_SelectAction.action.canceled += Deselect;
            m_ActivateAction.action.performed += Activate;
            m_ActivateAction.action.canceled += Deactivate;
        }

        void OnDisable()
        {
            m_SelectAction.action.performed -= Select;
            m_SelectAction.action.canceled -= Deselect;
            m_ActivateAction.action.performed -= Activate;
            m_ActivateAction.action.canceled -= Deactivate;
            m_SelectAction.DisableDirectAction();
            m_ActivateAction.DisableDirectAction();
        }

        // What the interaction manager does with the controller's input, when it changes; nothing while input is off.
        void Select(InputAction.CallbackContext context) => Interactor()?.Select(true);
        void Deselect(InputAction.CallbackContext context) => Interactor()?.Select(false);
        void Activate(InputAction.CallbackContext context) => Interactor()?.Activate(true);
        void Deactivate(InputAction.CallbackContext context) => Interactor()?.Activate(false);

        XRBaseInteractor Interactor() => enableInputActions ? GetComponent<XRBaseInteractor>() : null;
    }
}
