using Player;
using Tutorial;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TutorialTests : GameTest
	{
		[Fact]
		public void PlayingTheFirstQuestAdvancesTheTutorialAndSavesItsCriticalStep()
		{
			Host.Start();
			Host.Wait(20f);
			Host.Click("QuestNode0/QuestNodeUIButton");
			Host.Wait(1f);
			Host.Click("selectQuestButtonBase");
			Host.Wait(1f);
			Host.Click("CloseButton");
			Host.Wait(5f);

			PlayerModel player = AppContext.Container.GetRegisteredInstance<PlayerModel>();
			Assert.True(player.TutorialProgressData.IsStepComplete(TutorialStep.WELCOME_TO_GAME_0));
			Assert.True(player.TutorialProgressData.IsStepComplete(TutorialStep.CLOSE_QUEST_UI_3));
			Assert.Equal(player.TutorialProgressData.ProgressMask, player.LastSaveGameData.PlayerModelSaveData.TutorialProgressMask);
			Assert.Equal(new[] { "WelcomeToGame", "CloseQuestUI" }, Object.FindObjectOfType<TutorialView>().flowchart.ExecutedBlocks);
			Assert.Equal(GameObject.Find("QuestNode3").transform.position, GameObject.Find("TutorialWorldRing(Clone)").transform.position);
		}
	}
}
