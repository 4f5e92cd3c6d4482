// The card collection and transmute scenes ("CardCollection", "Transmute"), as Unity's scenes hold
// them: the additive root and the scene's view on a canvas, with the list templates the views
// clone (a card, a slot, a category tab, an ingredient...), the forge's four slots, its result
// particles for each rarity, the camera's destinations, and the parts that sit inside a panel the
// views show and hide (an unlock text in its container, the upgrade details...). The stand-in
// fills the rest of their serialized fields.
using System;
using System.Linq;
using System.Reflection;
using AppSceneManagement;
using CardCollection;
using CardCollection.CardDetails;
using CardCollection.CardSelection;
using CardCollection.CardSlots;
using CardCollection.CardSlots.SlotGroupStats;
using CardCollection.CategorySelection;
using Localization;
using Rarity;
using TMPro;
using Transmute;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneBuilder;
using static Host.Prefab;

namespace Host
{
	internal static class CardScenes
	{
		/// <summary>
		/// One second, used as both the forced wait and the total duration of every result
		/// particles view that ResultParticles makes.
		/// </summary>
		private const float RESULT_PARTICLES_SEC = 1f;

		/// <summary>List elements that are their own button.</summary>
		public static void Declare()
		{
			// Keyed by view type, so every category tab and sub-category entry is paired with a
			// Button on its own object.
			Engine.Companions[typeof(CategoryListElemView)] = new[] { typeof(Button) };
			Engine.Companions[typeof(SubCategoryListElemView)] = new[] { typeof(Button) };
		}

		/// <summary>
		/// Engine.Build takes an Action, so the slot template escapes through the captured local;
		/// Unassigned runs only after the build returns, when the template's ItemCardView field
		/// must already hold an object.
		/// </summary>
		public static void BuildCardCollection()
		{
			CardSlotListElemView slot = null;
			Engine.Build(() => slot = CardCollectionObjects());
			Unassigned(slot, "ItemCardView");
		}

		public static void BuildTransmute()
		{
			ForgeView forge = null;
			Engine.Build(() => forge = TransmuteObjects());
			// Reads back the array that TransmuteObjects stored, so each of the
			// MAX_RECIPE_INGREDIENTS forge slots loses its ingredient template object and keeps a
			// null field.
			foreach (ForgeCardSlotView slot in Get<ForgeCardSlotView[]>(forge, "forgeCardSlotViews")) Unassigned(slot, "ingredientListElemView");
		}

