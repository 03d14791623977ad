using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// The visibility of an event.
    /// </summary>
    public enum EventVisibility
    {
        /// <summary>
        /// Numbering starts at 1, so default(EventVisibility), which is 0, is not a named value.
        /// </summary>
        Hidden = 1,
        Revealed = 2
    }
    
    /// <summary>A client to play games events.
    /// 
    /// BE SURE TO HAVE ENABLED EVENTS ON THE GOOGLE PLAY DEVELOPER CONSOLE
    /// </summary>
    public interface IEventsClient
    {
        /// <summary> Increments the event with the given ID by the given number of steps.
        /// </summary>
        /// <param name="eventId"> The ID of the event to increment.
        /// </param>
        /// <param name="stepsToIncrement">The number of steps to increment (must be in range
        /// [1, Int32.MaxValue]</param>
        void IncrementEvent(string eventId, uint stepsToIncrement);

        /// <summary>
        /// Both fetches report a ResponseStatus alongside their data.
        /// </summary>
        void FetchAllEvents(DataSource source, Action<ResponseStatus, List<IEvent>> callback);
        
        void FetchEvent(DataSource source, string eventId, Action<ResponseStatus, IEvent> callback);
    }
}
