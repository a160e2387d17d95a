/*
 * Physical piece of a meat part. It registers itself with its parent part, reports a fall error
 * when the part first touches the floor, and can be grabbed by any hand except the knife hand
 * while grabbable. While held, its Rigidbody mass is multiplied by ten once the part is cut, and
 * the mass saved at grab time is restored on release.
 */
using System;
using UnityEngine;
using Quarevo.SDK;

[RequireComponent(typeof(Rigidbody))]
public class Meat : GenericTellaNexObject
{
    [SerializeField]
    private MeatPart m_ParentMeat;

    public MeatPart parentMeat
    {
        get { return m_ParentMeat; }
    }

    /***
     * Input:
     * param1 Meat : this Meat
     * param2 Object : can be cast as Hand
     */
    public event Action<Meat, object> AttachedToHand;

    /***
     * Input:
     * param1 Meat : this Meat
     * param2 Object : always null
     */
    public event Action<Meat, object> DetachedFromHand;

    void Start()
    {
        m_ParentMeat?.RegisterMeat(this);
        m_Rigidbody = GetComponent<Rigidbody>();
    }

    void OnCollisionEnter(Collision collision)
    {
        // Checked first, so each part reports at most one fall, whatever the number of pieces or
        // bounces.
        if (!parentMeat.falled)
        {
            var floor = collision.collider?.GetComponent<Floor>();
            if (floor)
            {
                parentMeat.SetFalled();
                GameManager.instance.MeatFallError();
            }
        }
    }

    public void SetGrabbable(bool grabbable)
    {
        m_Grabbable = grabbable;
    }

    const int __GRAB_MASS_MULTIPLIER = 10;
    float m_PreviousMass;
    protected override void OnFirstHover(Hand hand)
    {
        // Non-grabbable meat and the knife hand skip the base hover handling.
        if (!grabbable || HandManager.IsKnifeHand(hand))
            return;

        base.OnFirstHover(hand);
    }

    protected override void OnGrab(Hand hand)
    {
        base.OnGrab(hand);
        // Saved before any multiplier so OnUngrab can restore it; a mass of 0.5 becomes 5 once cut
        // and returns to 0.5 on release.
        m_PreviousMass = m_Rigidbody.mass;
        // A kinematic body gets no multiplier and raises no attach event.
        if (!m_Rigidbody.isKinematic)
        {
            if (m_ParentMeat.isCut)
            {
                ApplyMassMultiplier(null);
            }
            else
            {
                // Not cut yet, so the multiplier waits for the cut, and ApplyMassMultiplier then
                // unsubscribes itself.
                m_ParentMeat.onPartCut += ApplyMassMultiplier;
            }

            AttachedToHand?.Invoke(this, hand);
        }
    }

    protected override void OnUngrab(Hand hand)
    {
        m_Rigidbody.mass = m_PreviousMass;
        // A cut part already dropped the handler in ApplyMassMultiplier, so only an uncut part can
        // still hold it.
        if (!m_ParentMeat.isCut)
        {
            m_ParentMeat.onPartCut -= ApplyMassMultiplier;
        }

        DetachedFromHand?.Invoke(this, null);
        base.OnUngrab(hand);
    }

    void ApplyMassMultiplier(MeatPart m)
    {
        m_Rigidbody.mass *= __GRAB_MASS_MULTIPLIER;
        if (m != null)
            m.onPartCut -= ApplyMassMultiplier;
    }
}
