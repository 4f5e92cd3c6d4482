/*
 * Holds the buy-multiple multiplier that one UI button cycles through, and prices multi-step
 * purchases from it. Each click moves to the next multiplier, wrapping to the start. A shorter
 * list is used until a tutorial step is complete. After each click the button text is refreshed
 * and MultiplierChanged is raised. The cost methods clamp the multiplier to what the model can
 * still take and sum floored per-step costs.
 */
using System;
using UnityEngine.UI;
using Localization;
using World.Zones;
using World;
using Tutorial;
using DIFramework;
using Player;
using World.Zones.Quests;
using Prestige;
using World.Zones.Guildhalls;

namespace BuyMultiple
{
	public class BuyMultipleController
	{
		/// <summary>
		/// Until SELECT_UPGRADE_20 is complete, clicks only toggle between 1 and 10.
		/// </summary>
		private static readonly int[] TUTORIAL_BUY_MULTIPLE_MULTIPLIERS = { 1, 10};
		private static readonly int[] BUY_MULTIPLE_MULTIPLIERS = { 1, 10, 50, 100, 400 };

		public event Action<int> MultiplierChanged;

		public int Multiplier;

		private TMProLocalizedText BuyMultipleButtonNumberText;
		private PlayerModel playerModel;
		/// <summary>
		/// This index is not reset when the active array switches. For example, at index 1 when the
		/// tutorial finishes, the next click moves to 50.
		/// </summary>
		private int currentMultiplierIndex;

		public BuyMultipleController()
		{
			Multiplier = BUY_MULTIPLE_MULTIPLIERS[0];
		}

		public void SetButton(Button buyMultipleButton, TMProLocalizedText BuyMultipleButtonNumberText)
		{
			// The stored text reference marks the button as set; a second call throws.
			if (this.BuyMultipleButtonNumberText != null)
			{
				throw new Exception("BuyMultipleController button may only be set once.");
			}
			this.BuyMultipleButtonNumberText = BuyMultipleButtonNumberText;

			buyMultipleButton.onClick.AddListener(onBuyMultipleClicked);
			updateButtonText();
		}

		private void onBuyMultipleClicked()
		{
			if (playerModel == null)
			{
				// PlayerModel is fetched lazily on the first click, so it must be registered by
				// then.
				playerModel = DIFramework.AppContext.Container.GetRegisteredInstance<PlayerModel>();
			}


			int[] multipliers;
			if (playerModel.TutorialProgressData.IsStepComplete(TutorialStep.SELECT_UPGRADE_20))
			{
				multipliers = BUY_MULTIPLE_MULTIPLIERS;
			}
			else
			{
				multipliers = TUTORIAL_BUY_MULTIPLE_MULTIPLIERS;
			}

			currentMultiplierIndex++;
			if(currentMultiplierIndex == multipliers.Length)
			{
				currentMultiplierIndex = 0;
			}

			Multiplier = multipliers[currentMultiplierIndex];
			updateButtonText();

			if(MultiplierChanged != null)
			{
				MultiplierChanged(Multiplier);
			}
		}

		private void updateButtonText()
		{
			BuyMultipleButtonNumberText.UpdateSingleReplacement(Multiplier.ToString());
		}

		public double GetCostForQuestLevels(QuestModel questModel, PrestigeMultipliersSet zonePrestigeMultipliersSet)
		{
			int currentQuestLevel = questModel.Level;
			int clampedMultiplier = Multiplier;
			// Example: Level 95, MaxLevel 100, Multiplier 10. Since 105 >= 100, the clamp is
			// (100-95)-1 = 4, and the loop prices levels 96 to 99.
			if (currentQuestLevel + Multiplier >= questModel.MaxLevel)
			{
				clampedMultiplier = (questModel.MaxLevel - currentQuestLevel) - 1;
			}

			double costSum = 0;
			for(int i = 1; i <= clampedMultiplier; i++)
			{
				costSum += Math.Floor(questModel.QuestTypeData.GetNextLevelCost(currentQuestLevel + i,
					questModel.NextLevelCostParams.BaseValue,
					questModel.NextLevelCostParams.GrowthRate,
					questModel.NextLevelCostParams.LimitToInfinity,
					zonePrestigeMultipliersSet));
			}
			
			return costSum;
		}

		public double GetCostForGuildhallCapacity(GuildhallModel guildhallModel)
		{
			int currentCapacity = guildhallModel.CurrentCapacity;
			int clampedMultiplier = Multiplier;
			// Example: capacity 8, max 10, Multiplier 10 gives a clamp of 2, which prices
			// capacities 8 and 9. Unlike the quest loop, i starts at 0 here, so the current value
			// is priced.
			if (currentCapacity + Multiplier >= guildhallModel.MaxCapacity)
			{
				clampedMultiplier = guildhallModel.MaxCapacity - currentCapacity;
			}

			double costSum = 0;
			for (int i = 0; i < clampedMultiplier; i++)
			{
				costSum += Math.Floor(guildhallModel.GetNextCapacityCost(currentCapacity + i));
			}

			return costSum;
		}

		public double GetCostForGuildhallSpawnTime(GuildhallModel guildhallModel)
		{
			int currentTurns = guildhallModel.SpawnTurns;
			int clampedMultiplier = Multiplier;
			// Example: SpawnTurns 12, MinSpawnTurns 5, Multiplier 10. Since 2 < 5, the clamp is 7,
			// and turns 12 down to 6 are priced. At the minimum the clamp is 0 and the cost is 0.
			if (currentTurns - Multiplier < guildhallModel.MinSpawnTurns)
			{
				clampedMultiplier = currentTurns - guildhallModel.MinSpawnTurns;
			}

			double costSum = 0;
			for (int i = 0; i < clampedMultiplier; i++)
			{
				costSum += Math.Floor(guildhallModel.GetNextSpawnTimeCost(currentTurns - i));
			}

			return costSum;
		}
	}
}
