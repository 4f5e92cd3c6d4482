/*
 * Declares the SDK surface: a debug logging switch, user identity setters, tracking of events,
 * player level, tutorial steps and purchases, receipt validation, user-attribute queries, a
 * version lookup and adapter creation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lanralio.Adapters;

namespace Lanralio
{
    public interface IFlareSdk
    {
        void SetDebugLogging(Boolean debugLoggingEnabled);
        void SetPlatformUser(String platformUserId, String password);
        void SetGameUserId(String gameUserId);
        void TrackEvent(String eventName, Dictionary<String, object> payload);
        void TrackPlayerLevel(int playerLevel);
        void TrackTutorialStep(String stepName);
        void TrackTutorialCompleted();
        void TrackPurchase(Double price, String currency, String itemId, int quantity);
        void ValidateReceipt(String productId, String isoCurrencyCode, String receipt, String signature);
        Dictionary<String, String> GetTrackingUserAttributes();
        Boolean HasNewTrackingUserAttributes();
        String SdkVersion();
        /// <summary>
        /// The constraint is self-referential: each adapter type must derive from FlareSDKAdapter
        /// of itself, so InitializeAdapter hands back the concrete adapter type.
        /// </summary>
        TFlareSdkAdapter InitializeAdapter<TFlareSdkAdapter>() where TFlareSdkAdapter : FlareSDKAdapter<TFlareSdkAdapter>;
    }
}
