namespace GooglePlayGames.BasicApi.Events
{
    using System;
    using System.Collections.Generic;
    using GooglePlayGames.BasicApi;

    /// <summary>
    /// A way to access, modify and view Events related to the currently
    /// signed in user.
    /// </summary>
    public interface IEventsClient
    {
        /// <summary>
        /// Fetches all events for the game.
        /// <param name="source"> Network or Cache. </param>
        /// <param name="callback"> Callback to invoke results on. </param>
        /// </summary>
        void FetchAllEvents(DataSource source,
            Action<ResponseStatus, List<IEvent>> callback);


        /// <summary>
        /// Fetches a specific event for the game.
        /// <param name="source"> Network or Cache. </param>
        /// <param name="eventId"> The ID of the event to fetch. </param>
        /// <param name="callback"> Callback to invoke results on. </param>
        /// </summary>
        void FetchEvent(DataSource source, string eventId,
            Action<ResponseStatus, IEvent> callback);

        /// <summary>
        /// Increments the event associated with the id by a specified amount.
        /// <param name="eventId"> The ID of the event to increment. </param>
        /// <param name="stepsToIncrement"> The steps to increment the event by. </param>
        /// </summary>
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
