/*
 * Decides whether and when to show one store offer. The first time the HUD appears, it fetches
 * bundle expiries. If the player has no entry for the showcase item, it watches the quest node
 * with zone-based index 1 in zone index 1, including zones added later. Once a quest is added to
 * that node, the next time the Quest view is hidden it waits 0.6 seconds, opens the store on the
 * item, and marks the HUD. If the player already has an entry with time remaining above zero, it
 * only marks the HUD; otherwise it does nothing.
 */
using System.Collections;
using CoRoutine;
using DIFramework;
using Player;
using Player.Commands;
using UI;
using UI.Commands;
using UI.Hud;
using World;
using World.Zones;
using World.Zones.Quests;

namespace ShowcaseStoreItem
{
	public class ShowcaseStoreItemController
	{
		private const string SHOWCASE_ITEM_ID = "ca.obdevia.guildquest.rmb0";
		private const int SHOWCASE_SPAWN_ZERO_BASED_ZONE_INDEX = 1;
		private const int SHOWCASE_SPAWN_ZERO_BASED_QUEST_INDEX = 1;
		private const float DELAY_TIME_FOR_SHOW_OFFER = 0.6f;

		private RootUIController rootUIController;
		private PlayerModel playerModel;
		private HudUIController hudUiController;

		/// <summary>
		/// Becomes true when the watched node gets a quest. Until then, hiding the Quest view is
		/// ignored.
		/// </summary>
		private bool activationTriggerReady;

		public ShowcaseStoreItemController()
		{
			rootUIController = AppContext.Container.GetRegisteredInstance<RootUIController>();
			rootUIController.HUDViewShown += onHUDViewShown;

		}

		private void onHUDViewShown(UIViewType uiViewType)
		{
			// Removing the handler here makes the setup run once, on the first HUD display only.
			rootUIController.HUDViewShown -= onHUDViewShown;

			hudUiController = AppContext.Container.GetRegisteredInstance<HudUIController>();

			new GetAllBundlesExpiriesCMD(OnGetBundlesExpiries).Execute();
		}

		private void OnGetBundlesExpiries()
		{
			playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();

			if (!playerModel.KeyToBundleTimeRemaining.ContainsKey(SHOWCASE_ITEM_ID))
			{
				ListenOnQuestBuiltToShowcaseItem();

				// This listener stays subscribed until the Quest view is hidden after the trigger
				// is ready.
				rootUIController.UIViewHidden += OnUIViewHidden;
			}
			else if ( playerModel.KeyToBundleTimeRemaining[SHOWCASE_ITEM_ID] > 0 )
			{
				hudUiController.SetShowcaseItemID(SHOWCASE_ITEM_ID);
			}
		}

		private void ListenOnQuestBuiltToShowcaseItem()
		{
			WorldModel worldModel = AppContext.Container.GetRegisteredInstance<WorldModel>();

			// If an existing zone already has the node, no listener is added for new zones.
			for (int i = 0; worldModel.AllZoneModels.Length > i; i++)
			{
				if (CheckZoneModel(worldModel.AllZoneModels[i]))
				{
					return;
				}
			}

			worldModel.ZoneModelAdded += OnZoneAdded;
		}

		private void OnZoneAdded(ZoneModel zoneModel)
		{
			if (CheckZoneModel(zoneModel))
			{
				WorldModel worldModel = AppContext.Container.GetRegisteredInstance<WorldModel>();
				worldModel.ZoneModelAdded -= OnZoneAdded;
			}
		}

		/// <summary>
		/// Returns false when the zone matches but has no node with that index, so the caller keeps
		/// listening for added zones.
		/// </summary>
		private bool CheckZoneModel(ZoneModel zoneModel)
		{
			if (zoneModel.GetZoneIndexFromID() == SHOWCASE_SPAWN_ZERO_BASED_ZONE_INDEX)
			{

				for (int i = 0; i < zoneModel.AllQuestNodeModelsInZone.Count; i++)
				{
					QuestNodeModel questNodeModel = zoneModel.AllQuestNodeModelsInZone[i];

					if (questNodeModel.ZoneBasedIndex == SHOWCASE_SPAWN_ZERO_BASED_QUEST_INDEX)
					{
						questNodeModel.QuestAdded += OnQuestAdded;
						return true;
					}
				}
			}
			return false;
		}

		private void OnUIViewHidden(UIViewType uiViewType)
		{
			if (activationTriggerReady && uiViewType == UIViewType.Quest)
			{
				// Removing the handler after the coroutine starts means the offer is shown only
				// once.
				AppContext.Container.GetRegisteredInstance<CoRoutineRunner>().StartCoroutine(DelayOffer());
				rootUIController.UIViewHidden -= OnUIViewHidden;
			}
		}

		private IEnumerator DelayOffer()
		{
			yield return new UnityEngine.WaitForSeconds(DELAY_TIME_FOR_SHOW_OFFER);
			new ShowStoreUICMD(false, false, SHOWCASE_ITEM_ID).Execute();
			hudUiController.SetShowcaseItemID(SHOWCASE_ITEM_ID);
		}

		private void OnQuestAdded(QuestNodeModel questNodeModel)
		{
			questNodeModel.QuestAdded -= OnQuestAdded;
			activationTriggerReady = true;
		}
	}
}
