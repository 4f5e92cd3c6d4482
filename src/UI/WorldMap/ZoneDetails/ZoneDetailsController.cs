/*
 * Drives the zone details panel for one zone at a time. The constructor hides the view, builds the
 * four page controllers on the view's sub-views and wires the view's buttons to local handlers.
 * SetZone records the zone and then takes one of two paths: it shows the locked page with the
 * detail tabs disabled, or it hands the zone to the overview, guildians and prestige page
 * controllers and opens the overview page. Next, previous, close, travel and prestige actions are
 * raised as events for an owner to act on. While a locked zone is shown, a key for that zone
 * arriving in the player's inventory switches the panel to its unlocked state.
 */
using System;
using System.Collections.Generic;
using DIFramework;
using Inventory;
using Inventory.ZoneKeys;
using Localization;
using Player;
using UI.WorldMap.ZoneDetails.Navigation;
using UI.WorldMap.ZoneDetails.Pages;
using UnityEngine;
using Unlocks;
using World;
using World.Zones;

namespace UI.WorldMap.ZoneDetails
{
	public class ZoneDetailsController
	{
		/// <summary>
		/// Maps each showable page to a localization token. NextZone and PrevZone have no entry, so
		/// onTabClicked must return before the lookup for them, or the indexer throws
		/// KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<ZoneDetailPages, string> PAGE_TO_TITLE_TOKEN = new Dictionary<ZoneDetailPages, string>()
		{
			{ ZoneDetailPages.Guildians, "global.guildians" },
			{ ZoneDetailPages.Overview, "global.overview" },
			{ ZoneDetailPages.Prestige, "global.prestige" },
			{ ZoneDetailPages.Locked, "worldmapuiview.lockedzoneinformation.lockedmessage" }
		};

		public event Action GotoNextZone;
		public event Action GotoPrevZone;
		public event Action Closed;
		public event Action<ZoneModel> TravelClicked;
		public event Action PrestigeConfirmed;

		private ZoneDetailsView zoneDetailsView;
		private InventoryModel playerInventoryModel;
		private LocalizationController localizationController;

		private ZoneLockedPageController zoneLockedPageController;
		private OverviewPageController overviewPageController;
		private GuildiansPageController guildiansPageController;
		private PrestigePageController prestigePageController;

		private ZoneModel currentZoneModel;
		private bool isCurrentZoneLocked;

		public ZoneDetailsController(ZoneDetailsView zoneDetailsView)
		{
			this.zoneDetailsView = zoneDetailsView;
			// The panel starts hidden, and ShowView makes it visible.
			zoneDetailsView.gameObject.SetActive(false);

			playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
			playerInventoryModel.ItemAdded += onItemAdded;

			localizationController = AppContext.Container.GetRegisteredInstance<LocalizationController>();

			zoneLockedPageController = new ZoneLockedPageController(zoneDetailsView.ZoneLockedPageView);
			overviewPageController = new OverviewPageController(zoneDetailsView.OverviewPageView);
			guildiansPageController = new GuildiansPageController(zoneDetailsView.GuildiansPageView);
			prestigePageController = new PrestigePageController(zoneDetailsView.PrestigePageView);

			prestigePageController.PrestigeConfirmed += onPrestigeConfirmed;

			// The next and previous buttons share the tab handler, which tells them apart by their
			// ZoneDetailPage value.
			zoneDetailsView.NextZoneButton.Clicked += onTabClicked;
			zoneDetailsView.PrevZoneButton.Clicked += onTabClicked;
			zoneDetailsView.OverviewZoneTabButton.Clicked += onTabClicked;
			zoneDetailsView.GuildiansTabButton.Clicked += onTabClicked;
			zoneDetailsView.PrestigeTabButton.Clicked += onTabClicked;
			zoneDetailsView.CloseButton.onClick.AddListener(onCloseClicked);
			zoneDetailsView.TravelButton.onClick.AddListener(onTravelClicked);
		}

		private void onPrestigeConfirmed()
		{
			if (PrestigeConfirmed != null)
				PrestigeConfirmed();
		}

		private void onTravelClicked()
		{
			// Passes the zone that SetZone last stored, or null if SetZone was never called.
			if (TravelClicked != null)
				TravelClicked(currentZoneModel);
		}

		private void onCloseClicked()
		{
			zoneDetailsView.gameObject.SetActive(false);

			if (Closed != null)
				Closed();
		}

		/// <summary>
		/// Goes through the same hide-then-raise-Closed path as the close button, for callers
		/// outside the view.
		/// </summary>
		public void Close()
		{
			onCloseClicked();
		}

		private void onTabClicked(TabButton tabButton)
		{
			if (tabButton.ZoneDetailPage == ZoneDetailPages.NextZone)
			{
				if (GotoNextZone != null)
					GotoNextZone();

				return;
			}

			if (tabButton.ZoneDetailPage == ZoneDetailPages.PrevZone)
			{
				if (GotoPrevZone != null)
					GotoPrevZone();

				return;
			}

			// Every other tab has its title translated and its page shown.
			zoneDetailsView.SetPageName(localizationController.GetTranslationForToken(PAGE_TO_TITLE_TOKEN[tabButton.ZoneDetailPage]));
			zoneDetailsView.ShowPage(tabButton.ZoneDetailPage);
		}

		private void onItemAdded(ItemModel itemModel)
		{
			ZoneKeyItemModel zoneKeyItemModel = itemModel as ZoneKeyItemModel;

			// Only matters while a locked zone is displayed; any non-key item, or having no zone
			// set yet, is ignored.
			if (!isCurrentZoneLocked || zoneKeyItemModel == null || currentZoneModel == null)
				return;

			// A key whose ZoneIndex equals the current zone's index switches the display to the
			// unlocked state in place, without running CheckZoneLocked again.
			if (currentZoneModel.GetZoneIndexFromID() == zoneKeyItemModel.ZoneIndex)
				setupAndShowInfoForCurrentZone();
		}

		public void SetZone(ZoneModel zoneModel)
		{
			currentZoneModel = zoneModel;
			zoneDetailsView.SetZoneName(zoneModel.zoneTitle);

			//LockState/Page
			isCurrentZoneLocked = zoneLockedPageController.CheckZoneLocked(zoneModel);
			// A locked zone skips the page controllers entirely, so they keep whatever zone they
			// were last given until this zone is unlocked.
			if (isCurrentZoneLocked)
			{
				zoneDetailsView.SetPageName(localizationController.GetTranslationForToken(PAGE_TO_TITLE_TOKEN[ZoneDetailPages.Locked]));
				zoneDetailsView.ShowPage(ZoneDetailPages.Locked);
				zoneDetailsView.SetDetailTabsInteractable(false);
				return;
			}

			setupAndShowInfoForCurrentZone();
		}

		public void ShowView()
		{
			zoneDetailsView.gameObject.SetActive(true);
		}

		/// <summary>
		/// The page controllers get the zone first, then the tabs are enabled and the overview is
		/// shown. The panel therefore always lands on the overview, whichever tab was selected
		/// before.
		/// </summary>
		private void setupAndShowInfoForCurrentZone()
		{
			overviewPageController.SetZone(currentZoneModel);
			guildiansPageController.SetZone(currentZoneModel);
			prestigePageController.SetZone(currentZoneModel);

			zoneDetailsView.SetDetailTabsInteractable(true);
			zoneDetailsView.SetPageName(localizationController.GetTranslationForToken(PAGE_TO_TITLE_TOKEN[ZoneDetailPages.Overview]));
			zoneDetailsView.ShowPage(ZoneDetailPages.Overview);
		}
	}
}
