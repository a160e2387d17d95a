/*
 * Snaps collider-bearing transforms onto their targets at every physics step; each following
 * object is paired with a target set in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class HandCollisionTracker : MonoBehaviour
{
    [SerializeField]
    private List<TrackTransform> m_Bones = null;

    private void FixedUpdate()
    {
        foreach (TrackTransform bone in m_Bones)
        {
            bone.followingObject.position = bone.target.position;
            bone.followingObject.rotation = bone.target.rotation;
        }
    }

    /// <summary>
    /// Runs when the component is added or reset in the editor. It lists each active child
    /// transform that has a collider once, even if it has several colliders, and leaves every
    /// target null for manual assignment.
    /// </summary>
    void Reset()
    {
        List<Collider> colliders = new List<Collider>(GetComponentsInChildren<Collider>());
        List<Transform> transforms = new List<Transform>();
        foreach (Collider collider in colliders)
        {
            if (!transforms.Contains(collider.transform))
                transforms.Add(collider.transform);
        }

        m_Bones = new List<TrackTransform>();
        foreach (Transform transform in transforms)
        {
            m_Bones.Add(new TrackTransform()
            {
                followingObject = transform
            });
        }
    }

    [System.Serializable]
    protected class TrackTransform
    {
        public Transform target = null;
        public Transform followingObject = null;
    }
}
