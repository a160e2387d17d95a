/*
 * A slot button that shows the name of the inventory item it holds. SetItem accepts null: Unity's
 * check on the item then treats it as no item and leaves an empty label.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Quarevo
{
    public class InventorySlotButton : MonoBehaviour
    {
        [SerializeField] protected Text m_Label;

        public UnityEvent<InventorySlotButton> onSlotInteraction = new UnityEvent<InventorySlotButton>();

        public InventoryItem item { get; private set; }

        public void SetItem(InventoryItem slotItem)
        {
            item = slotItem;
            m_Label.text = item ? item.name : "";
        }
    }
}
