/*
 * PlayFab analytics backend. Each AnalyticEvent becomes a player event named by its label, with
 * its extra information copied into the body, plus the PlayFab ID, the version and a fixed origin
 * source. Failures are logged as warnings, and a successful send has no callback.
 */
using System;
using PlayFab.ClientModels;
using PlayFab;
namespace GuildQuestAnalytics
{
	public class GuildQuestPlayfabAnalytics : BaseAnalytics
	{
		public GuildQuestPlayfabAnalytics()
		{
		}

		public override void Setup()
		{

		}

		public override void SendAnalytics(AnalyticEvent analytics, string playfabID, string version)
		{
			WriteClientPlayerEventRequest request = new WriteClientPlayerEventRequest();
			request.EventName = analytics.label;
			request.Body = new System.Collections.Generic.Dictionary<string, object>();
			foreach(string key in analytics.additionalInformation.Keys)
			{
				request.Body.Add(key, analytics.additionalInformation[key]);
			}
			// These keys are added after the event's own data. An event that already carries one
			// of these keys makes Add throw before the request is sent.
			request.Body.Add("PlayerUniquePlayfabID", playfabID);
			request.Body.Add("Version", version);
			request.Body.Add("GameOriginSource", "WebGL");

			PlayFabClientAPI.WritePlayerEvent(request, null, PlayfabAnalyticsError, null);
		}

		private void PlayfabAnalyticsError(PlayFabError error)
		{
			UnityEngine.Debug.LogWarning("We had a Playfab Analytics Error:" + error.ErrorMessage);
		}
	}
}
