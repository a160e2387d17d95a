namespace Quarevo.SDK
{
    public class Inventory : Quarevo.Inventory
    {
        Hand m_ClickingController;

        public void SetClickingController(Hand hand)
        {
            m_ClickingController = hand;
        }

        // The item taken out goes into the hand that clicked its slot.
        public override void TakeObject(InventoryItem item)
        {
            base.TakeObject(item);
            item.transform.position = m_ClickingController.transform.position;
            m_ClickingController.Grab(item);
        }
    }
}
