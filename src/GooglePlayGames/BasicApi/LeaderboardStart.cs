namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Describes where to start the constructed score page from.
    /// </summary>
    public enum LeaderboardStart
    {
        /// <summary>
        /// Create the score page based off of the top scores on the
        /// leaderboard.
        /// </summary>
        TopScores = 1,

        /// <summary>
        /// Create the score page based off of the player and his surrounding
        /// friend's scores.
        /// </summary>
        PlayerCentered = 2,
    }
}
