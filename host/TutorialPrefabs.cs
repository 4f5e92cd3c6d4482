// What the game's prefabs and scenes hold for the tutorial, as Unity's files would: the tutorial
// view's flowchart blocks that reward the player, the HUD's root carries the Canvas under which the
// tutorial's UI arrows are placed, and the buttons whose press is a tutorial step carry a
// ButtonTutorialView set to that step (the game adds the prestige selection's itself).
using System.Linq;
using CardCollection;
using ChestInventory;
using Tutorial;
using UI.City;
using UI.Hud;
using UI.WorldMap.ZoneDetails.Pages.Prestige;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class TutorialPrefabs
	{
		public static void Declare()
		{
			Engine.Shapes[typeof(TutorialView)] = c =>
			{
				// Arriving on the first island brings a guildian for its city; leaving the city, gold.
				((TutorialView)c).flowchart.Calls.AddRange(new[]
				{
					"TravelToIsland GrantRewardItem g0", "TravelToIsland ActivateNewGuildianView 0", "CloseCity GrantRewardCurrency 1000",
				});
			};
			Engine.Companions[typeof(HudUIView)] = new[] { typeof(Canvas) };
			Engine.Shapes[typeof(MonoBehaviour)] = c =>
			{
				if (c is GuildhallCardSlotView slot) Hook(slot.UpgradeGuildhallButton, TutorialStep.SELECT_UPGRADE_20);
				if (c is PrestigeUIView prestige) Hook(prestige.confirmPrestigeButton, TutorialStep.PRESTIGE_CONFIRM_PRESTIGE_35);
			};
		}

		/// <summary>The hooks of a scene's objects, once the host has built the scene.</summary>
		public static void HookScene(string sceneName)
		{
			foreach (GameObject go in Engine.LiveObjects().Where(g => g.scene.name == sceneName))
			{
				if (go.GetComponent<ChestInventoryView>() is ChestInventoryView chest) Hook(chest.OpenSingleButton, TutorialStep.OPEN_CHEST_7);
				if (go.GetComponent<CardCollectionSceneView>() is CardCollectionSceneView collection) Hook(collection.CloseCardCollectionButton, TutorialStep.CLOSE_COLLECTION_10);
			}
		}

		private static void Hook(Button button, TutorialStep step)
		{
			if (button.GetComponent<ButtonTutorialView>() == null) button.gameObject.AddComponent<ButtonTutorialView>().SetTutorialStepID((int)step);
		}
	}
}
