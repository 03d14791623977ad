using UnityEngine;

namespace ProjectSwing.Pickups
{
    // A heart in a segment: collecting it gives the player a life, then it goes.
    public class HeartPickup : MonoBehaviour, IPickupable
    {
        public void Pickup()
        {
            D.gameEvents.InvokePlayerGainedALife();
            Destroy(gameObject);
        }
    }
}
