/*
 * Checks forging cards into another card, comparing the client inventory with the server's item
 * instances. Each test sets up the owned cards with StartOwning and then calls Forge, which walks
 * the transmute panel with four ingredient clicks. The asserts then compare stack counts, gold and
 * RemainingUses on both sides.
 */
using Xunit;

namespace Game.Tests
{
	public class TransmuteTests : OwnedCardsTest
	{
		[Fact]
		public void ForgingFourCommonCardsGivesTheRecipesCardForItsGold()
		{
			StartOwning("bc_explorer_explore", "bc_explorer_explore", "bc_explorer_explore", "bc_explorer_explore", "bc_explorer_explore");
			Forge();

			Assert.Equal(1, Card("bc_explorer_explore").StackedCount);
			Assert.NotNull(Card("bc_boss_attack"));
			Assert.NotNull(Player.InventoryModel.GetItemByID("recipe_rare_card"));
			// Four of the five stacked commons go into the forge, leaving one, and gold falls by
			// 4e5; the server's RemainingUses drops from 5 to 1 in the same way.
			Assert.Equal(GOLD - 4e5, Player.InventoryModel.GoldCurrencyAmount);
			Assert.Equal(1, OnServer("bc_explorer_explore").RemainingUses);
			Assert.Equal(Card("bc_boss_attack").InstanceID, OnServer("bc_boss_attack").ItemInstanceId);
			Assert.NotNull(OnServer("recipe_rare_card"));
		}

		[Fact]
		public void FourCardsOfNoRecipeForgeNothingAndCostNothing()
		{
			StartOwning("bc_explorer_explore", "bc_explorer_explore", "bc_explorer_explore", "bc_explorer_explore", "bc_battle_gold", "bc_battle_gold");
			// Gold is raised to 2e8 so that a lack of gold cannot be what stops this forge.
			Player.InventoryModel.GoldCurrencyAmount = 2e8;
			Forge();

			Assert.Equal(4, Card("bc_explorer_explore").StackedCount);
			Assert.Equal(2, Card("bc_battle_gold").StackedCount);
			Assert.Null(Card("bc_boss_attack"));
			Assert.Equal(2e8, Player.InventoryModel.GoldCurrencyAmount);
			Assert.Equal(4, OnServer("bc_explorer_explore").RemainingUses);
		}

		[Fact]
		public void AForgeTheServerRefusesKeepsTheCardsAndTheGold()
		{
			StartOwning("bc_explorer_explore", "bc_explorer_explore", "bc_explorer_explore", "bc_explorer_explore", "bc_explorer_explore");
			// Removing the result card from the server catalog makes the server refuse to grant
			// it.
			PlayFab.Title.Get("DEV_TITLE_ID").Catalog.RemoveAll(item => item.ItemId == "bc_boss_attack");
			Forge();

			Assert.Equal(5, Card("bc_explorer_explore").StackedCount);
			Assert.Null(Card("bc_boss_attack"));
			Assert.Equal(GOLD, Player.InventoryModel.GoldCurrencyAmount);
			Assert.Equal(5, OnServer("bc_explorer_explore").RemainingUses);
		}

		/// <summary>Puts the first four free cards of the ingredient list in the forge and forges them.</summary>
		private void Forge()
		{
			Game.Click("TransmuteButton");
			Game.Wait(1f);
			Game.Click("introDismissedButton");
			Game.Wait(3f);
			for (int i = 0; i < 4; i++) Game.Click("Ingredient(Clone)");
			Game.Wait(1f);
			Game.Click("ForgeButton");
			Game.Wait(5f);
			// The success popup is dismissed only when the result card has arrived.
			if (Card("bc_boss_attack") != null) Game.Click("DismissTranmuteSuccessButton");
			Game.Wait(2f);
		}
	}
}
