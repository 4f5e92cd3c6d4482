namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Data sources for things that can be fetched from the games platform.
    /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// Read from the cache if available, or from the network if not.
        /// </summary>
        ReadCacheOrNetwork = 0,

        /// <summary>
        /// Fetch from the network.
        /// </summary>
        ReadNetworkOnly = 1,
    }
}
