using ProjectSwing.Segments;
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

        // Counted from segment 0 again in each round.
        private int _lastGiftIndex;

        public static void Initialize()
        {
            D.InvokeWhenInitialized(new GiftPickupChance().Subscribe);
        }

        private void Subscribe()
        {
            D.gameEvents.segmentSpawned += OnSegmentSpawned;
            D.gameEvents.aboutToStartNewRound += () => _lastGiftIndex = 0;
        }

        // A spawned segment's gift stays only with the chance for its index and the segments since the last gift that stayed.
        private void OnSegmentSpawned(int index, Segment segment)
        {
            foreach (var gift in segment.GetComponentsInChildren<GiftPickup>())
            {
                if (Random.value < GetChanceAux(index, index - _lastGiftIndex))
                {
                    _lastGiftIndex = index;
                }
                else
                {
                    Object.Destroy(gift.gameObject);
                }
            }
        }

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
