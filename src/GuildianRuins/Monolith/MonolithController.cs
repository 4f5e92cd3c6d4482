/*
 * Drives one guildian's monolith: construction spawns the card view, builds the stats list and the
 * star points panel, and wires their events together. Clicking the stats star points button moves
 * the camera to the panel and raises SidePanelOpened. Closing the panel moves the camera back and
 * updates the spent count. If the ascended state changed, it respawns the card with an upgrade or
 * downgrade effect. It then raises SidePanelClosed. The star points button starts disabled and is
 * enabled through SetInteractable or after the camera returns to center.
 */
using System;
using GuildianRuins.Monolith.StarPoints;
using GuildianRuins.Monolith.Stats;
using Inventory;
using Inventory.BuffCards;
using Inventory.Guildians;
using Inventory.Guildians.Commands;
using Sounds;
using UnityEngine;

namespace GuildianRuins.Monolith
{
	public class MonolithController
	{
		public event Action							SidePanelOpened;
		public event Action<MonolithController>		SidePanelClosed;

		public GuildianItemModel	GuildianItemModel;

		private MonolithListElemView	monolithListElemView;
		private StatsListController		statsListController;
		private MonolithStarPointsController monolithStarPointsController;
		/// <summary>
		/// Ascension state captured when the star points panel opens, compared on close to detect
		/// moving into or out of the ascended state.
		/// </summary>
		private int						originalGuildianAscensionState;


		public MonolithController(MonolithListElemView monolithListElemView, GuildianItemModel guildianItemModel)
		{
			this.monolithListElemView	= monolithListElemView;
			GuildianItemModel			= guildianItemModel;

			setupCardView();
			setupStats();
			setupStarPoints();
			setupEquipCards();
		}


		public void Destroy()
		{
			// Unhooks the handlers added in setupStats and setupStarPoints.
			statsListController.ShowStarPointsClicked	-= onShowStarPointsClicked;
			monolithStarPointsController.StarPointsChanged	-= statsListController.UpdateAllStats;
			monolithStarPointsController.Closed						-= onStarPointsClosed;
		}


		private void setupCardView()
		{
			// The spawn finishes through onGuildianCardSpawned, which places the card on this
			// monolith's element view.
			var spawnUnitCardViewCMD	= new SpawnGuildianCardViewCMD(GuildianItemModel, GuildianRuinsSceneView.RENDER_LAYER, 0.0f, null, onGuildianCardSpawned);
			spawnUnitCardViewCMD.Execute();
		}

		private void onGuildianCardSpawned(ItemCardView itemCardView, ItemModel itemModel)
		{
			monolithListElemView.SetCardView(itemCardView);
		}


		private void setupStats()
		{
			statsListController	= new StatsListController(monolithListElemView.StatsListView, GuildianItemModel);
			// Stays disabled until the monolith is selected.
			statsListController.SetStarPointsButtonInteractable(false);
			statsListController.ShowStarPointsClicked	+= onShowStarPointsClicked;
			statsListController.UpdateNumStarPointsUsed(GuildianItemModel.StarPointsModel.GetTotalNumStarPointsSpent());
		}

		private void setupStarPoints()
		{
			monolithStarPointsController		= new MonolithStarPointsController(monolithListElemView.MonolithStarPointsView, GuildianItemModel);
			monolithStarPointsController.StarPointsChanged	+= statsListController.UpdateAllStats;
			monolithStarPointsController.Closed						+= onStarPointsClosed;
		}

		private void onStarPointsClosed(bool changesApplied)
		{
			// The star points button is re-enabled only once the camera has finished returning to
			// center.
			monolithListElemView.TweenCameraToCenter(false, () => { statsListController.SetStarPointsButtonInteractable(true); });

			if (changesApplied)
			{
				statsListController.UpdateNumStarPointsUsed(GuildianItemModel.StarPointsModel.GetTotalNumStarPointsSpent());

				// Zero-based state 4 counts as ascended, as in AscensionController. For example, 3
				// then 4 spawns a card with the upgrade effect, 4 then 3 uses the downgrade
				// effect, and 2 then 3 spawns nothing.
				var wasAscended			= originalGuildianAscensionState == 4;
				var isGuildianAscended	= GuildianItemModel.StarPointsModel.GetZeroBasedAscensionState() == 4;

				if (wasAscended != isGuildianAscended)
				{
					var spawnUnitCardViewCMD	= new SpawnGuildianCardViewCMD(GuildianItemModel,
																								GuildianRuinsSceneView.RENDER_LAYER,
																								0.0f,
																								null,
																								(ItemCardView itemCardView, ItemModel itemModel) =>
																					{
																						// isGuildianAscended is captured by the lambda, so
																						// the effect follows the state at close time.
																						if (isGuildianAscended)
																							monolithListElemView.PlayUpgradeCardViewTween(itemCardView);
																						else
																							monolithListElemView.PlayDowngradeCardViewTween(itemCardView);
																					});
					spawnUnitCardViewCMD.Execute();
				}
			}

			if (SidePanelClosed != null)
				SidePanelClosed(this);
		}

		private void onShowStarPointsClicked()
		{
			statsListController.SetStarPointsButtonInteractable(false);
			monolithListElemView.TweenCameraToStarPoints();
			monolithStarPointsController.ShowView();
			originalGuildianAscensionState	= GuildianItemModel.StarPointsModel.GetZeroBasedAscensionState();

			if (SidePanelOpened != null)
				SidePanelOpened();
		}


		private void setupEquipCards()
		{
		}


		public void OnSelected(bool isIntro, Action onCompleteHandler = null)
		{
			monolithListElemView.TweenCameraToCenter(isIntro, onCompleteHandler);

			// The intro selection is silent; later selections play the shift clip.
			if (!isIntro)
				SoundController.PlaySoundClip("Ascension Shift Guildian");
		}

		public void SetInteractable(bool interactable)
		{
			statsListController.SetStarPointsButtonInteractable(interactable);
		}
	}
}