		private static CardSlotListElemView CardCollectionObjects()
		{
			New<AdditiveAppSceneRoot>("AdditiveAppSceneRoot");
			// The view is a child of its own canvas object, and every other view below hangs from
			// this view.
			CardCollectionSceneView view = Under<CardCollectionSceneView>(New<Canvas>("CardCollectionCanvas"), "CardCollectionSceneView");
			view.MainCamera = Under<Camera>(view, "MainCamera");

			view.CategorySelectionView = Under<CategorySelectionView>(view, "CategorySelectionView");
			CategoryListView categories = Under<CategoryListView>(view.CategorySelectionView, "CategoryListView");
			view.CategorySelectionView.CategoryListView = categories;
			// One tab per category, each with its two sprites.
			Type pairType = typeof(CategoryListView).Assembly.GetType("CardCollection.CategorySelection.CardCategoryTypeSpritePair");
			// The array has room for two pairs, and each category is written at its own integer
			// value, so the categories are expected to be numbered 0 and 1.
			Array pairs = Array.CreateInstance(pairType, 2);
			foreach (CardCategoryType category in Enum.GetValues(typeof(CardCategoryType)))
			{
				object pair = Activator.CreateInstance(pairType);
				pairType.GetField("CardCategoryType").SetValue(pair, category);
				// Sprites come from Resources by name: a category named X loads
				// "UI/Icons/category_X" when active and "UI/Icons/category_X_off" when inactive.
				pairType.GetField("ActiveSprite").SetValue(pair, Resources.Load<Sprite>("UI/Icons/category_" + category));
				pairType.GetField("InactiveSprite").SetValue(pair, Resources.Load<Sprite>("UI/Icons/category_" + category + "_off"));
				pairs.SetValue(pair, (int)category);
			}
			Set(categories, "CardCategoryToSprites", pairs);
			Set(categories, "categoryListElemViewRef", Under<CategoryListElemView>(categories, "CategoryTab"));
			SubCategoryListView subCategories = Under<SubCategoryListView>(view.CategorySelectionView, "SubCategoryListView");
			view.CategorySelectionView.SubCategoryListView = subCategories;
			Set(subCategories, "subCategoryListElemRef", Under<SubCategoryListElemView>(subCategories, "SubCategory"));

			view.CardSelectionView = Under<CardSelectionView>(view, "CardSelectionView");
			CardListView cards = Under<CardListView>(view.CardSelectionView, "CardListView");
			view.CardSelectionView.CardListView = cards;
			// The card list shares the scene view's camera rather than getting one of its own.
			Set(cards, "MainCamera", view.MainCamera);
			// The card is its own equip button.
			CardListElemView card = Under<CardListElemView>(Under<RectTransform>(cards, "Content"), "Card");
			Set(card, "button", card.GetComponent<Button>());
			Set(cards, "cardListElemViewRef", card);
			view.CardSelectionView.CardFiltersView = Under<CardFiltersView>(view.CardSelectionView, "CardFiltersView");

			view.CardSlotsView = Under<CardSlotsView>(view, "CardSlotsView");
			// The slot group's unlock text is made inside its container object, and both fields
			// are filled.
			Inside(view.CardSlotsView, "slotGroupUnlockConditionContainer", "slotGroupUnlockConditionText");
			CardSlotsListView slots = Under<CardSlotsListView>(view.CardSlotsView, "CardSlotsListView");
			view.CardSlotsView.CardSlotListView = slots;
			CardSlotListElemView slot = Under<CardSlotListElemView>(slots, "Slot");
			// Every slot copy starts with its own unlock container and text, because they are part
			// of the template.
			Inside(slot, "slotUnlockConditionContainer", "slotUnlockConditionText");
			Set(slots, "cardSlotListElemViewRef", slot);
			SlotGroupStatsView stats = Under<SlotGroupStatsView>(view.CardSlotsView, "SlotGroupStatsView");
			view.CardSlotsView.SlotGroupStatsView = stats;
			Set(stats, "statNameValuePairViewRef", Under<StatNameValuePairView>(stats, "Stat"));
			// Two columns of stats.
			Set(stats, "statsGroups", Enumerable.Range(0, 2)
				.Select(i => new StatsGroup { MaxElems = 2, LayoutRoot = Under<GridLayoutGroup>(stats, "StatsColumn" + i) }).ToArray());

			view.CardDetailsView = Under<CardDetailsView>(view, "CardDetailsView");
			Inside(view.CardDetailsView, "EquippedLocationObject", "equippedCardLocationText");
			// The cast needs equippedCardLocationText to be typed TMProLocalizedText, since Part
			// adds a component of the field's own type.
			Get<TMProLocalizedText>(view.CardDetailsView, "equippedCardLocationText").Token = "cardcollection.carddetails.equippedlocation";
			// All nine parts become children of the one upgrade container, so showing or hiding
			// the container shows or hides them together.
			Inside(view.CardDetailsView, "UpgradeDetailsContainer", "NewCardStatsText", "UpgradeCostText", "GoldCurrencyText", "UpgradeCardButton",
				"upgradeProgressText", "currentLevelText", "nextLevelText", "notEnoughGoldText", "notEnoughCardsText");
			// Must come after the Inside call above: it parents the label to UpgradeCardButton,
			// which that call has just filled.
			Part(view.CardDetailsView, "upgradeButtonText", view.CardDetailsView.UpgradeCardButton.transform);
			// These casts need the three fields to be typed TextMeshProUGUI; the texts are set
			// directly, with no localization token.
			Get<TextMeshProUGUI>(view.CardDetailsView, "upgradeButtonText").text = "Upgrade";
			Get<TextMeshProUGUI>(view.CardDetailsView, "notEnoughGoldText").text = "Not enough gold";
			Get<TextMeshProUGUI>(view.CardDetailsView, "notEnoughCardsText").text = "Not enough cards";
			// The slot template is returned so BuildCardCollection can clear its ItemCardView
			// after the build.
			return slot;
		}

