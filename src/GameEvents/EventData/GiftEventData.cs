/*
 * Carries a gift's type together with its gift and coin amounts.
 */
using ProjectSwing.Gifts.Backend;

namespace GameEvents.EventData
{
    public struct GiftEventData
    {
        public GiftType type;
        public int giftAmount;
        public int coinAmount;
    }
}
