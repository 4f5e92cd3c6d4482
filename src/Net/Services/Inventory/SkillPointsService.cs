/*
 * Makes currency-related requests through PlayFab cloud script functions: buying a star point,
 * granting skill points for a zone, and updating a guildian's star point data. Success handlers
 * check the reply through InventoryNetUtils.ParseCloudScriptResult and raise an event. A null
 * result is routed to the matching failure handler. CurrencyCollection groups four currency
 * amounts set together.
 */
using System;
using UnityEngine;
using UpdateDispatch;
using Net.Connection;
using PlayFab.ClientModels;
using PlayFab;

namespace Net.Services.Inventory
{
	/// <summary>
	/// Value holder for four currency amounts, all set by the constructor.
	/// </summary>
	public struct CurrencyCollection
	{
		public int GoldCurrency;
		public int XpCurrency;
		public int GemsCurrency;
		public int StarPointsCurrency;

		public CurrencyCollection(int goldCurrency, int xpCurrency, int gemsCurrency, int starPointsCurrency)
		{
			GoldCurrency = goldCurrency;
			XpCurrency = xpCurrency;
			GemsCurrency = gemsCurrency;
			StarPointsCurrency = starPointsCurrency;
		}
	}

	public class SkillPointsService
	{
		#region Events

		/// <summary>
		/// Carries the total skill points reported by the server and the zone ID taken from the
		/// reply.
		/// </summary>
		public event Action<int, string> SkillPointsGranted;
		public event Action GrantSkillPointsFailed;

		// Star point purchase succeeded.
		public event Action StarPointPurchased;

		#endregion Events

		private Connection.PlayFabConnection 	connection;
		private CloudScriptRevisionOption 		cloudScriptRevision;
		/// <summary>
		/// Sent with grantSkillPoints requests; the other requests don't include it.
		/// </summary>
		private string catalogVersion;

		public SkillPointsService(Connection.PlayFabConnection connection, CloudScriptRevisionOption cloudScriptRevision, string catalogVersion)
		{
			this.connection = connection;
			this.cloudScriptRevision = cloudScriptRevision;
			this.catalogVersion = catalogVersion;
		}

		//Purchases a star point through cloud script
		public void PurchaseStarPoint()
		{

			// The purchase request sends no parameters.
			var cloudScriptRequest = new ExecuteCloudScriptRequest
			{
				FunctionName = "purchaseStarPoint",
				RevisionSelection = cloudScriptRevision, GeneratePlayStreamEvent = true
			};

			PlayFabClientAPI.ExecuteCloudScript(cloudScriptRequest, onStarPointPurchased, onStarPointPurchaseFailed);
		}

		/// <summary>
		/// A script error or a missing result is handled like a request failure, so
		/// StarPointPurchased fires only when result text came back.
		/// </summary>
		private void onStarPointPurchased(ExecuteCloudScriptResult result)
		{
            string msg = InventoryNetUtils.ParseCloudScriptResult(result);
            if (msg == null)
            {
                onStarPointPurchaseFailed(null);
                return;
            }

			if(StarPointPurchased != null)
			{
				StarPointPurchased();
			}
		}

		private void onStarPointPurchaseFailed(PlayFabError error)
		{
		}

		//GrantSkillPoints for a given zoneID
		public void GrantSkillPoints(int numSkillPoints, string zoneID)
		{
			// Asks the grantSkillPoints function to grant the given amount for zoneID against the
			// stored catalog version.
			var cloudScriptRequest = new ExecuteCloudScriptRequest
			{
				FunctionName = "grantSkillPoints",
				FunctionParameter = new
				{
					val = numSkillPoints,
					zoneID = zoneID,
					catalogVersion = catalogVersion
				},
				RevisionSelection = cloudScriptRevision,
				GeneratePlayStreamEvent = true
			};

			PlayFabClientAPI.ExecuteCloudScript(cloudScriptRequest, onSkillPointsGranted, onGrantSkillPointsFailed);
		}

		/// <summary>
		/// Also called with null from onSkillPointsGranted when the reply carries no result.
		/// </summary>
		private void onGrantSkillPointsFailed(PlayFabError error)
		{
			if(GrantSkillPointsFailed != null)
			{
				GrantSkillPointsFailed();
			}
		}


		/// <summary>
		/// The reply has the form "total:zone", so "42:forest" raises SkillPointsGranted(42,
		/// "forest"). The total goes through int.Parse, so a non-numeric value throws.
		/// </summary>
		private void onSkillPointsGranted(ExecuteCloudScriptResult result) 
		{
            string msg = InventoryNetUtils.ParseCloudScriptResult(result);
            if (msg == null)
            {
                onGrantSkillPointsFailed(null);
                return;
            }

            if (SkillPointsGranted != null)
            {
                string[] rawTotalSPAndZone = msg.Trim().Split(':');
                int deserializedTotalSPValue = int.Parse(rawTotalSPAndZone[0]);
                string zoneID = rawTotalSPAndZone[1];

                SkillPointsGranted(deserializedTotalSPValue, zoneID);
            }
        }

        /// <summary>
        /// Sends the guildian instance ID and its raw star point data. No RevisionSelection is set
        /// on this request, and both result handlers ignore the reply.
        /// </summary>
        public void UpdateGuildianStarPoints(string guildianInstanceID, string rawStarPointsData)
        {
			var cloudScriptRequest = new ExecuteCloudScriptRequest
			{
				FunctionName = "updateGuildianStarPoints",
				FunctionParameter = new
				{
                    guildianInstanceID = guildianInstanceID,
                    rawStarPointsData = rawStarPointsData,
				},
                GeneratePlayStreamEvent = true
			};

			PlayFabClientAPI.ExecuteCloudScript(cloudScriptRequest, onGuildianStarPointsUpdated, onGuildianStarPointsUpdateFailed);
        }

        private void onGuildianStarPointsUpdateFailed(PlayFabError obj)
        {
        }

        private void onGuildianStarPointsUpdated(ExecuteCloudScriptResult obj)
        {
        }
    }

}
