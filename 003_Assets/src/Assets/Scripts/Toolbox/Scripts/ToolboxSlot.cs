/*
 * Inventory slot button pressed by a physical hand. While a hand hovers in the slot's trigger with
 * grab held and nothing grabbed, the slot latches that hand, makes it the inventory's clicking
 * controller and fires onSlotInteraction.
 */
using UnityEngine;
using Quarevo;
using SDK = Quarevo.SDK;

public class ToolboxSlot : InventorySlotButton
{
    private SDK.Hand m_UsingHand;
    private SDK.Inventory m_Inventory;

    private void Start()
    {
        m_Inventory = GetComponentInParent<InventoryUI>()?.inventory?.GetComponent<SDK.Inventory>();
    }

    private void OnTriggerStay(Collider other)
    {
        var hoveringHand = other.gameObject.GetComponent<SDK.Hand>() ? other.gameObject.GetComponent<SDK.Hand>() : other.gameObject.GetComponentInParent<SDK.Hand>();
        if (hoveringHand)
        {
            // The latch makes one press fire only once; it clears when any hovering hand has grab
            // released.
            if (!m_UsingHand && CanGrab(hoveringHand))
            {
                m_UsingHand = hoveringHand;
                m_Inventory.SetClickingController(m_UsingHand);
                onSlotInteraction.Invoke(this);
            }
            else if (!hoveringHand.grabButtonPressed)
            {
                m_UsingHand = null;
            }
        }
    }

    private bool CanGrab(SDK.Hand hoveringHand)
    {
        return (hoveringHand?.grabbedObject == null && hoveringHand.grabButtonPressed);
    }
}
