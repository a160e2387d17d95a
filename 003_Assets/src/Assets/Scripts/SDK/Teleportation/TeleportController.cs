using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.XR.Interaction.Toolkit;

namespace Quarevo.SDK
{
    /**
     * TeleportController will manage the teleportation of the player.
     */
    public class TeleportController : MonoBehaviour
    {
        /**
         * Represent the controller's base object. The base hand
         */
        [SerializeField]
        private GameObject m_baseControllerObject;
        /**
         * Represent the controller's teleportation ray object.
         */
        [SerializeField]
        private GameObject m_teleportationControllerObject;
        /**
         * Represent the reference of the Quarevo's teleporting action.
         */
        public InputActionReference m_teleportActivationActionReference;

        /**
        * Event invoked when the teleport mode is activated.
        */
        public UnityEvent onTeleportActivate;
        /**
        * Event invoked when the teleport mode is cancelled.
        */
        public UnityEvent onTeleportCancel;

       /**
       * <summary>
       * Mandatory Unity function to initialize variable before the first frame (lancement first frame), can call zero, one or all of this function in this script,it's follow the order that are on the list.
       * </summary>
       * 
       * <seealso> https://docs.unity3d.com/ScriptReference/MonoBehaviour.Start.html</seealso>
       */
        private void Start()
        {
            m_teleportActivationActionReference.action.performed += TeleportModeActivate;
            m_teleportActivationActionReference.action.canceled += TeleportModeCancel;

            m_teleportationControllerObject.SetActive(false);
        }

        /**
        * <summary>
        * Release the teleporting action, which outlives the controller
        * </summary>
        */
        private void OnDestroy()
        {
            m_teleportActivationActionReference.action.performed -= TeleportModeActivate;
            m_teleportActivationActionReference.action.canceled -= TeleportModeCancel;
        }

        /**
         * <summary>
         * Call the event that the teleportation's button is pressed
         * </summary>
         * <param name="pObj"> Callback context</param>
         */
        private void TeleportModeActivate(InputAction.CallbackContext pObj)
        {
            onTeleportActivate.Invoke();

            if (m_teleportationControllerObject.GetComponent<XRBaseController>() != null)
            {
                m_teleportationControllerObject.GetComponent<XRBaseController>().enableInputActions = true;
            }

            // Enable XR interactor
            if (m_teleportationControllerObject.GetComponent<XRRayInteractor>() != null)
            {
                m_teleportationControllerObject.GetComponent<XRRayInteractor>().enabled = true;
            }

            m_teleportationControllerObject.SetActive(true);

        }

        /**
        * <summary>
        * Call the event that the teleportation's button is released
        * </summary>
        * <param name="pObj"> Callback context</param>
        */
        private void TeleportModeCancel(InputAction.CallbackContext pObj)
        {
            // Delay deactivation to let teleportation animation to play
            Invoke("DeactivateTeleporter", 0.1f);
        }

        /**
         * <summary>
         * Cancel ray object and invoke event on teleport cancel.
         * </summary>
         */
        private void DeactivateTeleporter()
        {
            onTeleportCancel.Invoke();

            if (m_teleportationControllerObject.GetComponent<XRBaseController>() != null)
            {
                m_teleportationControllerObject.GetComponent<XRBaseController>().enableInputActions = false;
            }

            // Disable XR interactor
            if (m_teleportationControllerObject.GetComponent<XRRayInteractor>() != null)
            {
                m_teleportationControllerObject.GetComponent<XRRayInteractor>().enabled = false;
            }

            m_teleportationControllerObject.SetActive(false);
        }

    }
}
