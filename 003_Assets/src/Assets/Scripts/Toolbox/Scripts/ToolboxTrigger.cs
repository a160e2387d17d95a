/*
 * Trigger volume that puts items into the inventory. An item that enters and can be added now is
 * added at once; otherwise it waits in a pending set. FixedUpdate polls the pending items and adds
 * each one as soon as it becomes addable, and an item that leaves the trigger is dropped from the
 * set.
 */
using System.Collections.Generic;
using UnityEngine;
using Quarevo;

public class ToolboxTrigger : InventoryTrigger
{
    private HashSet<InventoryItem> m_InteractableObjects = new HashSet<InventoryItem>();

    private void FixedUpdate()
    {
        var enumerator = m_InteractableObjects.GetEnumerator();
        while (enumerator.MoveNext())
        {
            if (enumerator.Current.CanBeAddToInventory())
            {
                var interactableLocal = enumerator.Current;
                m_InteractableObjects.Remove(interactableLocal);
                // The item has already left the pending set, so an ArgumentException from
                // AddObject just drops it.
                try
                {
                    m_Inventory.AddObject(interactableLocal);
                }
                catch (System.ArgumentException) { }
                // Changing a HashSet invalidates its enumerator, so a new one is taken after each
                // removal and the scan starts again from the beginning.
                enumerator = m_InteractableObjects.GetEnumerator();
            }
        }
    }

    private InventoryItem GetItem(GameObject other)
    {
        return other.GetComponent<InventoryItem>() ?? other.GetComponentInParent<InventoryItem>();
    }

    private void OnTriggerExit(Collider other)
    {
        var interactable = GetItem(other.gameObject);
        if (interactable && m_InteractableObjects.Contains(interactable))
        {
            m_InteractableObjects.Remove(interactable);
        }
    }

    protected override void OnTriggerEnter(Collider other)
    {
        var interactable = GetItem(other.gameObject);
        if (interactable)
        {
            if (!interactable.CanBeAddToInventory())
            {
                m_InteractableObjects.Add(interactable);
            }
            else
            {
                m_Inventory.AddObject(interactable);
            }
        }
    }
}
