using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.XR.Haptics;
using UnityEngine.XR.Interaction.Toolkit.Inputs;

namespace Quarevo.SDK
{
    [RequireComponent(typeof(Hand))]
    public class HandController : MonoBehaviour
    {
        /**
         * Reference of the hand script
         */
        private Hand m_Hand;

        /**
         * Represent if the use action(grab) button is pressed or not.
         */
        private bool m_UseButtonPressed;
        /**
         * Represent if the grab action(grab) button is pressed or not.
         */
        private bool m_GrabButtonPressed;

        #region actions

        [SerializeField]
        private InputActionProperty m_GrabAction;
        public InputActionProperty grabAction
        {
            get => m_GrabAction;
            private set => SetInputActionProperty(ref m_GrabAction, value);
        }

        [SerializeField]
        private InputActionProperty m_InteractAction;
        public InputActionProperty interactAction
        {
            get => m_InteractAction;
            private set => SetInputActionProperty(ref m_InteractAction, value);
        }

        [SerializeField]
        private InputActionProperty m_HapticDeviceAction;
        public InputActionProperty hapticDeviceAction
        {
            get => m_HapticDeviceAction;
            set => SetInputActionProperty(ref m_HapticDeviceAction, value);
        }
        #endregion

        /**
         * <summary>
         * Sets the value of an input action property, enabling/disabling the previous and new values if the script is enabled.
         * </summary>
         * 
         * <param name="pProperty">The input action property to modify</param>
         * <param name="pValue">The new value of the input action property</param>
         */
        private void SetInputActionProperty(ref InputActionProperty pProperty, InputActionProperty pValue)
        {
            if (Application.isPlaying)
            {
                InputActionPropertyExtensions.DisableDirectAction(pProperty);
            }
                

            pProperty = pValue;

            if (Application.isPlaying && isActiveAndEnabled)
            {
                InputActionPropertyExtensions.EnableDirectAction(pProperty);
            }
                
        }

        /**
        * <summary>
        *  Mandatory Unity function to initialize variable before the first frame
        * </summary>
        */
        private void Awake()
        {
            m_Hand = GetComponent<Hand>();
            
            grabAction.action.performed += GrabButtonPressed;
            grabAction.action.canceled += GrabButtonReleased;

            interactAction.action.performed += InteractButtonPressed;
            interactAction.action.canceled += InteractButtonReleased;
        }
        /**
        * <summary>
        *  Mandatory Unity function to release the actions, which outlive the hand
        * </summary>
        */
        private void OnDestroy()
        {
            grabAction.action.performed -= GrabButtonPressed;
            grabAction.action.canceled -= GrabButtonReleased;

            interactAction.action.performed -= InteractButtonPressed;
            interactAction.action.canceled -= InteractButtonReleased;
        }
        /**
         * <summary>
         * Grab button is pressed and we want to activate the animation to grab the object.
         * </summary>
         */
        private void GrabButtonPressed(InputAction.CallbackContext pObj)
        {
            if (m_GrabButtonPressed)
                return;
            
            m_GrabButtonPressed = true;
            m_Hand?.GrabButtonPress();
        }
        /**
         * <summary>
         * Grab button is released and we want to activate the animation to release the object.
         * </summary>
         */
        private void GrabButtonReleased(InputAction.CallbackContext pObj)
        {
            if (!m_GrabButtonPressed)
                return;

            m_GrabButtonPressed = false;
            m_Hand?.GrabButtonRelease();
        }
        /**
         * <summary>
         * Interact button is pressed and we want to activate the interaction with the object.
         * </summary>
         */
        private void InteractButtonPressed(InputAction.CallbackContext pObj)
        {
            if (m_UseButtonPressed)
                return;

            m_UseButtonPressed = true;
            m_Hand?.InteractionButtonPress();
        }
        /**
         * <summary>
         * Interact button is released and we want to desactivate the interaction with the object.
         * </summary>
         */
        private void InteractButtonReleased(InputAction.CallbackContext pObj)
        {
            if (!m_UseButtonPressed)
                return;

            m_UseButtonPressed = false;
            m_Hand?.InteractionButtonRelease();
        }

        /**
         * <summary>
         * Trigerring hand controller amplitude and duration of the vibration on hand's controller.
         * </summary>
         * <param name="amplitude">float to initiate the amplitude of the vibration on the controller</param>
         * <param name="duration">float to initiate the duration of the vibration</param>
         */
        public bool SendHapticImpulse(float amplitude, float duration)
        {
            var device = m_HapticDeviceAction.action?.activeControl?.device;
            if (device != null)
            {
                var command = SendHapticImpulseCommand.Create(0, amplitude, duration);
                device.ExecuteCommand(ref command);
                return true;
            }

            return false;
        }
    }
}
