/*
 * Follows the tutorial's step tracking: which steps are marked complete as the player acts, what
 * the island steps grant, and how an unfinished run is rewound. The tests read and set steps on
 * the registered PlayerModel's TutorialProgressData. They reach a step either by playing through
 * the UI or by calling CompleteStep directly before acting.
 */
using Player;
using Tutorial;
using Tutorial.Commands;
using UI.GuildianInfo;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TutorialTests : GameTest
	{
		[Fact]
		public void PlayingTheFirstQuestAdvancesTheTutorialAndSavesItsCriticalStep()
		{
			StartAndBuyTheFirstQuest();
			Host.Click("CloseButton");
			Host.Wait(5f);

			PlayerModel player = AppContext.Container.GetRegisteredInstance<PlayerModel>();
			Assert.True(player.TutorialProgressData.IsStepComplete(TutorialStep.WELCOME_TO_GAME_0));
			Assert.True(player.TutorialProgressData.IsStepComplete(TutorialStep.CLOSE_QUEST_UI_3));
			// The progress mask written to the last save must equal the live mask.
			Assert.Equal(player.TutorialProgressData.ProgressMask, player.LastSaveGameData.PlayerModelSaveData.TutorialProgressMask);
			// The flowchart must have run exactly these two blocks, in this order.
			Assert.Equal(new[] { "WelcomeToGame", "CloseQuestUI" }, Object.FindObjectOfType<TutorialView>().flowchart.ExecutedBlocks);
			// The tutorial world ring must sit at QuestNode3's position.
			Assert.Equal(GameObject.Find("QuestNode3").transform.position, GameObject.Find("TutorialWorldRing(Clone)").transform.position);
		}

		[Fact]
		public void TheIslandStepsGrantAGuildianAndGold()
		{
			Host.Start();
			Host.Wait(20f);
			PlayerModel player = AppContext.Container.GetRegisteredInstance<PlayerModel>();
			// Every step up to SELECT_ISLAND_12 is completed directly, so the test begins at the
			// island part of the tutorial.
			TutorialStep[] done = { TutorialStep.WELCOME_TO_GAME_0, TutorialStep.CLOSE_QUEST_UI_3, TutorialStep.DEFEAT_BOSS_6, TutorialStep.OPEN_CHEST_7,
				TutorialStep.EQUIP_CARD_9, TutorialStep.CLOSE_COLLECTION_10, TutorialStep.OPEN_MAP_11, TutorialStep.SELECT_ISLAND_12 };
			foreach (TutorialStep step in done) player.TutorialProgressData.CompleteStep(step);
			int guildians = player.InventoryModel.GetItemByID("g0").StackedCount;

			// The zone shown again after the quest panel closes stands for the island reached.
			Host.Click("QuestNode0/QuestNodeUIButton");
			Host.Wait(1f);
			Host.Click("CloseButton");
			Host.Wait(3f);
			Assert.NotNull(Object.FindObjectOfType<GuildianDetailsUIView>());
			Assert.Equal(guildians + 1, player.InventoryModel.GetItemByID("g0").StackedCount);
			double gold = player.InventoryModel.GoldCurrencyAmount;
			Host.Click("CityUIButton");
			Host.Wait(1f);
			Host.Click("CloseCityUIViewButton");
			Host.Wait(1f);

			// Opening and then closing the city panel pays 1000 gold on top of what was held
			// before.
			Assert.Equal(gold + 1000, player.InventoryModel.GoldCurrencyAmount);
		}

		[Fact]
		public void AnUnfinishedTutorialRewindsToItsLastCriticalStep()
		{
			Host.Start();
			Host.Wait(20f);
			PlayerModel player = AppContext.Container.GetRegisteredInstance<PlayerModel>();
			TutorialStep[] done = { TutorialStep.WELCOME_TO_GAME_0, TutorialStep.CLOSE_QUEST_UI_3, TutorialStep.DEFEAT_BOSS_6, TutorialStep.OPEN_CHEST_7, TutorialStep.EQUIP_CARD_9 };
			// A fresh TutorialProgressData makes these five steps the only complete ones, whatever
			// the start had already set.
			player.TutorialProgressData = new TutorialProgressData();
			foreach (TutorialStep step in done) player.TutorialProgressData.CompleteStep(step);
			TutorialActionModel rewindPoint = null;

			new RewindTutorialCMD(point => rewindPoint = point).Execute();

			// With EQUIP_CARD_9 as the last completed step, the rewind point is OPEN_CHEST_7.
			// Steps up to DEFEAT_BOSS_6 stay complete and EQUIP_CARD_9 is cleared.
			Assert.Equal(TutorialStep.OPEN_CHEST_7, rewindPoint.TutorialStep);
			Assert.True(player.TutorialProgressData.IsStepComplete(TutorialStep.DEFEAT_BOSS_6));
			Assert.False(player.TutorialProgressData.IsStepComplete(TutorialStep.EQUIP_CARD_9));
		}
	}
}
