/*
 * Tracks which interactive objects a hand is touching and routes hover, grab and use input to
 * them. Trigger and collision callbacks feed StartContact and EndContact, which keep a count per
 * object so that an object with several colliders stays touched until its last collider leaves.
 * The most recently entered object becomes the hover target. Update and FixedUpdate forward
 * per-frame calls to the grabbed object, to the hover target, and to the object being used when it
 * is not the hover target. The button methods are called from outside and go to the grabbed object
 * first, then fall back to the hover or used object.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Quarevo.SDK
{
    /// <summary>
    /// Holds one finger's type with a current and a target value; only the type is set by the
    /// constructor.
    /// </summary>
    public class Finger
    {
        public FingerType type;
        public float current;
        public float target;
        
        public Finger(FingerType type)
        {
            this.type = type;
        }
    }

    public class Hand : MonoBehaviour
    {
        [SerializeField]
        Laterality m_Laterality;
        public AHandRenderer handRenderer { get { return m_HandRenderer; } }
        [SerializeField]
        AHandRenderer m_HandRenderer;
        public Laterality laterality { get { return m_Laterality; } }
        /// <summary>
        /// Counts enter events minus exit events per object, e.g. two colliders of one object
        /// entering gives 2, and one leaving leaves 1, so the object is still in contact.
        /// </summary>
        Dictionary<GenericTellaNexObject, int> m_ContactObjects = new Dictionary<GenericTellaNexObject, int>();
        GenericTellaNexObject m_CurrentContactObject;
        /// <summary>
        /// The object that took a use press while nothing was grabbed; it is kept so the release
        /// reaches it even after the hover target has moved on.
        /// </summary>
        GenericTellaNexObject m_CurrentUsingObject;

        GenericTellaNexObject m_GrabbedObject;

        public GenericTellaNexObject grabbedObject { get { return m_GrabbedObject; } }

        bool m_GrabButtonPressed;

        public bool grabButtonPressed { get { return m_GrabButtonPressed; } }

        void Start()
        {
            handRenderer.onSwitchHandModel += delegate
            {
                // The keys are copied with ToList because ForceEndContact removes entries, and
                // changing the dictionary while enumerating it directly would throw.
                foreach (GenericTellaNexObject obj in m_ContactObjects.Keys.ToList())
                {
                    ForceEndContact(obj);
                }
            };
        }

        void Update()
        {
            m_GrabbedObject?.UpdateGrabbedObject(GenericTellaNexObject.Phase.Update);
            m_CurrentContactObject?.UpdateHoverObject(this);
            // Skips the used object when it is also the hover target, so it is not updated twice
            // in one frame.
            if (m_CurrentUsingObject != m_CurrentContactObject)
            {
                m_CurrentUsingObject?.UpdateHoverObject(this);
            }
        }

        void FixedUpdate()
        {
            m_GrabbedObject?.UpdateGrabbedObject(GenericTellaNexObject.Phase.FixedUpdate);
            m_CurrentContactObject?.FixedUpdateHoverObject(this);
            if (m_CurrentUsingObject != m_CurrentContactObject)
            {
                m_CurrentUsingObject?.FixedUpdateHoverObject(this);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            // Checks the collider first and then its parents, so a child collider of an object
            // still counts as touching that object.
            GenericTellaNexObject obj = other.GetComponent<GenericTellaNexObject>() ??
                other.GetComponentInParent<GenericTellaNexObject>();
            if (!obj) { return; }
            StartContact(obj);
        }

        private void OnTriggerExit(Collider other)
        {
            GenericTellaNexObject obj = other.GetComponent<GenericTellaNexObject>() ??
                other.GetComponentInParent<GenericTellaNexObject>();
            if (!obj) { return; }
            EndContact(obj);
        }

        private void OnCollisionEnter(Collision collision)
        {
            // A collision resolves to an object only through the other body's rigidbody; a
            // collider without one gives null and is ignored.
            GenericTellaNexObject obj = collision.rigidbody?.GetComponent<GenericTellaNexObject>();
            if (!obj) { return; }
            StartContact(obj);
        }

        private void OnCollisionExit(Collision collision)
        {
            GenericTellaNexObject obj = collision.rigidbody?.GetComponent<GenericTellaNexObject>();
            if (!obj) { return; }
            EndContact(obj);
        }


        /// <summary>
        /// Every enter adds to the count, but hover only changes when a different object arrives:
        /// the previous target ends hover and the new one starts, so the newest contact wins.
        /// </summary>
        void StartContact(GenericTellaNexObject obj)
        {
            if (!m_ContactObjects.ContainsKey(obj))
            {
                m_ContactObjects.Add(obj, 0);
            }
            m_ContactObjects[obj]++;
            if (m_CurrentContactObject?.Equals(obj) ?? false)
            {
                return;
            }
            m_CurrentContactObject?.OnEndHover(this);
            m_CurrentContactObject = obj;
            m_CurrentContactObject.OnStartHover(this);
        }

        /// <summary>
        /// Exits for unknown objects are ignored, and the method returns early while other
        /// colliders of the object still touch. At zero the object is dropped, its use is released
        /// if it asks for that on exit, and if it was the hover target the last key the dictionary
        /// enumerates takes over, or null when none is left.
        /// </summary>
        void EndContact(GenericTellaNexObject obj)
        {
            if (m_ContactObjects.ContainsKey(obj))
            {
                m_ContactObjects[obj]--;
            }
            else { return; }
            if (m_ContactObjects[obj] <= 0)
            {
                m_ContactObjects.Remove(obj);
            }
            else { return; }
            if (obj.Equals(m_CurrentUsingObject) && obj.onHandExitBehaviour == GenericTellaNexObject.OnHandExitBehaviour.StopUsing)
            {
                InteractionButtonRelease();
            }
            if (obj.Equals(m_CurrentContactObject))
            {
                m_CurrentContactObject?.OnEndHover(this);
                GenericTellaNexObject newContactObject = null;
                foreach (GenericTellaNexObject nextCandidate in m_ContactObjects.Keys)
                {
                    newContactObject = nextCandidate;
                }
                m_CurrentContactObject = m_ContactObjects.Count>0 ? newContactObject : null;
                m_CurrentContactObject?.OnStartHover(this);
            }
        }

        /// <summary>
        /// Setting the count to 0 makes EndContact's decrement reach -1, which passes the &lt;= 0
        /// test, so the object is removed however many colliders still overlap; its later exit
        /// events are then ignored.
        /// </summary>
        public void ForceEndContact(GenericTellaNexObject obj)
        {
            if (m_ContactObjects.ContainsKey(obj))
            {
                m_ContactObjects[obj] = 0;
            }
            EndContact(obj);
        }

        /// <summary>
        /// The flag is set even when nothing is touched; the hover object is only told when it is
        /// active and enabled.
        /// </summary>
        public void GrabButtonPress()
        {
            m_GrabButtonPressed = true;
            if (m_CurrentContactObject != null && m_CurrentContactObject.isActiveAndEnabled)
            {
                m_CurrentContactObject.OnGrabButtonPressed(this);
            }
        }

        /// <summary>
        /// Release goes to the grabbed object if there is one, otherwise to the hover target.
        /// </summary>
        public void GrabButtonRelease()
        {
            m_GrabButtonPressed = false;
            if (m_GrabbedObject)
            {
                m_GrabbedObject?.OnGrabButtonReleased(this);
            }
            else
            {
                m_CurrentContactObject?.OnGrabButtonReleased(this);
            }
        }

        /// <summary>
        /// A grabbed object takes the press; otherwise the hover target becomes the used object
        /// only when none is in use, so a second press before a release does not switch objects.
        /// </summary>
        public void InteractionButtonPress()
        {
            if (m_GrabbedObject)
            {
                m_GrabbedObject.OnUseButtonPressed(this);
            }
            else if (m_CurrentContactObject && !m_CurrentUsingObject)
            {
                m_CurrentContactObject.OnUseButtonPressed(this);
                m_CurrentUsingObject = m_CurrentContactObject;
            }
        }

        /// <summary>
        /// Clears the used object, so the next press without a grab can pick a new one.
        /// </summary>
        public void InteractionButtonRelease()
        {
            if (m_GrabbedObject)
            {
                m_GrabbedObject.OnUseButtonReleased(this);
            }
            else if (m_CurrentUsingObject)
            {
                m_CurrentUsingObject.OnUseButtonReleased(this);
                m_CurrentUsingObject = null;
            }
        }

        /// <summary>
        /// Non-grabbable objects are ignored and grabbing the same object again does nothing; any
        /// other held object is released first, so at most one object is held.
        /// </summary>
        public void Grab(GenericTellaNexObject obj)
        {
            if (!obj.grabbable) { return; }
            if (m_GrabbedObject == obj) { return; }
            if (m_GrabbedObject)
            {
                UnGrab();
            }
            m_GrabbedObject = obj;
            m_GrabbedObject.Grab(this);
        }

        /// <summary>
        /// The field is cleared before old.UnGrab runs, so a call back into this method during that
        /// call finds nothing to release.
        /// </summary>
        public void UnGrab()
        {
            if (m_GrabbedObject == null) { return; }
            GenericTellaNexObject old = m_GrabbedObject;
            m_GrabbedObject = null;
            old.UnGrab();
        }

    }
}
