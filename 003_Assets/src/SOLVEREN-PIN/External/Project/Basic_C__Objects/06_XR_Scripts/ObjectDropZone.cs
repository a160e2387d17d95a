/*
 * Marks a spot where the object with the same ID can be dropped. Its visual root is hidden at
 * start, shown on that object's grab event unless something is already snapped in it, and hidden
 * again on the release event. ObjectBaseScript calls Snap and UnSnap to record the occupant, and
 * reads the snap settings to place itself.
 */
using UnityEngine;

namespace Quarevo.SDK
{
    /// <summary>
    /// The rigidbody is required because ObjectBaseScript finds zones through a collider's attached
    /// rigidbody.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class ObjectDropZone : MonoBehaviour
    {  
        [SerializeField]
        private string m_objectID;

        [SerializeField]
        private GameObject m_root;

        [SerializeField]
        private bool m_snapAsTransformChild;
        [SerializeField]
        private Transform m_snapTransform = null;

        private ObjectBaseScript m_snappedObject = null;

        void Start()
        {
            QuarevoSDKEventsManager.current.SubscribeQuarevoEvent(Constants.C_EVENT_GRAB_OBJECT_KEY_PREFIX + m_objectID, EnableDropZone);
            QuarevoSDKEventsManager.current.SubscribeQuarevoEvent(Constants.C_EVENT_RELEASE_OBJECT_KEY_PREFIX + m_objectID, DisableDropZone);

            m_root.SetActive(false);
        }

        private void OnDestroy()
        {
            QuarevoSDKEventsManager.current.UnsubscribeQuarevoEvent(Constants.C_EVENT_GRAB_OBJECT_KEY_PREFIX + m_objectID, EnableDropZone);
            QuarevoSDKEventsManager.current.UnsubscribeQuarevoEvent(Constants.C_EVENT_RELEASE_OBJECT_KEY_PREFIX + m_objectID, DisableDropZone);
        }

        void EnableDropZone()
        {
            // An occupied zone stays hidden when its object is grabbed.
            if (!IsOccupied())
            {
                m_root.SetActive(true);
            }     
        }

        void DisableDropZone()
        {
            m_root.SetActive(false);
        }

        public string GetDropzoneObjectID() { return m_objectID; }

        public void Snap(ObjectBaseScript pObject)
        {
            m_snappedObject = pObject;
            Debug.LogWarning("SNAP " + pObject.name);
        }

        public void UnSnap()
        {
            Debug.LogWarning("UNSNAP " + m_snappedObject.name);
            m_snappedObject = null;
        }

        /// <summary>
        /// When true, the object is parented to the snap transform at zero local position and
        /// rotation; otherwise it copies this zone's own position and rotation.
        /// </summary>
        public bool GetSnapAsTransformChild() { return m_snapAsTransformChild; }

        public Transform GetSnapTransform() { return m_snapTransform; }

        bool IsOccupied() { return m_snappedObject != null; }
    }
}
