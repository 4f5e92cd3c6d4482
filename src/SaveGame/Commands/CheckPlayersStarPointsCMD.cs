/*
 * Recomputes the star points a player should hold from defeated prestige bosses and tops up the
 * player's inventory when it holds fewer. Execute sums the rewards across every active zone and
 * every PrestigeDifficultyType value, compares the sum with
 * InventoryModel.TotalStarPointsCurrency, and grants only a positive difference through
 * SkillPointsService.
 */
using Inventory;
using Net.Services.Inventory;
using Player;
using Prestige;
using UnityEngine;
using World;
using World.Zones;

namespace SaveGame.Commands
{
	public class CheckPlayersStarPointsCMD
	{
		private WorldController worldController;
		private InventoryModel playerInventoryModel;
		private SkillPointsService skillPointsService;
			
		public CheckPlayersStarPointsCMD()
		{
			worldController = DIFramework.AppContext.Container.GetRegisteredInstance<WorldController>();
			playerInventoryModel = DIFramework.AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
			skillPointsService = DIFramework.AppContext.Container.GetRegisteredInstance<SkillPointsService>();
		}

		public void Execute()
		{
			int totalStarPointsFromBosses = 0;

			for (int i = 0; i < worldController.WorldModel.ActiveZoneModels.Count; i++)
			{
				ZoneModel zoneModel = worldController.WorldModel.ActiveZoneModels[i];

				foreach (PrestigeDifficultyType difficultyType in System.Enum.GetValues(typeof(PrestigeDifficultyType)))
				{
					// Find the bosses the player has killed for this zone and add their star points reward
					if (zoneModel.GetNormalizedPrestigeBossProgressForDifficulty(difficultyType) == 1f)
					{
						// A difficulty counts only when its normalized boss progress is exactly
						// 1f; its SkillPointsOnCompletion is then added once for this zone.
						totalStarPointsFromBosses += zoneModel.PrestigeMultipliersModel.GetMultipliersSetForDifficultyType(difficultyType).SkillPointsOnCompletion;
					}
				}
			}


			// If the player has fewer star points than required, grant the difference
			int difference = totalStarPointsFromBosses - playerInventoryModel.TotalStarPointsCurrency;
			
			// Surplus points are never removed: with 12 earned and 9 held the grant is 3, while
			// with 9 earned and 12 held nothing happens.
			if (difference > 0)
			{
				skillPointsService.GrantSkillPoints(difference, "Correction");
			}
		}
	}
}
