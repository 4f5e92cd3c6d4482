namespace GooglePlayGames
{
    using System;
    using GooglePlayGames.Native;
    using GooglePlayGames.Native.PInvoke;
    using UnityEngine;
    using GooglePlayGames.BasicApi;

    /// <summary>
    /// Interface for various implementations of IPlayGamesClient.
    /// Concrete instances wrap around a Social.Local, native C++, or
    /// web socket implementation of a client.
    /// </summary>
    internal interface IClientImpl
    {
        /// <summary>
        /// Creates a platform configuration object, used to configure the
        /// native level services of the game services client.
        /// </summary>
        /// <returns>The platform configuration.</returns>
        PlatformConfiguration CreatePlatformConfiguration();

        /// <summary>
        /// Creates an auth token client.
        /// </summary>
        /// <returns>The auth token client.</returns>
        /// <param name="playerId">The local player ID.</param>
        TokenClient CreateTokenClient(string playerId, bool reset);


        /// <summary>
        /// Needs a native API client pointer. The status code and the player stats arrive together
        /// through the callback, not as a return value.
        /// </summary>
        void GetPlayerStats(IntPtr apiClientPtr,
            Action<CommonStatusCodes, PlayerStats> callback);
    }
}
