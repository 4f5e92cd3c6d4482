/*
 * Asks the upgradeBuffCard cloud script to raise a buff card to a new zero-based level and record
 * how many cards were consumed. On success the handler gets the inventory JSON parsed from the
 * script result; on error it gets string.Empty.
 */
using Net.Connection;
using PlayFab;
using PlayFab.ClientModels;
using System;
using UnityEngine;
using Net.Services.Inventory;

namespace Net.Services.Cards
{
	public class CardUpgradeService
	{
		const string UPGRADE_BUFF_CARD_CLOUDSCRIPT = "upgradeBuffCard";

		private PlayFabConnection connection;

		public CardUpgradeService(PlayFabConnection connection)
		{
			this.connection = connection;
		}

		public void UpgradeBuffCardLevel(Action<string> handler, string buffCardItemID, string buffCardInstanceID, int newZeroBasedLevel, int totalCardConsumedCount)
		{
			PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest() {
				FunctionName = UPGRADE_BUFF_CARD_CLOUDSCRIPT,
				FunctionParameter = new {BuffCardID = buffCardItemID, BuffCardInstanceID = buffCardInstanceID, NewLevel = newZeroBasedLevel, TotalCardConsumedCount = totalCardConsumedCount},
				GeneratePlayStreamEvent = true
			},
			(result) =>
			{
				string inventoryJson = InventoryNetUtils.ParseCloudScriptResult(result);
				handler.Invoke(inventoryJson);
			},
			(error) =>
			{
				Debug.LogError("Cloudscript error handling card upgrades.");
				// An empty string is the failure signal passed to the handler.
				handler.Invoke(string.Empty);
			});
		}
	}
}
