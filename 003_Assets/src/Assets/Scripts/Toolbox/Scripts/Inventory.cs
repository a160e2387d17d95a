/*
 * Keeps the items put away on this object. Adding an item hides it, taking it out shows it again,
 * and each change raises onInventoryChanged. Adding an item already held throws. Taking out an
 * item that is not held still activates it and raises the event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quarevo
{
    public class Inventory : MonoBehaviour
    {
        List<InventoryItem> m_Items = new List<InventoryItem>();

        public event Action onInventoryChanged;

        /// <summary>
        /// A read-only view of the live list, so it reflects later adds and takes.
        /// </summary>
        public IReadOnlyList<InventoryItem> items => m_Items;

        // The item is put away: hidden until it is taken out.
        public void AddObject(InventoryItem item)
        {
            if (m_Items.Contains(item))
            {
                throw new ArgumentException(item.name + " is already in " + name);
            }
            m_Items.Add(item);
            item.gameObject.SetActive(false);
            onInventoryChanged?.Invoke();
        }

        public virtual void TakeObject(InventoryItem item)
        {
            m_Items.Remove(item);
            item.gameObject.SetActive(true);
            onInventoryChanged?.Invoke();
        }
    }
}
