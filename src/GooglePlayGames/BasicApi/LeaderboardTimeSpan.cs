namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Describes which time span to load high scores for.
    /// </summary>
    public enum LeaderboardTimeSpan
    {
        /// <summary>
        /// Load high scores for the last day.
        /// </summary>
        Daily = 1,

        /// <summary>
        /// Load high scores for the last week.
        /// </summary>
        Weekly = 2,

        /// <summary>
        /// Load scores over the entire alloted time.
        /// </summary>
        AllTime = 3,
    }
}
