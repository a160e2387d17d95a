/*
 * Connects an XR grab interactable to outline feedback, drop-zone snapping and grab and release
 * events for a single object. Awake finds the tagged outline children, hooks the interactable's
 * hover, select and activate events, and stores the starting parent. Hovering shows the grab
 * outline. Grabbing hides it, shows the action outline for objects that can be interacted with,
 * frees any drop zone the object sat in and raises a grab event keyed by the object ID. While the
 * object is grabbed, Update reads the controller's activate action each frame. On release the
 * object snaps into the first matching drop zone it touches, or else gets its default physics
 * back, and a release event is raised.
 */
using System.Collections.Generic;
using UnityEngine;
using Quarevo.SDK;
using UnityEngine.XR.Interaction.Toolkit;
using UnityEngine.Events;

namespace Quarevo.SDK
{
    [RequireComponent(typeof(XRGrabInteractable))]
    public partial class ObjectBaseScript : MonoBehaviour
    {
        /// <summary>
        /// SetHoverState maps each state to an outline colour and to the outline object's
        /// visibility.
        /// </summary>
        private enum OutlineHoverState {
            Hidden,
            CanGrab,
            CanInteract
        }

        protected GameObject m_outlineHoverObject;
        protected GameObject m_outlineActionHoverObject;

        /// <summary>
        /// The trigger counts as pressed only above this value; with 0.7, a reading of exactly 0.7
        /// is not pressed.
        /// </summary>
        [SerializeField]
        private float m_actionTriggerThreshold = 0.7f;
        /// <summary>
        /// When set, InitOutline also requires an action outline child, and grabbing shows that
        /// outline instead of hiding it.
        /// </summary>
        [SerializeField]
        protected bool m_canInteractTrigger;//Objet posé qui peut être intéragi (la télécommande TV) par exemple

        protected XRGrabInteractable m_grabInteractable;

        /// <summary>
        /// Set when the object is grabbed and cleared on release.
        /// </summary>
        protected XRBaseInteractor m_interactor = null;
        protected ActionBasedController m_controller = null;
        protected bool IsGrabbed { get; private set; } = false;

        protected bool IsActionButtonPressed { get; private set; } = false;
        protected float CurrentActionValue { get; private set; } = 0f;

        [SerializeField]
        private string m_objectID;

        [SerializeField]
        private bool m_hideHandWhenGrabbed;

        /// <summary>
        /// The zone the object was last snapped into; it is freed on the next grab.
        /// </summary>
        private ObjectDropZone m_snappedDropZone = null;

        Rigidbody m_rigidbody = null;
        /// <summary>
        /// On a release outside any drop zone, the rigidbody's kinematic flag takes this value and
        /// gravity takes the opposite.
        /// </summary>
        public bool m_isRigidbodyDefaultKinematic = false;

        /// <summary>
        /// The parent restored on grab; snapping as a child replaces it with the parent the object
        /// had at release.
        /// </summary>
        Transform m_defaultParent;

        [SerializeField]
        private bool m_releaseAtHierarchyRoot = false;

        protected void Awake()
        {
            m_grabInteractable = GetComponent<XRGrabInteractable>();

            // Outline children are found before the hover states are set below, so those calls
            // have objects to hide.
            InitOutline();

            if (m_grabInteractable != null)
            {
                m_grabInteractable.firstHoverEntered.AddListener(OnFirstHoverEnter);
                m_grabInteractable.lastHoverExited.AddListener(OnLastHoverExit);
                m_grabInteractable.selectEntered.AddListener(OnGrabObject);
                m_grabInteractable.selectExited.AddListener(OnUngrabObject);
                m_grabInteractable.activated.AddListener(OnStartActionObject);
                m_grabInteractable.deactivated.AddListener(OnStopActionObject);
            }
            else
            {
                Debug.LogError("XRGrabInteractable script not found on " + name);
            }

            m_rigidbody = GetComponent<Rigidbody>();
            if (m_rigidbody == null)
            {
                Debug.LogError("No rigidbody found on " + gameObject.name);
            }

            SetObjectHoverState(OutlineHoverState.Hidden);
            SetActionObjectHoverState(OutlineHoverState.Hidden);

            m_defaultParent = transform.parent;
        }

