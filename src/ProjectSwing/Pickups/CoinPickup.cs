using UnityEngine;

namespace ProjectSwing.Pickups
{
    // A coin in a segment: collecting it counts for the round and earns currency, then it goes.
    public class CoinPickup : MonoBehaviour, IPickupable
    {
        public void Pickup()
        {
            D.roundProgressTracker.CollectCoin();
            Destroy(gameObject);
        }
    }
}
