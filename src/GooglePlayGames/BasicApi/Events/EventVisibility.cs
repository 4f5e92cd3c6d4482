namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// How to treat events visible to the user.
    /// </summary>
    public enum EventVisibility
    {
        /// <summary> Display events that are sufficiently interesting to the
        /// player </summary>
        Revealed = 2,

        /// <summary> Hide all events.  Use if client provides a better
        /// way to consume events </summary>
        Hidden = 1
    }
}
