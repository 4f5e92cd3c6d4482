namespace GooglePlayGames.BasicApi.Multiplayer
{
    /**
     * Functional interface for match delegates.
     * @param match the match.
     * @param shouldAutoLaunch whether the match should autolaunch.
     */
    public delegate void MatchDelegate(TurnBasedMatch match,
        bool shouldAutoLaunch);
}
