/*
 * Runs the zone HUD panel: it shows the current zone's title, its prestige difficulty and the gold
 * and XP earned per minute. While visible, it refreshes the two rates on each turn of its own
 * dispatcher. ShowView and HideView switch the panel and add or remove this controller as a turn
 * listener. onNextTurnStarted reads the zone controller stored by BuildViewForZone. The panel
 * reopens itself when another major view closes and only the HUD is left. It also unlocks a
 * quick-nav row when a matching zone key enters the inventory.
 */
namespace UI.Zone
{
	using System;
	using System.Collections.Generic;
	using DIFramework;
	using AppContext = DIFramework.AppContext;
	using Inventory.ZoneKeys;
	using Net.Services.Inventory;
	using Prestige;
	using Unlocks;
	using UnityEngine;

	public class ZoneUIController : IUIController, TurnBased.ITurnListener
	{
		public bool IsViewVisible
		{
			get
			{
				return this.zoneUIView.gameObject.activeSelf;
			}
		}
		public UIViewType UIViewType
		{
			get
			{
				return UIViewType.Zone;
			}
		}

		private ZoneUIView zoneUIView;
		private World.Zones.ZoneController zoneController;
		private World.WorldController worldController;
		private Player.PlayerModel playerModel;
		private Tutorial.TutorialProgressData playerTutorialProgressData;
		private RootUIController rootUIController;
		private TurnBased.TurnDispatcher turnDispatcher;
		private bool tutorialStepsCompleted;

		private List<ZoneQuickNavListElemView> allQuickNavElemViews = new List<ZoneQuickNavListElemView>();

		public event Action<IUIController, bool> RequestFocus;

		public event Action<IUIController> ViewHidden;

		public event Action<IUIController> ViewShown;

		public ZoneUIController(ZoneUIView zoneUIView)
		{
			this.zoneUIView = zoneUIView;

			this.worldController = AppContext.Container.GetRegisteredInstance<World.WorldController>();

			this.playerModel = AppContext.Container.GetRegisteredInstance<Player.PlayerModel>();
			this.playerModel.InventoryModel.ItemAdded += this.onItemAdded;
			// The result is cached. The step handler is attached only while the step is still
			// open, and it detaches itself once the step completes.
			this.tutorialStepsCompleted = this.playerModel.TutorialProgressData.IsStepComplete(Tutorial.TutorialStep.EQUIP_CARD_9);

			if (!this.tutorialStepsCompleted)
			{
				this.playerModel.TutorialProgressData.CompletedStep += this.onTutorialStepCompleted;
			}

			this.rootUIController = AppContext.Container.GetRegisteredInstance<RootUIController>();
			this.rootUIController.UIViewHidden += this.OnUIViewHidden;
			
			this.turnDispatcher = new TurnBased.TurnDispatcher(1, 1f);
		}

		void onTutorialStepCompleted()
		{
			if (this.playerModel.TutorialProgressData.IsStepComplete(Tutorial.TutorialStep.EQUIP_CARD_9))
			{
				this.tutorialStepsCompleted = true;
				this.playerModel.TutorialProgressData.CompletedStep -= this.onTutorialStepCompleted;
			}
		}

		void onItemAdded(Inventory.ItemModel newlyAddedItem)
		{
			// Only zone keys matter here; any other item added to the inventory is ignored.
			ZoneKeyItemModel keyItemModel = newlyAddedItem as ZoneKeyItemModel;

			if (keyItemModel == null)
			{
				return;
			}

			for (int i = 0; i < this.allQuickNavElemViews.Count; i++)
			{
				// The key's ZoneIndex is turned into a zone ID, so a key with index 4 unlocks the
				// first locked row whose ZoneID is "zone4". The loop then stops.
				if (this.allQuickNavElemViews[i].IsLocked && this.allQuickNavElemViews[i].ZoneID == "zone" + keyItemModel.ZoneIndex)
				{
					this.allQuickNavElemViews[i].SetLocked(false);
					break;
				}
			}
		}

		void OnUIViewHidden(UIViewType uiViewType)
		{
			// ensure when none of the other major view (map, quest etc...) are visible, zone ui stays on.
			if (uiViewType != UIViewType.Zone && this.rootUIController.OnlyHUDVisible())
			{
				this.ShowView();
			}
		}

		public void HideView(bool gamePaused = false)
		{
			this.zoneUIView.gameObject.SetActive(false);

			this.turnDispatcher.RemoveListener(this);

			if (this.ViewHidden != null)
			{
				this.ViewHidden(this);
			}
		}

		public void ShowView()
		{
			// With no visible zone there is nothing to show, so the panel stays hidden and no turn
			// listener is added.
			if (this.worldController.VisibleZoneController == null)
			{
				return;
			}

			this.zoneUIView.gameObject.SetActive(true);

			this.turnDispatcher.AddListener(this);

			if (this.ViewShown != null)
			{
				this.ViewShown(this);
			}
		}

		public void BuildViewForZone(World.Zones.ZoneController zoneController)
		{
			// When this replaces an earlier zone, the controller leaves the dispatcher. ShowView
			// is the only place that adds it back.
			if (this.zoneController != null)
			{
				this.turnDispatcher.RemoveListener(this);
			}

			this.zoneController = zoneController;

			this.zoneUIView.ZoneNameText.text = zoneController.ZoneModel.zoneTitle;
			this.zoneUIView.PrestigeDifficultyContainer.SetActive(zoneController.ZoneModel.PrestigeDifficultyType != PrestigeDifficultyType.Normal);
			this.zoneUIView.PrestigeDifficultyText.SetToken(PrestigeConstants.GetLocalizationTokenForDifficulty(zoneController.ZoneModel.PrestigeDifficultyType));

			// Fills the rate texts right away instead of waiting for the next turn.
			this.onNextTurnStarted();
		}

		public void onNextTurnStarted()
		{
			this.zoneUIView.GoldGenRateText.UpdateSingleReplacement(Utils.NumberUtils.GetSuffixedStringFromNumber(this.zoneController.GetGoldGenRatePerMin(), 2));
			this.zoneUIView.XPGenRateText.UpdateSingleReplacement(Utils.NumberUtils.GetSuffixedStringFromNumber(this.zoneController.GetXPGenRatePerMin(), 2));
		}
	}
}
