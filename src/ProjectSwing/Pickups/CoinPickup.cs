using UnityEngine;

namespace ProjectSwing.Pickups
{
    /// <summary>
    /// A coin in a segment: collecting it counts for the round and earns currency, then it goes.
    /// </summary>
    public class CoinPickup : MonoBehaviour, IPickupable
    {
        public void Pickup()
        {
            D.roundProgressTracker.CollectCoin();
            Destroy(gameObject);
        }
    }
}
