/*
 * Runs the transmute scene. It creates the ingredient list and recipe book controllers, tracks the
 * ingredients slotted into the forge, and keeps a running forging cost. Selecting an ingredient
 * fills the first free slot and adds its rarity's cost; an ejection reported by the forge view
 * clears that slot and subtracts the cost. When every slot is full, the list is locked and the
 * forge button is shown, and its interactability follows whether gold covers the cost. Forging
 * hands the slots, the sorted recipes and the cost to a command, whose callback updates the list.
 */
namespace Transmute {

using System;
using System.Collections.Generic;

using Inventory;
using Inventory.Transmutation;

using UnityEngine;
using UnityEngine.UI;
using Player;
using DIFramework;
using AppContext = DIFramework.AppContext;

public class TransmuteSceneController {
	public List<Camera> DisabledCameras;

	private TransmuteSceneView transmuteSceneView;
	private CatalogModel catalogModel;
	private InventoryModel playerInventoryModel;
	private IngredientsListController ingredientsListController;
	private RecipeBookController recipeBookController;

	/// <summary>
	/// Slots indexed like the forge view's slots, with null marking a free slot.
	/// onIngredientEjected checks the view at the index it is given.
	/// </summary>
	private IngredientListElemView[] selectedIngredientViews = new IngredientListElemView[TransmuteConstants.MAX_RECIPE_INGREDIENTS];
	private int numIngredientsUsed = 0;
	private List<TransmuteRecipeItemModel> rankedRecipies;
	/// <summary>
	/// Sum of the table costs over the slotted ingredients. For example, one Common and one
	/// Uncommon give 100000 + 125000000 = 125100000.
	/// </summary>
	private double forgingCost = 0;

	private bool enoughGoldToForge = true;

	public TransmuteSceneController(TransmuteSceneView transmuteSceneView) {
		this.transmuteSceneView = transmuteSceneView;

		this.catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();

		this.playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
		this.playerInventoryModel.GoldCurrencyAmountUpdated += this.onGoldCurrencyUpdated;

		this.ingredientsListController = new IngredientsListController(transmuteSceneView.IngredientsListView);
		this.ingredientsListController.IngredientSelected += this.onIngredientSelected;

		this.recipeBookController = new RecipeBookController(transmuteSceneView.RecipeBookView);
		this.recipeBookController.RecipeBookVisibilityToggled += this.onRecipeBookVisibilityToggled;

		this.transmuteSceneView.ForgeView.IngredientEjected += this.onIngredientEjected;

		this.transmuteSceneView.ForgeButton.gameObject.SetActive(false);
		this.transmuteSceneView.ClearButton.gameObject.SetActive(false);

		this.transmuteSceneView.ClearButton.onClick.AddListener(this.onEjectAllClicked);
		this.transmuteSceneView.ForgeButton.onClick.AddListener(this.onForgeButtonClicked);
		this.transmuteSceneView.ClosrTranmuteSceneButton.onClick.AddListener(this.onCloseSceneClicked);

		this.buildRankedRecipies();
	}

	private void onGoldCurrencyUpdated(double goldCurrencyAmount) {
		// Acts only when all slots are filled and affordability has changed. For example, cost
		// 400000 and gold 300000 with the flag true flips it to false and disables the button and
		// its glow.
		if (numIngredientsUsed != TransmuteConstants.MAX_RECIPE_INGREDIENTS || enoughGoldToForge == forgingCost <= goldCurrencyAmount) return;

		enoughGoldToForge = forgingCost <= goldCurrencyAmount;
		transmuteSceneView.ForgeButton.interactable = enoughGoldToForge;
		transmuteSceneView.ForgeButtonGlow.enabled = enoughGoldToForge;
	}

	private void onCloseSceneClicked() {
		// Disabling the button before running the command keeps further clicks from issuing it
		// again.
		this.transmuteSceneView.ClosrTranmuteSceneButton.interactable = false;

		new Transmute.Commands.CloseTransmuteSceneCMD().Execute();
	}

	public void Destroy() {
		this.recipeBookController.Destroy();

		this.playerInventoryModel.GoldCurrencyAmountUpdated -= this.onGoldCurrencyUpdated;
	}

	private void onRecipeBookVisibilityToggled(bool isVisible) {
		if (isVisible) {
			this.transmuteSceneView.PlayVisibleBookShiftTween();
		}
		else {
			this.transmuteSceneView.PlayHiddenBookShiftTween();
		}
	}

	private void onEjectAllClicked() {
		this.transmuteSceneView.ForgeView.EjectAll(true);
	}

	private void buildRankedRecipies() {
		List<ItemModel> recipeItemModels = this.catalogModel.GetAllItemsOfType<TransmuteRecipeItemModel>();

		this.rankedRecipies = new List<TransmuteRecipeItemModel>();

		for (int i = 0; i < recipeItemModels.Count; ++i) {
			this.rankedRecipies.Add(recipeItemModels[i] as TransmuteRecipeItemModel);
		}

		// Sorted by NumSpecificItemIDs in descending order, so recipes naming more specific items
		// come first in the list the forging command receives.
		this.rankedRecipies.Sort((TransmuteRecipeItemModel x, TransmuteRecipeItemModel y) => {
			return y.NumSpecificItemIDs.CompareTo(x.NumSpecificItemIDs);
		});
	}

