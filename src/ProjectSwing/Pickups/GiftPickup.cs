using ProjectSwing.Gifts.Backend;
using UnityEngine;

namespace ProjectSwing.Pickups
{
    // A gift in a segment: collecting it adds a Basic gift, then it goes. GiftPickupChance decides whether it stays.
    public class GiftPickup : MonoBehaviour, IPickupable
    {
        public void Pickup()
        {
            GameEvents.SaveHelper.AddGifts(GiftType.Basic, 1);
            Destroy(gameObject);
        }
    }
}
