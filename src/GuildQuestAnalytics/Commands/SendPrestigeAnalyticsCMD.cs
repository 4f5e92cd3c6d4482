/*
 * Sends a PlayerPrestiged event for one zone, carrying the zone index, the player level and the
 * zone's prestige difficulty. It then sets a PlayerPrefs flag.
 */
using System;
using World.Zones;
using Player;
using DIFramework;
using UnityEngine;
namespace GuildQuestAnalytics.Commands
{
	public class SendPrestigeAnalyticsCMD
	{
		private const string PREFS_PRESTIGE_ANALYTICS = "PrestigeAnalytics";

		private ZoneModel zoneModel;
		private PlayerModel playerModel;
		private AnalyticsController analyticsController;

		public SendPrestigeAnalyticsCMD(ZoneModel zoneModel)
		{
			this.zoneModel = zoneModel;
			playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();
			analyticsController = AppContext.Container.GetRegisteredInstance<AnalyticsController>();
		}

		public void Execute()
		{
			// The index comes from the zone ID with "zone" removed, so "zone3" gives 3. Any other
			// remainder makes int.Parse throw, and nothing is sent.
			int zoneIndex = int.Parse(zoneModel.ID.Replace("zone", string.Empty));
			AnalyticEvent message = new AnalyticEvent(AnalyticsController.LABEL_PLAYER_PRESTIGED);
			message.AddInformation(AnalyticsController.INFO_ZONE_INDEX, zoneIndex);
			message.AddInformation(AnalyticsController.INFO_LEVEL_NUMBER, playerModel.PlayerLevelModel.Level);
			message.AddInformation(AnalyticsController.INFO_PRESTIGE_LEVEL, zoneModel.PrestigeDifficultyType);
			analyticsController.SendMessage(message);
			// The flag is only written here; the command itself never checks it.
			PlayerPrefs.SetInt(PREFS_PRESTIGE_ANALYTICS, 1);
		}
	}
}
