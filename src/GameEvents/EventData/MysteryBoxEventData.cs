/*
 * Carries a cosmetic's ID and whether it was already owned.
 */
namespace GameEvents.EventData
{
    public struct MysteryBoxEventData
    {
        public string cosmeticId;
        public bool wasOwned;
    }
}
