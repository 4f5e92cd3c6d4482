/*
 * Drives the recipe book panel. It wires the view's show, hide and page buttons to handlers and
 * fills the book with one list entry for each recipe the player's inventory holds at construction.
 * It then appends an entry whenever a recipe item is later added to that inventory. Each entry's
 * ingredient rarities and labels are built in two reused lists and handed to the view. Visibility
 * changes are reported through RecipeBookVisibilityToggled. Destroy must be called to detach from
 * the inventory's ItemAdded event.
 */
namespace Transmute {
using System;
using System.Collections.Generic;
using Inventory;
using Inventory.Transmutation;
using Player;
using DIFramework;
using AppContext = DIFramework.AppContext;
using Rarity;

using UnityEngine.Events;

public class RecipeBookController {
    public event Action<bool> RecipeBookVisibilityToggled;

    private RecipeBookView recipeBookView;
    private CatalogModel catalogModel;
    private InventoryModel playerInventoryModel;

    /// <summary>
    /// Scratch lists reused by every addRecipeListView call. They are cleared at its start, so
    /// their contents only mean something during that call.
    /// </summary>
    private List<RarityType> ingredientRaritiesHelper = new List<RarityType>();
    private List<string> ingredientNamesHelper = new List<string>();

    public RecipeBookController(RecipeBookView recipeBookView) {
        this.recipeBookView = recipeBookView;
        this.recipeBookView.ShowRecipeBookButton.onClick.AddListener(this.onShowRecipeBookClicked);
        this.recipeBookView.HideRecipeBookButton.onClick.AddListener(this.onHideRecipeBookClicked);
        this.recipeBookView.NextPageButton.onClick.AddListener(onNextPageClicked);
        this.recipeBookView.PrevPageButton.onClick.AddListener(onPrevPageClicked);

        catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
        playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
        // The inventory keeps a reference to this handler until Destroy removes it, so recipes
        // added later also get entries.
        this.playerInventoryModel.ItemAdded += this.onItemAdded;

        this.setupRecipies();
    }

    private void onItemAdded(ItemModel itemModel) {
        if (itemModel.ItemType == ItemType.TransmuteRecipe) {
            // The item is cast to the recipe model only after its ItemType says it is a recipe.
            this.addRecipeListView(itemModel as TransmuteRecipeItemModel);
        }
    }

    public void Destroy() {
        playerInventoryModel.ItemAdded -= this.onItemAdded;
    }

    private void onNextPageClicked() {
        recipeBookView.ShowNextPage();
    }

    private void onPrevPageClicked() {
        recipeBookView.ShowPrevPage();
    }

    private void setupRecipies() {
        List<ItemModel> catalogRecipeItems = this.catalogModel.GetAllItemsOfType<TransmuteRecipeItemModel>();
        // The total counts every recipe in the catalog, discovered or not. A null catalog result
        // gives 0, and the view shows it as the denominator of its discovered counter.
        this.recipeBookView.NumAvailableRecipies = catalogRecipeItems != null ? catalogRecipeItems.Count : 0;

        List<ItemModel> playerRecipeItems = this.playerInventoryModel.GetAllItemsOfType<TransmuteRecipeItemModel>();

        // An inventory with no recipe list leaves the book empty but still has the total set
        // above.
        if (playerRecipeItems == null) return;

        for (int i = 0; i < playerRecipeItems.Count; ++i) {
            TransmuteRecipeItemModel recipeItem = playerRecipeItems[i] as TransmuteRecipeItemModel;
            this.addRecipeListView(recipeItem);
        }
    }

    private void addRecipeListView(TransmuteRecipeItemModel recipe) {
        this.ingredientRaritiesHelper.Clear();
        this.ingredientNamesHelper.Clear();

        // IngredientValues and IngredientTypeKeys are read in parallel by index. A Rarity
        // ingredient stores the rarity's integer value as a string, which is parsed and cast, and
        // it is labelled "ANY". Any other ingredient stores a catalog item ID, and that item's
        // rarity and name are used instead.
        for (int i = 0; i < recipe.IngredientValues.Length; ++i) {
            if (recipe.IngredientTypeKeys[i] == TransmuteIngredientType.Rarity) {
                RarityType rarityType = (RarityType)int.Parse(recipe.IngredientValues[i]);
                this.ingredientRaritiesHelper.Add(rarityType);
                this.ingredientNamesHelper.Add("ANY");
            } else {
                ItemModel ingredientItem = catalogModel.GetItemByID(recipe.IngredientValues[i]);

                this.ingredientRaritiesHelper.Add(ingredientItem.RarityType);
                this.ingredientNamesHelper.Add(ingredientItem.Name);
            }
        }

        // Both helper lists are always the same length here, which the view checks before building
        // the entry.
        this.recipeBookView.AddRecipeListElem(recipe, this.ingredientRaritiesHelper, this.ingredientNamesHelper);
    }

    private void onHideRecipeBookClicked() {
        this.recipeBookView.HideBookListUI();
        Sounds.SoundController.PlaySoundClip("BookClose");
        // Raised only when a subscriber is attached. It passes false after hiding and true after
        // showing.
        if (RecipeBookVisibilityToggled != null) {
            RecipeBookVisibilityToggled(false);
        }
    }

    private void onShowRecipeBookClicked() {
        recipeBookView.ShowBookListUI();
        Sounds.SoundController.PlaySoundClip("Paper");
        if (RecipeBookVisibilityToggled != null) {
            RecipeBookVisibilityToggled(true);
        }
    }
}
}
