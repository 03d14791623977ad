using UnityEngine;

namespace ProjectSwing.Pickups
{
    // No gift early in the round or soon after one, then a chance growing per segment up to a cap.
    public class GiftPickupChance
    {
        private const int   FIRST_GIFT_SEGMENT          = 3;
        private const int   MIN_SEGMENTS_BETWEEN_GIFTS  = 5;
        private const float CHANCE_PER_SEGMENT          = 0.05f;
        private const float MAX_CHANCE                  = 0.5f;

        public float GetChanceAux(int segmentIndex, int segmentsSinceLastGift)
        {
            if (segmentIndex < FIRST_GIFT_SEGMENT || segmentsSinceLastGift < MIN_SEGMENTS_BETWEEN_GIFTS)
            {
                return 0f;
            }
            return Mathf.Min(MAX_CHANCE, (segmentsSinceLastGift - MIN_SEGMENTS_BETWEEN_GIFTS + 1) * CHANCE_PER_SEGMENT);
        }
    }
}
