namespace GooglePlayGames
{
    using Native.PInvoke;
    using GooglePlayGames.BasicApi;
    using System;

    /// <summary>
    /// Provides access to legacy OAuth APIs that are deprecated and will soon
    /// be removed. Uses of these API functions or derivations thereof are
    /// expressly forbidden by the Google Play games policy agreement.
    /// </summary>
    internal interface TokenClient
    {
        /// <summary>
        /// Synchronous getter; the overload below delivers the email with a status code.
        /// </summary>
        string GetEmail();

        void GetEmail(Action<CommonStatusCodes, string> callback);

        string GetAccessToken();

        /// <summary>
        /// The ID token for the given server client ID arrives through the callback.
        /// </summary>
        void GetIdToken(string serverClientId, Action<string> idTokenCallback);

        void SetRationale(string rationale);
    }
}
