/*
 * Reports four segment events to analytics: reached, completed, failed and death. All of them go
 * through one SendEvent, which builds a name and position parameter list, adds the duration when
 * there is one and appends any extra parameters, such as the death source. The constructor hands
 * Subscribe to D.InvokeWhenInitialized.
 */
using Firebase.Analytics;
using GameEvents.EventData;
using ProjectSwing.Initialization;
using ProjectSwing.Player;
using System.Collections.Generic;

namespace ProjectSwing.Analytics
{
    public class SegmentEvents
    {
        public SegmentEvents()
        {
            D.InvokeWhenInitialized(Subscribe);
        }

        private void Subscribe()
        {
            D.gameEvents.segmentReached += s =>
            {
                SendEvent("segment_reached", s);
            };
            
            D.gameEvents.segmentCompleted += s =>
            {
                SendEvent("segment_completed", s);
            };

            D.gameEvents.segmentFailed += s =>
            {
                SendEvent("segment_failed", s);
            };

            D.gameEvents.segmentDeath += (s, ds) =>
            {
                SendEvent("segment_death", s,
                    new Parameter("death_source", ds.ToString()));
            };
        }

        private void SendEvent(string eventName, SegmentEventData eventData, params Parameter[] extraParams)
        {
            // Position 0 and positions of 2 or more are logged. Any other position, such as 1 or a
            // negative value, returns without sending anything.
            if(eventData.position != 0 && eventData.position < 2)
                return;

            var parameters = new List<Parameter>
            {
                new Parameter("name", eventData.name),
                new Parameter("position", eventData.position)
            };

            // Duration is nullable, so an event without one leaves the parameter out instead of
            // sending zero.
            if (eventData.duration != null)
                parameters.Add(new Parameter("duration", eventData.duration.Value));

            // Extra parameters come after name, position and the optional duration.
            parameters.AddRange(extraParams);
            AnalyticsWrapper.LogEvent(eventName, parameters.ToArray());
        }
    }
}
