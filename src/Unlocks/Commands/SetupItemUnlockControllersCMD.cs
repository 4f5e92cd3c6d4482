/*
 * Creates the four unlock checkers and hands them to two item unlock controllers, then registers
 * each controller in the app container. Buff card slots unlock by quest node level or player
 * level. Zone keys unlock by quest node completion or tutorial step. Each controller's constructor
 * already registers unowned items and forces a first check. So CatalogModel, PlayerModel and
 * InventoryService must already be registered when Execute runs.
 */
namespace Unlocks.Commands
{
	using DIFramework;
	using ItemUnlockControllers;
	using Inventory;
	using Inventory.BuffCards;
	using Net.Services.Inventory;
	using Player;
	using Quests;
	using SaveGame;

	public class SetupItemUnlockControllersCMD
	{
		public SetupItemUnlockControllersCMD() { }

		public void Execute()
		{
			UnlockCheckerBase questNodeLevelUnlockChecker = new QuestNodeLevelUnlockChecker();
			UnlockCheckerBase questNodeCompleteUnlockChecker = new QuestNodeCompleteUnlockChecker();
			UnlockCheckerBase playerLevelUnlockChecker = new Player.PlayerLevelUnlockChecker();
			UnlockCheckerBase tutorialStepUnlockChecker = new Unlocks.Player.TutorialStepUnlockChecker();
			
			BuffCardSlotsUnlockController buffCardSlotsUnlockController = new BuffCardSlotsUnlockController(new UnlockCheckerBase[] { questNodeLevelUnlockChecker, playerLevelUnlockChecker });
			AppContext.Container.RegisterInstance<BuffCardSlotsUnlockController>(buffCardSlotsUnlockController);

			ZoneKeyUnlockController zoneKeyUnlockController = new ZoneKeyUnlockController(new UnlockCheckerBase[] { questNodeCompleteUnlockChecker, tutorialStepUnlockChecker });
			AppContext.Container.RegisterInstance<ZoneKeyUnlockController>(zoneKeyUnlockController);
		}
	}
}
