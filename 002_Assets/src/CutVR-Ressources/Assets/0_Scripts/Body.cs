/*
 * Holds a body's animal type and its joints. On Awake it moves the body onto the game's rotation
 * disk and makes it follow that disk.
 */
using System.Collections.Generic;
using UnityEngine;

public class Body : MonoBehaviour
{
    [SerializeField]
    Animal m_Animal;
    public Animal animal { get { return m_Animal; } }

    [SerializeField]
    List<MeatJoint> m_Joints = new List<MeatJoint>();
    /// <summary>
    /// Returns a copy, so edits made by callers never change the stored list.
    /// </summary>
    public List<MeatJoint> meatJoints { get { return new List<MeatJoint>(m_Joints); } }

    [SerializeField]
    FollowRotation m_Follow;

    private void Awake()
    {
        RotationDisk rotDisk = GameManager.GetInstance().GetRotationDisk();
        if (!rotDisk)
        {
            Debug.LogError("Rotation disk not found");
            return;
        }
        transform.position = rotDisk.transform.position;

        // Without an assigned FollowRotation, the one on this object is used.
        if (!m_Follow)
        {
            m_Follow = GetComponent<FollowRotation>();
        }
        m_Follow.Follow(rotDisk.transform);
    }

    public void AddJoint(MeatJoint joint)
    {
        // A joint that is already listed is ignored, which keeps the entries unique.
        if (!m_Joints.Contains(joint))
        {
            m_Joints.Add(joint);
        }
    }
}