	public void ShowView() {
		this.ingredientsListController.ShowView(ItemType.Card);

		// If the intro panel is showing, the entry tweens wait for its Dismissed event; otherwise
		// they play now. onIntroDismissed unsubscribes itself, so it runs once per subscription.
		if (transmuteSceneView.IntroInfoView.IsVisible) {
			transmuteSceneView.IntroInfoView.Dismissed += this.onIntroDismissed;
		}
		else {
			this.onIntroDismissed();
		}
	}

	private void onIntroDismissed() {
		transmuteSceneView.IntroInfoView.Dismissed -= this.onIntroDismissed;
		this.transmuteSceneView.PlayEntryTweens();
	}

	private void onIngredientSelected(IngredientListElemView ingredientListElemView) {
		// Throws when every slot is already filled; at that count the list has been set
		// non-interactable.
		if (this.numIngredientsUsed == TransmuteConstants.MAX_RECIPE_INGREDIENTS) {
			throw new Exception("Can't use more than " + TransmuteConstants.MAX_RECIPE_INGREDIENTS + ".");
		}

		ingredientListElemView.NumInCurrentRecipe++;
		ingredientListElemView.UpdateCountAndInteractability();

		// Takes the lowest free slot, so a slot freed by an ejection is reused first.
		for (int i = 0; i < this.selectedIngredientViews.Length; ++i) {
			if (this.selectedIngredientViews[i] == null) {
				this.selectedIngredientViews[i] = ingredientListElemView;
				break;
			}
		}

		this.numIngredientsUsed++;

		this.forgingCost += TransmuteConstants.RARITY_TO_FORGING_COST[ingredientListElemView.ItemModel.RarityType];
		this.transmuteSceneView.ForgeCostText.text = Utils.NumberUtils.GetSuffixedStringFromNumber(this.forgingCost, 2) + " " + Currency.CurrencyConstants.GetCurrencyDataByCode("GC").GetFormattedGlyph();

		// On filling the last slot, the list is locked and the gold check runs with the current
		// amount.
		if (this.numIngredientsUsed == TransmuteConstants.MAX_RECIPE_INGREDIENTS) {
			this.ingredientsListController.SetAllInteractable(false);
			this.transmuteSceneView.ForgeButton.gameObject.SetActive(true);

			this.onGoldCurrencyUpdated(this.playerInventoryModel.GoldCurrencyAmount);
		}

		// The clear button and cost text appear with the first ingredient and hide again when
		// ejections bring the count back to 0.
		if (this.numIngredientsUsed == 1) {
			this.transmuteSceneView.ClearButton.gameObject.SetActive(true);
			this.transmuteSceneView.ForgeCostText.gameObject.SetActive(true);
		}

		new Commands.AddCardToForgeSlotCMD(ingredientListElemView, this.transmuteSceneView.ForgeView).Execute();
	}

	private void onIngredientEjected(IngredientListElemView ingredientListElemView, int slotIndex, bool tweenPlayed) {
		// The ejected view must match the view held at the reported slot, or the exception stops
		// the bookkeeping.
		if (this.selectedIngredientViews[slotIndex] != ingredientListElemView) {
			throw new Exception("Ingredient is not slotted at index: " + ingredientListElemView.ItemModel.ID + " : " + slotIndex);
		}

		this.selectedIngredientViews[slotIndex] = null;
		this.numIngredientsUsed--;

		// Any ejection leaves a free slot, so the forge button is hidden. The list is unlocked
		// only when the count drops from full to one below full.
		this.transmuteSceneView.ForgeButton.gameObject.SetActive(false);

		ingredientListElemView.NumInCurrentRecipe--;
		ingredientListElemView.UpdateCountAndInteractability();

		if (this.numIngredientsUsed == TransmuteConstants.MAX_RECIPE_INGREDIENTS - 1) {
			this.ingredientsListController.SetAllInteractable(true);
		}

		if (this.numIngredientsUsed == 0) {
			this.transmuteSceneView.ClearButton.gameObject.SetActive(false);
			this.transmuteSceneView.ForgeCostText.gameObject.SetActive(false);
		}

		this.forgingCost -= TransmuteConstants.RARITY_TO_FORGING_COST[ingredientListElemView.ItemModel.RarityType];
		this.transmuteSceneView.ForgeCostText.text = Utils.NumberUtils.GetSuffixedStringFromNumber(this.forgingCost, 2) + " " + Currency.CurrencyConstants.GetCurrencyDataByCode("GC").GetFormattedGlyph();

		// The pick-up sound plays only when the forge view animated the ejection.
		if (tweenPlayed) {
			Sounds.SoundController.PlaySoundClip("Pick Up Card");
		}
	}

	private void onForgeButtonClicked() {
		Sounds.SoundController.PlaySoundClip("Anvil Hammer");
		new Commands.AttemptForgingCMD(
			this.selectedIngredientViews, 
			this.rankedRecipies, 
			this.transmuteSceneView, 
			this.forgingCost, 
			this.onForgingAttemptCompleted
		).Execute();
	}

	/// <summary>
	/// A null result changes nothing. A newly created item gets a new list entry, while an existing
	/// one has its entry reset, and in both cases the filters are reapplied.
	/// </summary>
	private void onForgingAttemptCompleted(ItemModel forgedItemModel, bool isNewlyCreated) {
		if (forgedItemModel != null) {
			if (isNewlyCreated) {
				this.ingredientsListController.AddListEntryForItemModel(forgedItemModel);
			}
			else {
				this.ingredientsListController.ResetAndUpdateListEntryForItem(forgedItemModel);
			}

			this.ingredientsListController.ReaApplyFilters();
		}
	}
}
}
