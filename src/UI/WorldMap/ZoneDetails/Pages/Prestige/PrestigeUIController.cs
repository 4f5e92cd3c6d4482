/*
 * Drives the prestige difficulty list for the selected zone. The constructor builds the option
 * rows and wires their selection events and the prestige button. NewZoneSelected then selects the
 * zone's current difficulty, refreshes every row's progress and lock state, and marks the active
 * row. It also moves the boss-progress subscription from the previous zone to the new one.
 * Selecting a row updates the description texts and shows either the prestige button or the
 * requirement text. Pressing the button opens the confirmation panel filled from the selected row.
 * NewZoneSelected must run before a row is clicked or the button pressed, since those handlers
 * read selectedZoneModel and CurrentPrestigeOptionView.
 */
using System;
using Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace UI.WorldMap.ZoneDetails.Pages.Prestige
{
	public class PrestigeUIController
	{
		private Prestige.PrestigeUIView prestigeUIView;

		private World.Zones.ZoneModel selectedZoneModel;

		private PrestigeOptionView CurrentPrestigeOptionView;

		public PrestigeUIController(Prestige.PrestigeUIView prestigeView)
		{
			this.prestigeUIView = prestigeView;
			this.prestigeUIView.PrestigeButton.onClick.AddListener(this.OnPrestigeClicked);
			this.SetupListElements();
		}

		private void SetupListElements()
		{
			this.prestigeUIView.PrestigeListView.SetupAllPrestigeOptions();
			for (int i = 0; i < this.prestigeUIView.PrestigeListView.AllPrestigeOptions.Length; i++)
			{
				PrestigeOptionView option = this.prestigeUIView.PrestigeListView.AllPrestigeOptions[i];
				option.OnPrestigeLevelSelected += this.OnPrestigeLevelSelected;

				// add tutorial view to initial selection style tutorial step
				if (option.name.Contains(global::Prestige.PrestigeDifficultyType.Stalwart.ToString()))
				{
					// The match works because PrestigeListView names each row after its
					// difficulty.
					var tutorialView = option.SelectPrestigeLevelButton.gameObject.AddComponent<ButtonTutorialView>();
					tutorialView.SetTutorialStepID((int)TutorialStep.PRESTIGE_INITIAL_PRESTIGE_SELECTION_33);
				}
			}
		}

		public void NewZoneSelected(World.Zones.ZoneModel zoneModel)
		{
			// Unsubscribes the previous zone first so progress events from a zone no longer shown
			// do not update the rows.
			if (selectedZoneModel != null)	selectedZoneModel.PrestigeBossProgressUpdated -= OnPrestigeBossProgressUpdated;
			selectedZoneModel = zoneModel;
			global::Prestige.PrestigeDifficultyType currentZoneDifficulty = zoneModel.PrestigeDifficultyType;
			// Runs after selectedZoneModel is assigned because the selection handler reads that
			// zone's multipliers and progress.
			this.OnPrestigeLevelSelected(this.prestigeUIView.PrestigeListView.AllPrestigeOptions[(int) currentZoneDifficulty]);

			foreach (global::Prestige.PrestigeDifficultyType difficulty in System.Enum.GetValues(typeof(global::Prestige.PrestigeDifficultyType)))
			{
				this.UpdatePrestigeOptionDataForDifficulty(difficulty, zoneModel);
			}

			this.UpdateSelectedZoneActiveDifficultyOption(currentZoneDifficulty);
			selectedZoneModel.PrestigeBossProgressUpdated += OnPrestigeBossProgressUpdated;
		}

		public void UpdateSelectedZoneActiveDifficultyOption(global::Prestige.PrestigeDifficultyType activeDifficulty)
		{
			foreach (global::Prestige.PrestigeDifficultyType difficulty in Enum.GetValues(typeof(global::Prestige.PrestigeDifficultyType)))
			{
				bool isSelected = difficulty == activeDifficulty;
				prestigeUIView.PrestigeListView.AllPrestigeOptions[(int) difficulty].SetActiveImageState(isSelected);
			}
		}

		private void OnPrestigeBossProgressUpdated(World.Zones.ZoneModel zoneModel)
		{
			this.UpdatePrestigeOptionDataForDifficulty(zoneModel.PrestigeDifficultyType, zoneModel);

			global::Prestige.PrestigeDifficultyType activatedDifficulty = zoneModel.PrestigeDifficultyType;
			bool shouldUnlockNextPrestigeOption = true;
			// The last difficulty has no next row, so this guards the +1 index. The flag is passed
			// as the locked state: progress 0.6 keeps the next row locked, while 1.0 unlocks it.
			if ((int)activatedDifficulty < System.Enum.GetNames(typeof(global::Prestige.PrestigeDifficultyType)).Length - 1)
			{
				shouldUnlockNextPrestigeOption = zoneModel.GetNormalizedPrestigeBossProgressForDifficulty(activatedDifficulty) < 1.0f;
				this.prestigeUIView.PrestigeListView.AllPrestigeOptions[(int) activatedDifficulty + 1].SetLockedState(shouldUnlockNextPrestigeOption);
			}
		}

		private void UpdatePrestigeOptionDataForDifficulty(global::Prestige.PrestigeDifficultyType difficulty,  World.Zones.ZoneModel zoneModel)
		{
			float prestigeBossProgress = zoneModel.GetNormalizedPrestigeBossProgressForDifficulty(difficulty);

			bool isDifficultyLocked = false;
			// Stalwart is treated as the first difficulty and is never locked; any other
			// difficulty stays locked until the one below it reaches progress 1, so 0.99 still
			// locks it.
			if (difficulty != global::Prestige.PrestigeDifficultyType.Stalwart)
			{
				float previousPrestigeBossProgress = zoneModel.GetNormalizedPrestigeBossProgressForDifficulty(difficulty - 1);
				isDifficultyLocked = previousPrestigeBossProgress < 1.0f;
			}

			this.prestigeUIView.PrestigeListView.AllPrestigeOptions[(int) difficulty].SetData(prestigeBossProgress, isDifficultyLocked);
		}

		public void SetLocked(bool locked)
		{
			this.prestigeUIView.SetLocked(locked);
		}

		public global::Prestige.PrestigeDifficultyType GetSelectedDifficultyType()
		{
			// Null until a row has been selected, which NewZoneSelected does.
			return this.CurrentPrestigeOptionView.PrestigeDifficultyType;
		}

		private void OnPrestigeClicked()
		{
			// firstTime decides whether the unlock cost line appears on the confirmation panel; it
			// is the same comparison SetZonePrestigeDifficultyCMD uses before charging gold.
			bool firstTime = this.CurrentPrestigeOptionView.PrestigeDifficultyType > this.selectedZoneModel.HighestDifficultyAttempted;
			global::Prestige.PrestigeMultipliersSet zoneMultipliersSetForNewDifficulty = selectedZoneModel.PrestigeMultipliersModel.GetMultipliersSetForDifficultyType(this.CurrentPrestigeOptionView.PrestigeDifficultyType);
			this.prestigeUIView.SetConfirmationPanelText(this.selectedZoneModel.PrestigeDifficultyType, this.CurrentPrestigeOptionView.PrestigeDifficultyType, zoneMultipliersSetForNewDifficulty.PrestigeLevelUnlockCost, firstTime);
			this.prestigeUIView.confirmPrestigePanel.SetActive(true);
		}

		private void OnPrestigeLevelSelected(PrestigeOptionView selectedPrestigeOptionView)
		{
			if (this.CurrentPrestigeOptionView != null)
			{
				this.CurrentPrestigeOptionView.PrestigeLevelSelectedBackground.enabled = false;
			}

			selectedPrestigeOptionView.PrestigeLevelSelectedBackground.enabled = true;
			this.CurrentPrestigeOptionView = selectedPrestigeOptionView;

			global::Prestige.PrestigeDifficultyType selectedDifficulty = selectedPrestigeOptionView.PrestigeDifficultyType;
			global::Prestige.PrestigeMultipliersSet zoneMultipliersSet = selectedZoneModel.PrestigeMultipliersModel.GetMultipliersSetForDifficultyType(selectedDifficulty);
			// The exact comparison with 1.0f means a row counts as complete only at full progress;
			// this drives the already-earned star points marker.
			bool prestigeIsComplete = selectedZoneModel.GetNormalizedPrestigeBossProgressForDifficulty(selectedDifficulty) == 1.0f;
			this.prestigeUIView.SetPrestigeDifficultyText(selectedDifficulty, zoneMultipliersSet.RecommendedLevel, zoneMultipliersSet.SkillPointsOnCompletion, prestigeIsComplete);


			// check whether the selected difficulty is already the zone's active one
			if( selectedDifficulty == this.selectedZoneModel.PrestigeDifficultyType )
			{
				// The active difficulty cannot be chosen again, so neither the button nor the
				// requirement text is shown.
				this.prestigeUIView.PrestigeButton.gameObject.SetActive( false );
				this.prestigeUIView.prestigeRequirmentText.gameObject.SetActive( false );
			}
			else
			{
				// If this is the lowest difficulty or the previous difficulty is complete, show prestige button
				bool canTryPrestige = this
						.CurrentPrestigeOptionView.PrestigeDifficultyType == global::Prestige.PrestigeDifficultyType.Stalwart
					|| ( this
							.selectedZoneModel
							.GetNormalizedPrestigeBossProgressForDifficulty( this.CurrentPrestigeOptionView.PrestigeDifficultyType - 1  ) == 1.0f );
				this.prestigeUIView.PrestigeButton.gameObject.SetActive( canTryPrestige );
				this.prestigeUIView.prestigeRequirmentText.gameObject.SetActive( !canTryPrestige );
			}
		}
	}
}
