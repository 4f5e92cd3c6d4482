/*
 * Builds and filters the transmute ingredient list. It creates one row per owned buff card and
 * guildian item, indexes the rows by item ID, and hands each filter snapshot from the filter view
 * to FilterIngredientsSCMD, which decides what shows. Row clicks are raised again as
 * IngredientSelected. ShowView starts the build as a coroutine on the shared runner. The row
 * collections are created inside buildView, so AddListEntryForItemModel,
 * ResetAndUpdateListEntryForItem and SetAllInteractable need that build to have started first.
 */
using UnityEngine;
using System.Collections;
using Inventory;
using Player;
using CoRoutine;
using Inventory.BuffCards;
using Inventory.Guildians;
using System.Collections.Generic;

namespace Transmute
{
	public class IngredientsListController
	{
		#region events

		public event System.Action<IngredientListElemView> IngredientSelected;

		#endregion event

		#region fields

		private IngredientsListView ingredientsListView;

		private InventoryModel playerInventoryModel;
		private CoRoutineRunner coRoutineRunner;

		private Dictionary<string, IngredientListElemView> itemIDToListElemView;
		private List<IngredientListElemView> allIngredientListElemViews;
		/// <summary>
		/// The last filters applied, reused by ReaApplyFilters. Until the first filter is applied
		/// it holds the struct's default values.
		/// </summary>
		private TransmuteIngredientFilters lastUsedFIlters;

		#endregion fields

		#region functions

		public IngredientsListController(IngredientsListView ingredientsListView)
		{
			this.ingredientsListView = ingredientsListView;

			playerInventoryModel = DIFramework.AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
			coRoutineRunner = DIFramework.AppContext.Container.GetRegisteredInstance<CoRoutineRunner>();
			ingredientsListView.ingredientsFilterView.Updated += onListFilterUpdated;
		}

		public void ShowView(ItemType cardItemType)
		{
			// Both accepted types start the same build. The argument is only checked, because the
			// list always holds both types and filtering picks which ones show.
			switch(cardItemType)
			{
				case ItemType.Card:
				case ItemType.Guildian:
					coRoutineRunner.StartCoroutine(buildView());
				break;

				default:
					throw new System.Exception("cardItemType must be " + ItemType.Card.ToString() + " or " + ItemType.Guildian.ToString());
			}
		}

		private IEnumerator buildView()
		{
			List<ItemModel> buffCardItemModels = playerInventoryModel.GetAllItemsOfType<BuffCardItemModel>();
			List<ItemModel> guildianCardItemModels = playerInventoryModel.GetAllItemsOfType<GuildianItemModel>();

			itemIDToListElemView = new Dictionary<string, IngredientListElemView>();
			allIngredientListElemViews = new List<IngredientListElemView>();

			for (int i = 0; i < buffCardItemModels.Count; ++i)
			{
				AddListEntryForItemModel(buffCardItemModels[i]);
			}

			// Splits the work across two frames: buff card rows are made in this frame and
			// guildian rows in the next.
			yield return null; // relinquish control for this frame.

			for (int i = 0; i < guildianCardItemModels.Count; ++i)
			{
				AddListEntryForItemModel(guildianCardItemModels[i]);
			}

			// The initial filter shows buff cards with no rarity filter, highest duplicates first
			// and duplicates only. It passes a null search text, whereas the filter view's Reset
			// uses an empty string.
			onListFilterUpdated(new TransmuteIngredientFilters(ItemType.Card, Rarity.RarityType.None, null, true, true));
		}

		public void AddListEntryForItemModel(ItemModel itemModel)
		{
			// Catalog entries are rejected, so only player-owned items become rows.
			if (itemModel.IsCatalogItem)
			{
				throw new System.Exception("Can only add player owned ItemModels");
			}

			// An ID that is already listed is ignored, so adding an item a second time creates no
			// second row.
			if (!itemIDToListElemView.ContainsKey(itemModel.ID))
			{
				IngredientListElemView ingredientListElemView = ingredientsListView.AddListElem(itemModel);
				ingredientListElemView.Clicked += onIngredientClicked;

				itemIDToListElemView.Add(itemModel.ID, ingredientListElemView);
				allIngredientListElemViews.Add(ingredientListElemView);
			}
		}


		public void ReaApplyFilters()
		{
			onListFilterUpdated(lastUsedFIlters);
		}


		public void ResetAndUpdateListEntryForItem(ItemModel itemModel)
		{
			// Throws if no row exists for the item's ID.
			itemIDToListElemView[itemModel.ID].ResetAndUpdate();
		}

		/// <summary>
		/// The type is checked before the snapshot is stored, so an invalid type leaves the last
		/// used filters unchanged.
		/// </summary>
		private void onListFilterUpdated(TransmuteIngredientFilters transmuteIngredientFilters)
		{
			switch(transmuteIngredientFilters.ItemType)
			{
				case ItemType.Card:
				case ItemType.Guildian:
				break;

				default:
					throw new System.Exception("cardItemType must be " + ItemType.Card.ToString() + " or " + ItemType.Guildian.ToString());
			}

			lastUsedFIlters = transmuteIngredientFilters;
			Commands.FilterIngredientsSCMD.Execute(transmuteIngredientFilters, allIngredientListElemViews);
		}

		private void onIngredientClicked(IngredientListElemView ingredientListElemView)
		{
			if (IngredientSelected != null)
			{
				IngredientSelected(ingredientListElemView);
			}
		}

		public void SetAllInteractable(bool interactable)
		{
			// Reaches every row, including rows the current filter hides.
			for (int i = 0; i < allIngredientListElemViews.Count; ++i)
			{
				allIngredientListElemViews[i].SetInteractable(interactable);
			}
		}
		#endregion functions
	}
}
