/*
 * Carries a segment's name, position and optional, nullable duration.
 */
namespace GameEvents.EventData
{
    public struct SegmentEventData
    {
        public string name;
        public int position;
        public double? duration;
    }
}
