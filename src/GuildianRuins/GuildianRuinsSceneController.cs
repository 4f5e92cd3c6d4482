/*
 * Builds the ruins scene from the player's inventory. For each guildian item it makes a copy,
 * pairs the copy with a monolith controller on the next free list element, and adds a nav entry
 * for it. The nav and the monoliths hand visibility back and forth: opening a monolith side panel
 * hides the nav, and closing it refreshes that guildian's nav entry and shows the nav again.
 * ShowView must run after construction, because nav selection switches away from the monolith it
 * selects. Destroy tears down the nav and every monolith.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using DIFramework;
using GuildianRuins.Monolith;
using GuildianRuins.Nav;
using Inventory;
using Inventory.Guildians;
using Inventory.BuffCards;

namespace GuildianRuins
{
	public class GuildianRuinsSceneController
	{
		public List<Camera> DisabledCameras;

		private GuildianRuinsSceneView	guildianRuinsSceneView;

		private InventoryModel					playerInventoryModel;
		private GuildianItemModel				firstGuildianItemModel;

		private NavController									navController;
		/// <summary>
		/// Keyed by the copied item models, not the inventory's own instances, so nav callbacks
		/// that pass a copy find its monolith here.
		/// </summary>
		private Dictionary<GuildianItemModel, MonolithController>	guildianItemModelToMonolithController = new Dictionary<GuildianItemModel, MonolithController>();
		private MonolithController								selectedMonolithController;


		public GuildianRuinsSceneController(GuildianRuinsSceneView guildianRuinsSceneView)
		{
			this.guildianRuinsSceneView	= guildianRuinsSceneView;

			// The inventory is read only during setup, to enumerate guildians.
			playerInventoryModel		= AppContext.Container.GetRegisteredInstance<Player.PlayerModel>().InventoryModel;

			setupNavAndMonoliths();
		}

		public void Destroy()
		{
			navController.Destroy();

			foreach (var keyValPair in guildianItemModelToMonolithController)
				keyValPair.Value.Destroy();
		}


		private void setupNavAndMonoliths()
		{
			navController					= new NavController(guildianRuinsSceneView.NavView);
			navController.GuildianSelected	+= onGuildianNavSelected;
			
			var guildianItemModels	= playerInventoryModel.GetAllItemsOfType<GuildianItemModel>();
			for (int a = 0; a < guildianItemModels.Count; a++)
			{
				// The monolith and the nav entry share this new model, filled by CopyTo from the
				// inventory item.
				var guildianCopy	= new GuildianItemModel();
				(guildianItemModels[a] as GuildianItemModel).CopyTo(guildianCopy);
				// Takes the next unused element view; this throws once the layout's containers run
				// out, so the scene caps the number of guildians.
				var monolithController	= new MonolithController(guildianRuinsSceneView.MonolithListView.GetNextFreeListElemView(guildianRuinsSceneView.MainCamera), guildianCopy);
				guildianItemModelToMonolithController.Add(guildianCopy, monolithController);
				monolithController.SidePanelOpened	+= navController.HideView;
				monolithController.SidePanelClosed	+= onMonolithSidePanelClosed;

				// Only the first guildian's nav entry is flagged as first, and it is also the
				// monolith ShowView selects.
				var firstNavEntry	= false;
				if (firstGuildianItemModel == null)
				{
					firstGuildianItemModel	= guildianCopy;
					firstNavEntry			= true;
				}

				navController.AddNavEntryForGuildian(guildianCopy, firstNavEntry);
			}
		}

		private void onMonolithSidePanelClosed(MonolithController monolithController)
		{
			navController.UpdateListElemForGuildian(monolithController.GuildianItemModel);
			navController.ShowView();
		}

		private void onGuildianNavSelected(GuildianItemModel guildianItemModel)
		{
			navController.HideView();

			// Disables the star points button on the monolith being left, so only the selected
			// monolith stays interactable.
			selectedMonolithController.SetInteractable(false);
			selectedMonolithController	= guildianItemModelToMonolithController[guildianItemModel];
			// A non-intro selection tweens the camera and plays the shift sound. The nav reappears
			// when the move tween completes.
			selectedMonolithController.OnSelected(false, navController.ShowView);
			selectedMonolithController.SetInteractable(true);
		}


		public void ShowView()
		{
			// With no guildians in the inventory, firstGuildianItemModel stays null and this
			// dictionary lookup throws.
			selectedMonolithController	= guildianItemModelToMonolithController[firstGuildianItemModel];
			selectedMonolithController.OnSelected(true, navController.ShowView);
			selectedMonolithController.SetInteractable(true);
		}

	}

}