        private void OnDestroy()
        {
            if (m_grabInteractable != null)
            {
                m_grabInteractable.firstHoverEntered.RemoveListener(OnFirstHoverEnter);

                m_grabInteractable.lastHoverExited.RemoveListener(OnLastHoverExit);

                m_grabInteractable.selectEntered.RemoveListener(OnGrabObject);
                m_grabInteractable.selectExited.RemoveListener(OnUngrabObject);
                m_grabInteractable.activated.RemoveListener(OnStartActionObject);
                m_grabInteractable.deactivated.RemoveListener(OnStopActionObject);
            }
            else
            {
                Debug.LogError("XRGrabInteractable script not found on " + name);
            }
        }

        private void OnGrabObject(SelectEnterEventArgs pArgs)
        {
            Debug.Log("GRAB " + gameObject.name);

            // Restoring the parent undoes a snap-as-child reparenting from an earlier release.
            transform.parent = m_defaultParent;

            if (m_canInteractTrigger)
            {
                SetActionObjectHoverState(OutlineHoverState.CanInteract);
            }
            else
            {
                SetActionObjectHoverState(OutlineHoverState.Hidden);
            }

            SetObjectHoverState(OutlineHoverState.Hidden);

            m_interactor = m_grabInteractable.selectingInteractor;

            // Unsnapping frees the zone, so its next grab event can show it again.
            if (m_snappedDropZone != null)
            {
                m_snappedDropZone.UnSnap();
                m_snappedDropZone = null;
            }

            IsGrabbed = true;

            // Drop zones with the same ID subscribe to this key and show themselves.
            QuarevoSDKEventsManager.current.TriggerQuarevoEvent(Constants.C_EVENT_GRAB_OBJECT_KEY_PREFIX + m_objectID, null);
        }

        private void OnUngrabObject(SelectExitEventArgs pArgs)
        {
            Debug.Log("UNGRAB " + gameObject.name);

            SetActionObjectHoverState(OutlineHoverState.Hidden);

            m_interactor = null;

            IsGrabbed = false;
            // Action values are reset so a press held during release does not persist into the
            // next grab.
            CurrentActionValue = 0f;
            IsActionButtonPressed = false;

            // The first zone still overlapped wins, e.g. with zones A then B entered, the object
            // snaps to A.
            if (m_collidedDropZoneList.Count > 0)
            {
                m_collidedDropZoneList[0].Snap(this);

                m_snappedDropZone = m_collidedDropZoneList[0];

                if (m_collidedDropZoneList[0].GetSnapAsTransformChild())
                {
                    // The current parent is saved first so that the next grab puts the object back
                    // under it.
                    m_defaultParent = transform.parent;
                    transform.parent = m_collidedDropZoneList[0].GetSnapTransform();
                    transform.localPosition = Vector3.zero;
                    transform.localRotation = Quaternion.identity;
                }
                else
                {
                    transform.position = m_collidedDropZoneList[0].transform.position;
                    transform.rotation = m_collidedDropZoneList[0].transform.rotation;
                }

                // Kinematic keeps the snapped object from being moved by physics.
                m_rigidbody.isKinematic = true;
            }
            else
            {
                m_rigidbody.isKinematic = m_isRigidbodyDefaultKinematic;
                m_rigidbody.useGravity = !m_isRigidbodyDefaultKinematic;

                if (m_releaseAtHierarchyRoot)
                {
                    transform.parent = null;
                }
            }

            // Zones with the same ID subscribe to this key and hide themselves.
            QuarevoSDKEventsManager.current.TriggerQuarevoEvent(Constants.C_EVENT_RELEASE_OBJECT_KEY_PREFIX + m_objectID, null);
        }

        private void OnStartActionObject(ActivateEventArgs pArgs)
        {
            Debug.Log("START ACTION");
        }

        private void OnStopActionObject(DeactivateEventArgs pArgs)
        {
            Debug.Log("STOP ACTION");
        }

        private void OnFirstHoverEnter(HoverEnterEventArgs pArgs)
        {
            SetObjectHoverState(OutlineHoverState.CanGrab);
        }

        private void OnLastHoverExit(HoverExitEventArgs pArgs)
        {
            SetObjectHoverState(OutlineHoverState.Hidden);
        }

        /// <summary>
        /// Hidden also resets the colour to gray before deactivating, so the outline never keeps an
        /// old colour while off.
        /// </summary>
        private void SetHoverState(GameObject pHoverObject, OutlineHoverState pHoverState)
        {
            switch(pHoverState)
            {
                case OutlineHoverState.CanGrab:
                    SetOutlineHoverColor(pHoverObject, Constants.C_XR_CAN_GRAB_COLOR);
                    pHoverObject.SetActive(true);
                    break;
                    case OutlineHoverState.CanInteract:
                    SetOutlineHoverColor(pHoverObject, Constants.C_XR_CAN_INTERACT_COLOR);
                    pHoverObject.SetActive(true);
                    break;

                    case OutlineHoverState.Hidden:
                    SetOutlineHoverColor(pHoverObject, Color.gray);
                    pHoverObject.SetActive(false);
                    break;

                default:
                Debug.LogError("Unknown hover state !");
                break;
            }
        }

