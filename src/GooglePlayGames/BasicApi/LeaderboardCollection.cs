namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Describes the circle for which to load data.
    /// </summary>
    public enum LeaderboardCollection
    {
        /// <summary>
        /// Load information for the public leaderboard.
        /// </summary>
        Public = 1,

        /// <summary>
        /// Load information for the social circle.
        /// </summary>
        Social = 2,
    }
}
