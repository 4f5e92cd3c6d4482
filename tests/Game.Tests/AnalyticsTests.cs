/*
 * Buys zone0's first quest through the UI, then reads the events the server recorded for that
 * player. It expects one tutorial-step event for step 0 carrying the player's PlayFab ID and at
 * least one quest-unlock event. It also expects the same ID as the analytics SDK's game user ID.
 */
using System.Linq;
using DIFramework;
using Lanralio;
using PlayFab;
using Player;
using Xunit;

namespace Game.Tests
{
	public class AnalyticsTests : GameTest
	{
		[Fact]
		public void BuyingTheFirstQuestSendsItsEventsToTheServer()
		{
			StartAndBuyTheFirstQuest();

			string playFabId = AppContext.Container.GetRegisteredInstance<PlayerModel>().playFabID;
			PlayerEvent step = Players.Find(playFabId).Events.Single(e => e.EventName == "TutorialStepComplete");
			Assert.Equal(0, step.Body["Step"]);
			Assert.Equal(playFabId, step.Body["PlayerUniquePlayfabID"]);
			Assert.Contains(Players.Find(playFabId).Events, e => e.EventName == "QuestUnlocked");
			Assert.Equal(playFabId, ((FlareSdk)(object)AppContext.Container.GetRegisteredInstance<IFlareSdk>()).GameUserId);
		}
	}
}