        private void SetObjectHoverState(OutlineHoverState pHoverState)
        {
            if(m_outlineHoverObject != null)
            {
                SetHoverState(m_outlineHoverObject, pHoverState);
            }
        }

        private void SetActionObjectHoverState(OutlineHoverState pHoverState)
        {
            if (m_outlineActionHoverObject != null)
            {
                SetHoverState(m_outlineActionHoverObject, pHoverState);
            }
        }

        private void SetOutlineHoverColor(GameObject pOutlineObject, Color pColor)
        {
            // Reading renderer.material gives this renderer its own material instance, so the
            // colour change does not reach other renderers.
            pOutlineObject.GetComponent<Renderer>().material.SetColor("g_vOutlineColor", pColor);
        }

        /// <summary>
        /// Only direct children are scanned, and the first child with each tag wins; a child can
        /// fill only one of the two slots. An error is logged when the grab outline is missing, or
        /// when the action outline is missing for an object that can be interacted with.
        /// </summary>
        void InitOutline()
        {
            foreach (Transform child in transform)
            {
                if (child.tag == Constants.C_GRAB_OUTLINE_TAG && m_outlineHoverObject == null)
                {
                    m_outlineHoverObject = child.gameObject;
                }
                else if (child.tag == Constants.C_ACTION_OUTLINE_TAG && m_outlineActionHoverObject == null)
                {
                    m_outlineActionHoverObject = child.gameObject;
                }
            }

            if (m_outlineHoverObject == null || (m_outlineActionHoverObject == null && m_canInteractTrigger))
            {
                Debug.LogError("The object " + gameObject.name + " has no outline child with a " + Constants.C_GRAB_OUTLINE_TAG + " tag, or has an action but has no action outline child with a " + Constants.C_ACTION_OUTLINE_TAG + " tag");
            }
        }

        protected virtual void Update()
        {
            // Reads the trigger only while grabbed and when IsControllerActionBased succeeds; that
            // call also writes m_controller through its out parameter.
            if (IsGrabbed && IsControllerActionBased(out m_controller))
            {
                CurrentActionValue = GetActionValue(m_controller.activateAction);
                IsActionButtonPressed = CurrentActionValue > m_actionTriggerThreshold;
            }
        }

        private float GetActionValue(UnityEngine.InputSystem.InputActionProperty pInputAction)
        {
            return pInputAction.action.ReadValue<float>();
        }

        /// <summary>
        /// Overlapping drop zones whose ID matches this object, in the order they were entered.
        /// </summary>
        List<ObjectDropZone> m_collidedDropZoneList = new List<ObjectDropZone>();

        private void OnTriggerEnter(Collider other) {
            // Zones are found through the collider's attached rigidbody, which ObjectDropZone
            // requires; only zones with this object's ID are added, and never twice.
            if(other.attachedRigidbody != null && other.attachedRigidbody.GetComponent<ObjectDropZone>() != null )
            {
                ObjectDropZone dropZone = other.attachedRigidbody.GetComponent<ObjectDropZone>();
                if(dropZone.GetDropzoneObjectID() == m_objectID && !m_collidedDropZoneList.Contains(dropZone))
                {
                    m_collidedDropZoneList.Add(dropZone);
                    Debug.Log("Add dropZone collide " + m_collidedDropZoneList.Count);
                }
            }
        }

        /// <summary>
        /// Removes a matching zone when its collider is left, so release no longer snaps into it.
        /// </summary>
        private void OnTriggerExit(Collider other) {
            if (other.attachedRigidbody != null && other.attachedRigidbody.GetComponent<ObjectDropZone>() != null)
            {
                ObjectDropZone dropZone = other.attachedRigidbody.GetComponent<ObjectDropZone>();
                if (dropZone.GetDropzoneObjectID() == m_objectID && m_collidedDropZoneList.Contains(dropZone))
                {
                    m_collidedDropZoneList.Remove(dropZone);
                    Debug.Log("Remove dropZone collide " + m_collidedDropZoneList.Count);
                }
            }
        }
    }
}
