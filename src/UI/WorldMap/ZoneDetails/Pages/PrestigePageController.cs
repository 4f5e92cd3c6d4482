/*
 * Connects the prestige page to zone selection and to the confirmation panel. SetZone stores the
 * zone and, when prestige is visible for it, hands it to PrestigeUIController. Confirming hides
 * the panel and the prestige button, runs SetZonePrestigeDifficultyCMD for the selected row, marks
 * the new active row and raises PrestigeConfirmed.
 */
using System;
using UI.WorldMap.ZoneDetails.Pages.Prestige;
using Tutorial;
using World.Zones;
using Player;
using UI.WorldMap.ZoneDetails.Pages.Prestige.Commands;

namespace UI.WorldMap.ZoneDetails.Pages
{
	public class PrestigePageController
	{
		public event Action PrestigeConfirmed;
		
        private PrestigePageView prestigePageView;
		private PlayerModel playerModel;

		private PrestigeUIController prestigeUIController;
		private ZoneModel selectedZoneModel;

		public PrestigePageController(PrestigePageView prestigePageView)
		{
			this.prestigePageView = prestigePageView;
			this.playerModel = DIFramework.AppContext.Container.GetRegisteredInstance<Player.PlayerModel>();

			this.prestigeUIController = new PrestigeUIController(prestigePageView.PrestigeUIView);
			this.prestigePageView.PrestigeUIView.cancelPrestigeButton.onClick.AddListener(this.OnPrestigeCanceled);
			this.prestigePageView.PrestigeUIView.confirmPrestigeButton.onClick.AddListener(this.OnPrestigeConfirmed);
		}

		private void OnPrestigeCanceled()
		{
			this.prestigePageView.PrestigeUIView.confirmPrestigePanel.SetActive(false);
		}

		private void OnPrestigeConfirmed()
		{
			this.prestigePageView.PrestigeUIView.confirmPrestigePanel.SetActive(false);
			this.prestigePageView.PrestigeUIView.PrestigeButton.gameObject.SetActive( false );
			global::Prestige.PrestigeDifficultyType newDifficulty = this.prestigeUIController.GetSelectedDifficultyType();

			// Uses the zone stored by the last SetZone call, so SetZone must run before the
			// confirm button can be used.
			SetZonePrestigeDifficultyCMD setZonePrestigeDifficultyCMD = new SetZonePrestigeDifficultyCMD( this.selectedZoneModel, newDifficulty, forceBossReset: false );
			setZonePrestigeDifficultyCMD.Execute();

			this.prestigeUIController.UpdateSelectedZoneActiveDifficultyOption(newDifficulty);

			if (this.PrestigeConfirmed != null)
				this.PrestigeConfirmed();
		}

		public void SetZone(World.Zones.ZoneModel zoneModel)
		{
			this.selectedZoneModel = zoneModel;
			// NewZoneSelected is skipped while locked, so the rows keep the previous zone's state
			// behind the locked container.
			bool unlocked = this.determinePrestigeVisibility();
			if (unlocked)
				this.prestigeUIController.NewZoneSelected(zoneModel);

			this.prestigeUIController.SetLocked(!unlocked);
		}

		private bool determinePrestigeVisibility()
		{
			// Visible for every zone once PRESTIGE_CONFIRM_PRESTIGE_35 is complete; before that,
			// only for the zone with index 0, and only after PRESTIGE_OPEN_MAP_30 is complete.
			return this.playerModel.TutorialProgressData.IsStepComplete(TutorialStep.PRESTIGE_CONFIRM_PRESTIGE_35)
				|| (this.playerModel.TutorialProgressData.IsStepComplete(TutorialStep.PRESTIGE_OPEN_MAP_30) 
				    && this.selectedZoneModel != null && this.selectedZoneModel.GetZoneIndexFromID() == 0);
		}
	}
}
