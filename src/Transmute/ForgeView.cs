/*
 * Runs the forge area: a fixed set of slots that take ingredient card views, a result area where
 * the forged card scales in, particle effects chosen by rarity, and pop-in messages for a
 * duplicate result or a newly discovered recipe. Start subscribes to each slot's Ejected event and
 * numbers the slots, so every ejection is raised again through IngredientEjected with that slot's
 * index. Callers fill slots with AddCardViewForIngredient and clear them with EjectAll. They then
 * drive the result with PlayResultParticlesForRarity, SetForgedCardAndPlayTween and
 * ShowDiscoveredRecipeTween, and hide both messages between runs with
 * ResetDuplicateAndRecipeTextMessages.
 */
using UnityEngine;
using System.Collections;
using Inventory;
using Inventory.BuffCards;
using DG.Tweening;
using TMPro;

namespace Transmute
{
	public class ForgeView : MonoBehaviour 
	{

		#region constants

		private const float DISCOVERED_RECIPE_TWEEN_SEC = 0.3f;
		private const float DISCOVERED_RECIPE_TWEEN_DELAY_SEC = 1.0f;

		private const float FORGED_CARD_TWEEN_TIME_SEC = 0.3f;
		/// <summary>
		/// A 0.6 s delay is twice the forged card's 0.3 s scale-in, and both start in the same
		/// call, so the duplicate message only grows in after the card has finished.
		/// </summary>
		private const float DUPLICATE_TEXT_DELAY_SEC = 0.6f;
		private const float DUPICATE_TEXT_TWEEN_SEC = 0.3f;

		#endregion constants

		#region events

		/// <summary>
		/// Arguments are the ingredient the slot held, the slot's index and whether the eject tween
		/// played.
		/// </summary>
		public event System.Action<IngredientListElemView, int, bool> IngredientEjected;

		#endregion events

		#region fields

		[SerializeField]
		private Transform resultCardContainerTransform;

		[SerializeField]
		private ForgeResultParticlesView[] resultParticlesViews;

		/// <summary>
		/// Array order matters: Start gives each slot its array index, and AddCardViewForIngredient
		/// fills the lowest free index first.
		/// </summary>
		[SerializeField]
		private ForgeCardSlotView[] forgeCardSlotViews = new ForgeCardSlotView[4];
		public Transform PlacementAnimationStart;

		[SerializeField]
		private RectTransform RecipeDiscoveredContainer;
		[SerializeField]
		private TextMeshProUGUI DiscoveredRecipeName;

		[SerializeField]
		private RectTransform DuplicateTextContainer;

		#endregion fields

		#region functions

		private void Awake()
		{
			DuplicateTextContainer.gameObject.SetActive(false);
			ResetDuplicateAndRecipeTextMessages();
		}

		private void Start()
		{
			for (int i = 0; i < forgeCardSlotViews.Length; ++i)
			{
				forgeCardSlotViews[i].Ejected += onSlotEjected;
				// This index is what onSlotEjected reports, so reordering the array in the
				// inspector changes the indices that listeners receive.
				forgeCardSlotViews[i].Index = i;
			}
		}

		private void OnDestroy()
		{
			IngredientEjected = null;
		}

		public void ResetDuplicateAndRecipeTextMessages()
		{
			DuplicateTextContainer.gameObject.SetActive(false);
			RecipeDiscoveredContainer.gameObject.SetActive(false);
		}

		private void onSlotEjected(ForgeCardSlotView forgeCardSlotView, bool tweenPlayed)
		{
			if (IngredientEjected != null)
			{
				IngredientEjected(forgeCardSlotView.ingredientListElemView, forgeCardSlotView.Index, tweenPlayed);
			}
		}

		public void AddCardViewForIngredient(ItemCardView itemCardView, IngredientListElemView ingredientListElemView)
		{
			ForgeCardSlotView forgeCardSlotView = null;
			for (int i = 0; i < forgeCardSlotViews.Length; ++i)
			{
				// A slot counts as free when it holds no ingredient.
				if (forgeCardSlotViews[i].ingredientListElemView == null)
				{
					forgeCardSlotView = forgeCardSlotViews[i];
					break;
				}
			}

			if (forgeCardSlotView == null)
			{
				// Throws rather than dropping the card when every slot is taken. Callers must keep
				// the ingredient count no higher than the slot count, which is four by default.
				throw new System.Exception("Couldn't find a free slot. Recipe ingredient number should be verified before calling.");
			}

			forgeCardSlotView.SetCard(itemCardView, ingredientListElemView, PlacementAnimationStart);
		}

		public void EjectAll(bool showTweens)
		{
			for (int i = 0; i < forgeCardSlotViews.Length; ++i)
			{
				forgeCardSlotViews[i].Eject(showTweens);
			}
		}

		public void PlayResultParticlesForRarity(Rarity.RarityType rarityType, System.Action onCompleteHandler)
		{
			for (int i = 0; i < resultParticlesViews.Length; ++i)
			{
				if (resultParticlesViews[i].RarityType == rarityType)
				{
					resultParticlesViews[i].Play();
					// The handler runs after the effect's ForcedWaitTimeSec, not when the
					// particles end. If no view has the requested rarity, nothing plays and the
					// handler is never called.
					StartCoroutine(dispatchParticlesCompleteAfterDelay(resultParticlesViews[i].ForcedWaitTimeSec, onCompleteHandler));
					// Only the first view with a matching rarity plays.
					break;
				}
			}
		}

		private IEnumerator dispatchParticlesCompleteAfterDelay(float delay, System.Action onCompleteHandler)
		{
			yield return new WaitForSeconds(delay);
			onCompleteHandler();
		}

		public void SetForgedCardAndPlayTween(GameObject forgedCardView, bool isDuplicate)
		{
			// Passing false keeps the card's local values, so it sits relative to the container;
			// its scale then starts at zero so the bounce grows it from nothing.
			forgedCardView.transform.SetParent(resultCardContainerTransform, false);
			forgedCardView.transform.localScale = Vector3.zero;

			forgedCardView.transform.DOScale(Vector3.one, FORGED_CARD_TWEEN_TIME_SEC).SetEase(Ease.OutBounce);

			// A non-duplicate result hides the message, so a message left from an earlier forge
			// does not linger.
			DuplicateTextContainer.gameObject.SetActive(isDuplicate);

			if(isDuplicate)
			{
				DuplicateTextContainer.localScale = Vector3.zero;
				DuplicateTextContainer.DOScale(Vector3.one, DUPICATE_TEXT_TWEEN_SEC).SetEase(Ease.OutCubic).SetDelay(DUPLICATE_TEXT_DELAY_SEC);
			}
		}

		public void ShowDiscoveredRecipeTween(string discoveredRecipeName)
		{
			DiscoveredRecipeName.text = discoveredRecipeName;

			RecipeDiscoveredContainer.gameObject.SetActive(true);
			// Scale is reset to zero before the tween, so a repeat call replays the pop-in, which
			// starts after a 1.0 s delay.
			RecipeDiscoveredContainer.localScale = Vector3.zero;
			
			RecipeDiscoveredContainer.DOScale(Vector3.one, DISCOVERED_RECIPE_TWEEN_SEC).SetEase(Ease.OutElastic).SetDelay(DISCOVERED_RECIPE_TWEEN_DELAY_SEC);
		}

		#endregion

	}

}