		private static ForgeView TransmuteObjects()
		{
			New<AdditiveAppSceneRoot>("AdditiveAppSceneRoot");
			TransmuteSceneView view = Under<TransmuteSceneView>(New<Canvas>("TransmuteCanvas"), "TransmuteSceneView");
			view.MainCamera = Under<Camera>(view, "MainCamera");
			// A single destination, kept in a one-element array.
			view.AttemptTransmuteDestinations = new[] { Under<RectTransform>(view, "AttemptTransmuteDestination").transform };
			Under<GoldCurrencyView>(view, "GoldCurrencyView");
			Inside(view, "TransmuteButtonsContainer", "ClearButton", "ForgeButton");

			view.IngredientsListView = Under<IngredientsListView>(view, "IngredientsListView");
			RectTransform ingredients = Under<RectTransform>(view.IngredientsListView, "Ingredients");
			Set(view.IngredientsListView, "ingredientListElemsContainer", ingredients);
			Set(view.IngredientsListView, "ingredientListElemViewRef", Under<IngredientListElemView>(ingredients, "Ingredient"));

			view.RecipeBookView = Under<RecipeBookView>(view, "RecipeBookView");
			Inside(view.RecipeBookView, "recipeListContainer", "NextPageButton", "PrevPageButton", "pageCountText");
			// Reads back the container that Inside just stored, so this line must follow it, and
			// the field must be typed RectTransform for the cast to hold.
			RectTransform recipes = Under<RectTransform>(Get<RectTransform>(view.RecipeBookView, "recipeListContainer"), "Recipes");
			Set(view.RecipeBookView, "recipeListElemViewReference", Under<RecipeListElemView>(recipes, "Recipe"));

			view.ForgeView = Under<ForgeView>(view, "ForgeView");
			// One slot per possible ingredient, named ForgeSlot0 up to
			// ForgeSlot(MAX_RECIPE_INGREDIENTS - 1), in index order.
			Set(view.ForgeView, "forgeCardSlotViews", Enumerable.Range(0, TransmuteConstants.MAX_RECIPE_INGREDIENTS)
				.Select(i => Under<ForgeCardSlotView>(view.ForgeView, "ForgeSlot" + i)).ToArray());
			// The particles that play for each rarity of result, None for a failed forge.
			Set(view.ForgeView, "resultParticlesViews", Enum.GetValues(typeof(RarityType)).Cast<RarityType>().Where(r => r < RarityType.Gold)
				.Select(r => ResultParticles(view.ForgeView, r)).ToArray());
			return view.ForgeView;
		}

		private static ForgeResultParticlesView ResultParticles(ForgeView forge, RarityType rarity)
		{
			// The object is named after the rarity, such as "ResultParticlesNone".
			ForgeResultParticlesView particles = Under<ForgeResultParticlesView>(forge, "ResultParticles" + rarity);
			particles.RarityType = rarity;
			particles.ForcedWaitTimeSec = RESULT_PARTICLES_SEC;
			Set(particles, "TotalDurationSec", RESULT_PARTICLES_SEC);
			// A bare ParticleSystem on a child object; nothing is stored for it in a field.
			Under<ParticleSystem>(particles, "Particles");
			return particles;
		}

		/// <summary>The container object of the owner's field, with the objects of its other fields inside.</summary>
		private static void Inside(Component owner, string container, params string[] fields)
		{
			// The container hangs directly from the owner, and its field receives either the
			// container's GameObject or the RectTransform, depending on the field's type.
			RectTransform holder = Under<RectTransform>(owner, container);
			FieldInfo field = Field(owner, container);
			field.SetValue(owner, field.FieldType == typeof(GameObject) ? (object)holder.gameObject : holder);
			// Each named field becomes a child of the container, in the order given.
			foreach (string name in fields) Part(owner, name, holder);
		}

		/// <summary>The object of the owner's field, made under that parent.</summary>
		private static void Part(Component owner, string name, Transform parent)
		{
			// Field returns null for an unknown name, so a misspelt name fails here.
			FieldInfo field = Field(owner, name);
			GameObject part = Holder(name, parent).gameObject;
			// A GameObject field receives the new object itself; any other field type is added as
			// a component of that type and stored.
			field.SetValue(owner, field.FieldType == typeof(GameObject) ? (object)part : part.AddComponent(field.FieldType));
		}

		/// <summary>A reference hidden from the inspector, which the scene leaves empty for the code to set.</summary>
		private static void Unassigned(Component owner, string field)
		{
			// The whole object of the referenced component is destroyed at once, not only the
			// component, and the field is then set to null.
			UnityEngine.Object.DestroyImmediate(Get<Component>(owner, field).gameObject);
			Set(owner, field, null);
		}
	}
}
