/*
 * Turns a disk around its up axis by following a hand that holds the use button. Pressing the
 * button stores the hand and its position relative to the disk. Each fixed update while hovered
 * rotates the disk by the angle the hand moved around its center. Release, or the hand going
 * inactive, stops tracking. Awake registers the disk with GameManager, deferred to the end of the
 * frame if it is not yet there.
 */
using Quarevo.SDK;
using UnityEngine;
using UnityEngine.Events;

public class RotationDisk : GenericTellaNexObject
{
    protected Quarevo.SDK.Hand m_TrackedHand = null;

    public Rigidbody attachedRigidbody => m_Rigidbody;

    protected Vector3 m_DeltaPosition = Vector3.zero;

    protected Vector3 m_ReferenceRight;

    protected override void Awake()
    {
        GameManager gamemanager = GameManager.GetInstance();
        if(!gamemanager)
        {
            this.ExecuteAtEndOfFrame(()=>{ GameManager.GetInstance().SetRotationDisk(this); });
        }
        else
        {
            gamemanager.SetRotationDisk(this);
        }
        
        base.Awake();
    }

    /// <summary>
    /// Moves the hand onto the disk's height before converting to local space, so only horizontal
    /// motion counts.
    /// </summary>
    private Vector3 GetLocalHandPosition(Quarevo.SDK.Hand hand)
    {
        Vector3 globalHandPosition = hand.transform.position;
        globalHandPosition.y = transform.position.y;
        return transform.InverseTransformPoint(globalHandPosition);
    }

    private void UpdateReferences(Quarevo.SDK.Hand hand)
    {
        m_DeltaPosition = GetLocalHandPosition(hand);
        // Perpendicular to the hand direction in the horizontal plane; the sign of a dot product
        // with it tells which way the hand moved.
        m_ReferenceRight = Vector3.Cross(Vector3.up, m_DeltaPosition);
    }

    private void StartRotation(Quarevo.SDK.Hand hand)
    {
        m_TrackedHand = hand;
        UpdateReferences(hand);
    }

    /// <summary>
    /// Ignores a release from any hand other than the tracked one.
    /// </summary>
    private void StopRotation(Quarevo.SDK.Hand hand)
    {
        if (m_TrackedHand != hand)
        {
            return;
        }

        m_TrackedHand = null;
    }

    public override void FixedUpdateHoverObject(Quarevo.SDK.Hand hand)
    {
        if (!m_TrackedHand || m_TrackedHand != hand)
        {
            return;
        }

        if (m_TrackedHand.gameObject.activeInHierarchy == false)
        {
            StopRotation(hand);
            return;
        }

        Vector3 newPos = GetLocalHandPosition(hand);
        // Steps under 1 degree are dropped and steps over 5 are capped at 5; a 3.2 degree move
        // with a negative dot turns the disk by -3.2. References are refreshed even after a
        // dropped step, so very slow motion never adds up.
        float angle = Vector3.Angle(newPos, m_DeltaPosition);
        float sign = Mathf.Sign(Vector3.Dot(newPos, m_ReferenceRight));

        //Seuil min
        if(angle < 1f)
        {
            angle = 0;
        }

        //Seuil max
        if(angle > 5f)
        {
            angle = 5f;
        }

        angle *= sign;

        transform.Rotate(Vector3.up, angle);

        UpdateReferences(hand);
    }

    public override void OnUseButtonPressed(Quarevo.SDK.Hand hand)
    {
        StartRotation(hand);
    }

    public override void OnUseButtonReleased(Quarevo.SDK.Hand hand)
    {
        StopRotation(hand);
    }
}
