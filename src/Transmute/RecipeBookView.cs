/*
 * Presents the recipe book as a panel that slides in from the side while a book icon mesh tweens
 * away, and back again. Recipe entries are cloned from a hidden template row into the template's
 * parent and kept in allRecipeViews. They are paged four at a time through visibleRecipieViews,
 * whose slots ShowPage refills. Awake hides the panel and template; Start waits one frame, then
 * records the visible positions and derives the hidden ones, so tween targets are only set after
 * that frame. Page nav and the discovered counter refresh after each added entry.
 */
namespace Transmute {

using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Inventory.Transmutation;
using Rarity;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class RecipeBookView : MonoBehaviour {
	/// <summary>
	/// Offset added to the icon mesh's visible local position to get its hidden position.
	/// </summary>
	private static readonly Vector3 BOOK_ICON_MESH_HIDDEN_POS = new Vector3(-16f, 16f, 0f);

	private const int MAX_RECIPIES_PER_PAGE = 4;
	/// <summary>
	/// Horizontal distance added to the list container's visible X to park it when hidden.
	/// </summary>
	private const float RECIPE_LIST_OFFSET_X = 786f;
	private const float BOOK_TWEEN_TIME_SEC = 0.25f;
	
	public Button ShowRecipeBookButton;
	public Button HideRecipeBookButton;
	
	public Button NextPageButton;
	public Button PrevPageButton;

	/// <summary>
	/// Write-only; setting it refreshes the discovered counter at once.
	/// </summary>
	public int NumAvailableRecipies {
		set {
			this.numAvailableRecipies = value;
			this.updateDiscoveredText();
		}
	}

	[SerializeField]
	private MeshRenderer recipeBookIconMesh;

	[SerializeField]
	private RectTransform recipeListContainer;

	[SerializeField]
	private TextMeshProUGUI pageCountText;
	[SerializeField]
	private TextMeshProUGUI discoveredText;

	[SerializeField]
	private RecipeListElemView recipeListElemViewReference;
	[SerializeField]
	private RaritySpritePair[] recipeResultSprites;
	[SerializeField]
	private RaritySpritePair[] recipeIngredientSprites;

	private Vector3 bookVisibleLocalPosition;
	private Vector3 bookHiddenLocalPosition;

	private Vector3 bookIconMeshVisibleLocalPosition;
	private Vector3 bookIconMeshHiddenLocalPosition;

	private int numAvailableRecipies = 0;
	private int currentPageIndex;
	/// <summary>
	/// Starts at 1 so the page counter reads 1/1 before any recipe is added. It is recomputed in
	/// AddRecipeListElem.
	/// </summary>
	private int numPages = 1;

	/// <summary>
	/// Holds at most MAX_RECIPIES_PER_PAGE slots for the current page. A slot becomes null in
	/// ShowPage when that page has fewer entries.
	/// </summary>
	private List<RecipeListElemView> visibleRecipieViews = new List<RecipeListElemView>();
	private List<RecipeListElemView> allRecipeViews = new List<RecipeListElemView>();

	/// <summary>
	/// Buffers reused for each added entry. Their size is the per-page count, which also caps how
	/// many ingredients one entry can carry, since ingredient i is written to slot i.
	/// </summary>
	private Sprite[] recipeIngredientSpritesCached = new Sprite[MAX_RECIPIES_PER_PAGE];
	private string[] recipeIngredientNamesCached = new string[MAX_RECIPIES_PER_PAGE];

	private RectTransform listLayoutRoot;

	private IEnumerator Start() {
		// Positions are captured one frame after Start begins, not during it.
		yield return null;

		this.bookVisibleLocalPosition = this.recipeListContainer.transform.localPosition;

		this.bookHiddenLocalPosition = this.recipeListContainer.transform.localPosition;
		this.bookHiddenLocalPosition.x += RECIPE_LIST_OFFSET_X;

		this.recipeListContainer.transform.localPosition = this.bookHiddenLocalPosition;

		this.bookIconMeshVisibleLocalPosition = this.recipeBookIconMesh.transform.localPosition;
		this.bookIconMeshHiddenLocalPosition = this.bookIconMeshVisibleLocalPosition + BOOK_ICON_MESH_HIDDEN_POS;
	}

	void Awake() {
		this.recipeListContainer.gameObject.SetActive(false);
		this.HideRecipeBookButton.gameObject.SetActive(false);
		this.recipeListElemViewReference.gameObject.SetActive(false);

		// The template's parent is the layout root that receives cloned entries. It is hidden
		// while the panel slides.
		this.listLayoutRoot = this.recipeListElemViewReference.transform.parent as RectTransform;
	}

	public void ShowBookListUI() {
		// List contents stay hidden while the container slides in and are shown again in
		// onShowUITweenCompleted.
		this.listLayoutRoot.gameObject.SetActive(false);
		
		this.ShowRecipeBookButton.gameObject.SetActive(false);

		// With a 0.25s tween, the X move waits 0.0625s and runs 0.1875s, so it ends at 0.25s
		// together with the Y move and the rotation.
		this.recipeBookIconMesh.transform.DOLocalMoveX(this.bookIconMeshHiddenLocalPosition.x, BOOK_TWEEN_TIME_SEC * 0.75f).SetEase(Ease.InCubic).SetDelay(BOOK_TWEEN_TIME_SEC * 0.25f);
		this.recipeBookIconMesh.transform.DOLocalMoveY(this.bookIconMeshHiddenLocalPosition.y, BOOK_TWEEN_TIME_SEC).SetEase(Ease.InCubic);
		this.recipeBookIconMesh.transform.DOLocalRotate(new Vector3(0f, 0f, -45f), BOOK_TWEEN_TIME_SEC).SetEase(Ease.InCubic);
		this.recipeListContainer.gameObject.SetActive(true);

		// The container waits one full tween time, so it slides in only after the icon has moved
		// away.
		this.recipeListContainer.transform.DOLocalMove(this.bookVisibleLocalPosition, BOOK_TWEEN_TIME_SEC).SetEase(Ease.OutCubic).SetDelay(BOOK_TWEEN_TIME_SEC).OnComplete(this.onShowUITweenCompleted);
	}

	private void onShowUITweenCompleted() {
		this.HideRecipeBookButton.gameObject.SetActive(true);
		this.listLayoutRoot.gameObject.SetActive(true);
	}

	public void HideBookListUI(Action onCompleteHandler = null) {
		this.listLayoutRoot.gameObject.SetActive(false);

		this.HideRecipeBookButton.gameObject.SetActive(false);

		// Reactivated so the slide-out is visible; the completion callback deactivates it and
		// brings back the show button.
		this.recipeListContainer.gameObject.SetActive(true);
		this.recipeListContainer.transform.DOLocalMove(this.bookHiddenLocalPosition, BOOK_TWEEN_TIME_SEC).SetEase(Ease.InCubic).OnComplete(() => {
			this.ShowRecipeBookButton.gameObject.SetActive(true);
			this.recipeListContainer.gameObject.SetActive(false);
		});

		// The icon returns after the container. Y and rotation start at 0.25s and X at 0.3125s,
		// and all end at 0.5s. onCompleteHandler runs when the rotation finishes.
		this.recipeBookIconMesh.transform.DOLocalMoveX(this.bookIconMeshVisibleLocalPosition.x, BOOK_TWEEN_TIME_SEC * 0.75f).SetEase(Ease.OutCubic).SetDelay(BOOK_TWEEN_TIME_SEC * 1.25f);
		this.recipeBookIconMesh.transform.DOLocalMoveY(this.bookIconMeshVisibleLocalPosition.y, BOOK_TWEEN_TIME_SEC).SetEase(Ease.OutCubic).SetDelay(BOOK_TWEEN_TIME_SEC);
		this.recipeBookIconMesh.transform.DOLocalRotate(new Vector3(0f, 0f, 0f), BOOK_TWEEN_TIME_SEC).SetEase(Ease.OutCubic).SetDelay(BOOK_TWEEN_TIME_SEC).OnComplete(() => {
			if (onCompleteHandler != null) onCompleteHandler();
		});
	}

	public void AddRecipeListElem(TransmuteRecipeItemModel recipeItemModel, List<RarityType> ingredientRarities, List<string> ingredientNames) {
		if (ingredientRarities.Count != ingredientNames.Count) {
			throw new Exception("ingredientRarities.Count != ingredientDescriptions.Count");
		}

		Sprite recipeResultSprite = null;
		for (int i = 0; i < this.recipeResultSprites.Length; ++i) {
			// The result sprite is chosen by the first drop table rarity. If no pair matches, null
			// is passed as the sprite.
			if (this.recipeResultSprites[i].RarityType == recipeItemModel.DropTableRarities[0]) {
				recipeResultSprite = this.recipeResultSprites[i].Sprite;
				break;
			}
		}

		// Clearing every slot first means slots past this recipe's ingredients hold null, not the
		// previous recipe's data.
		for (int i = 0; i < this.recipeIngredientSpritesCached.Length; ++i) {
			this.recipeIngredientSpritesCached[i] = null;
			this.recipeIngredientNamesCached[i] = null;
		}

		for (int i = 0; i < ingredientRarities.Count; ++i) {
			for (int j = 0; j < this.recipeIngredientSprites.Length; ++j) {
				if (this.recipeIngredientSprites[j].RarityType == ingredientRarities[i]) {
					this.recipeIngredientSpritesCached[i] = this.recipeIngredientSprites[j].Sprite;
					break;
				}
			}

			this.recipeIngredientNamesCached[i] = ingredientNames[i];
		}
		
		RecipeListElemView recipeListElemView = Instantiate<RecipeListElemView>(this.recipeListElemViewReference);
		recipeListElemView.transform.SetParent(this.recipeListElemViewReference.transform.parent, false);
		recipeListElemView.SetData(recipeResultSprite, recipeItemModel.Name, this.recipeIngredientSpritesCached, this.recipeIngredientNamesCached);
		
		allRecipeViews.Add(recipeListElemView);
		// New entries become visible only while the visible slots are not yet full. Later entries
		// start hidden and appear through ShowPage.
		if (visibleRecipieViews.Count < MAX_RECIPIES_PER_PAGE) {
			visibleRecipieViews.Add(recipeListElemView);
			recipeListElemView.gameObject.SetActive(true);
		} else {
			recipeListElemView.gameObject.SetActive(false);
		}

		// Ceiling of entries over page size. For example, 5 entries give ceil(1.25) = 2 pages.
		this.numPages = (int)Mathf.Ceil(this.allRecipeViews.Count / (float)MAX_RECIPIES_PER_PAGE);
		this.updatePageNav();
		this.updateDiscoveredText();
	}

	private void updateDiscoveredText() {
		this.discoveredText.text = "Discovered: " + this.allRecipeViews.Count + "/" + this.numAvailableRecipies;
	}

	public void ShowNextPage() {
		// Stops at the last page; ShowPrevPage likewise stops at the first.
		if (this.currentPageIndex == this.numPages - 1) return;

		this.ShowPage(this.currentPageIndex + 1);
	}

	public void ShowPrevPage() {
		if (this.currentPageIndex == 0) return;
		
		this.ShowPage(this.currentPageIndex - 1);
	}

	public void ShowPage(int pageIndex) {
		// An index past the end is clamped to the last page, and a request for the current page
		// does nothing.
		int newPageIndex = pageIndex < this.numPages ? pageIndex : this.numPages - 1;

		if (this.currentPageIndex == newPageIndex) return;

		this.currentPageIndex = newPageIndex;

		// Each slot hides its old entry, then takes the entry at page*4+i. For example, page 1
		// with 6 entries fills slots 0-1 with entries 4-5 and nulls slots 2-3.
		for (int i = 0; i < this.visibleRecipieViews.Count; ++i) {
			if (this.visibleRecipieViews[i] != null) this.visibleRecipieViews[i].gameObject.SetActive(false);

			int recipeIndex = (this.currentPageIndex * MAX_RECIPIES_PER_PAGE) + i;
			if (recipeIndex >= this.allRecipeViews.Count) {
				this.visibleRecipieViews[i] = null;
				continue;
			}

			this.visibleRecipieViews[i] = this.allRecipeViews[recipeIndex];
			this.visibleRecipieViews[i].gameObject.SetActive(true);
		}

		this.updatePageNav();
	}
	
	private void updatePageNav() {
		this.pageCountText.text = (this.currentPageIndex + 1) + "/" + this.numPages;

		// With a single page, both buttons are non-interactable.
		this.PrevPageButton.interactable = this.currentPageIndex != 0;
		this.NextPageButton.interactable = this.currentPageIndex != (this.numPages - 1);
	}
}
}
