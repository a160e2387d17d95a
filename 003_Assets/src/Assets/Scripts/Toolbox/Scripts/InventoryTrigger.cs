/*
 * Base for trigger components that act on the Inventory found in Awake on this object or one of
 * its parents.
 */
using UnityEngine;

namespace Quarevo
{
    public abstract class InventoryTrigger : MonoBehaviour
    {
        protected Inventory m_Inventory;

        void Awake()
        {
            m_Inventory = GetComponentInParent<Inventory>();
        }

        protected abstract void OnTriggerEnter(Collider other);
    }
}
