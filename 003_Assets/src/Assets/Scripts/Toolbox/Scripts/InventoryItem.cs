using Quarevo.SDK;

namespace Quarevo
{
    public class InventoryItem : GenericTellaNexObject
    {
        protected virtual void Start()
        {
        }

        // An item held by a hand goes in once it is let go.
        public bool CanBeAddToInventory()
        {
            return !grabbed;
        }
    }
}
