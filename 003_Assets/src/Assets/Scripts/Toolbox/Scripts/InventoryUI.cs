/*
 * Mirrors an Inventory into the slot buttons found under this object. SetInventoryTarget wires
 * every slot's interaction event and the inventory's change event, then refreshes once; a click on
 * a filled slot takes its item out of the inventory, which raises the change event again.
 */
using UnityEngine;

namespace Quarevo
{
    public class InventoryUI : MonoBehaviour
    {
        Inventory m_Inventory;
        InventorySlotButton[] m_Slots;

        public Inventory inventory => m_Inventory;

        public void SetInventoryTarget(Inventory target)
        {
            m_Inventory = target;
            // Inactive children are included, so hidden slots are filled as well.
            m_Slots = GetComponentsInChildren<InventorySlotButton>(true);
            foreach (InventorySlotButton slot in m_Slots)
            {
                slot.onSlotInteraction.AddListener(OnSlotInteraction);
            }
            m_Inventory.onInventoryChanged += Refresh;
            Refresh();
        }

        // Each slot shows the item of its rank, the others are empty.
        void Refresh()
        {
            for (int i = 0; i < m_Slots.Length; i++)
            {
                // With 3 items and 5 slots, slots 0 to 2 show items and slots 3 and 4 get null.
                m_Slots[i].SetItem(i < m_Inventory.items.Count ? m_Inventory.items[i] : null);
            }
        }

        void OnSlotInteraction(InventorySlotButton slot)
        {
            // An empty slot, or one whose item object was destroyed, is ignored.
            if (slot.item)
            {
                m_Inventory.TakeObject(slot.item);
            }
        }
    }
}
