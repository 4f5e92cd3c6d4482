/*
 * Unity view for the first-time item popup. The controller parents the main item view into
 * FirstTimeItemContainer and parents each reward view into an AdditionalItemView slot taken from a
 * pool of clones of a hidden template. PlayAnimations then chains DOTween tweens through
 * completion callbacks. The background bounces in first, then the main item scales up. After that
 * an endless hover rotation starts, the additional items scale in, and finally the "new" labels
 * appear. OnDisable finishes or kills any pending tween and hides all pooled slots so the next
 * popup reuses them from the start.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace UI.FirstTimeItem
{
	public class FirstTimeItemUIView : MonoBehaviour
	{
		public const string VIEW_PREFAB_NAME = "FirstTimeItemUIView";
		public const string UI_RENDER_LAYER = "FirstTimeItemsUIView";
		public const string MESHES_RENDER_LAYER = "FirstTimeItemsUIViewMeshes";

		/// <summary>
		/// Hover tilt in degrees: the sequence rotates to this over 6 s, back to zero over 12 s,
		/// then repeats.
		/// </summary>
		private static readonly Vector3 MAIN_ITEM_HOVER_ROTATION = new Vector3(3f, -6f, 0f);

		private const float INTER_TWEEN_DELAY_SEC = 0.1f;
		private const float BG_TWEEN_TIME_SEC = 0.4f;
		private const float MAIN_ITEM_TWEEN_SEC = 0.6f;
		private const float MAIN_ITEM_HOVER_TIME = 6f;
		private const float ADDITIONAL_ITEMS_TWEEN_SEC = 0.4f;

		public Image BackgroundImage;
		public TMPro.TextMeshProUGUI TitleText;
		public TMPro.TextMeshProUGUI MainItemNameText;

		public Transform FirstTimeItemContainer;

		public AdditionalItemView AdditionalItemViewRef;
		public Button CloseButton;

		/// <summary>
		/// Number of pool slots in use; slots at this index or above are hidden spares.
		/// </summary>
		private int activeAdditionalViews;

		private readonly List<AdditionalItemView> additionalItemViews = new List<AdditionalItemView>();
		/// <summary>
		/// Matches additionalItemViews by index and records whether each slot's "new" label should
		/// appear when the animations finish.
		/// </summary>
		private readonly List<bool> areGuildianCardsAndNew = new List<bool>();
		
		private Tweener bgTween;
		private Tweener mainItemTween;
		private Sequence mainItemHoverSequence;
		private Tweener additionalItemsTween;

		private void Awake()
		{
			// The template stays inactive so it never shows itself; only its clones are displayed.
			AdditionalItemViewRef.gameObject.SetActive(false);
		}

		public void SetMainItemView(GameObject mainItemView)
		{
			mainItemView.transform.SetParent(FirstTimeItemContainer, false);
		}

		public void AddAdditionalItemView(GameObject view, bool isNewGuildian)
		{
			// The pool grows only when every existing slot is in use. The template is activated
			// around Instantiate so the clone is created active, then hidden again.
			if (activeAdditionalViews == additionalItemViews.Count)
			{
				AdditionalItemViewRef.gameObject.SetActive(true);

				var newAdditionalView = Instantiate(AdditionalItemViewRef);
				newAdditionalView.transform.SetParent(AdditionalItemViewRef.transform.parent, false);

				AdditionalItemViewRef.gameObject.SetActive(false);

				additionalItemViews.Add(newAdditionalView);
				areGuildianCardsAndNew.Add(false);
			}

			var additionalItemView = additionalItemViews[activeAdditionalViews];
			additionalItemView.gameObject.SetActive(true);
			// The label stays hidden until onAdditionalItemsTweenCompleted, even for new
			// guildians.
			additionalItemView.NewCardLabel.SetActive(false);
			areGuildianCardsAndNew[activeAdditionalViews] = isNewGuildian;

			activeAdditionalViews++;

			view.transform.SetParent(additionalItemView.AdditionalItemContainer, false);

			var localItemPosition = view.transform.localPosition;
			// Moves the view down by its mesh's bounds center so the mesh sits centered in the
			// slot; a center.y of 0.5 moves a local y of 0 to -0.5.
			localItemPosition.y -= view.GetComponentInChildren<MeshFilter>(true).mesh.bounds.center.y;
			view.transform.localPosition = localItemPosition;
		}

		public void PlayAnimations()
		{
			// Both containers are hidden during the background tween, and each is re-shown when
			// its own tween starts.
			FirstTimeItemContainer.gameObject.SetActive(false);
			AdditionalItemViewRef.transform.parent.gameObject.SetActive(false);

			BackgroundImage.transform.localScale = Vector3.zero;

			bgTween = BackgroundImage.transform.DOScale(Vector3.one, BG_TWEEN_TIME_SEC)
				.SetEase(Ease.OutBounce)
				.SetDelay(INTER_TWEEN_DELAY_SEC)
				.OnComplete(onBgTweenCompleted);
		}

		private void onBgTweenCompleted()
		{
			bgTween = null;

			FirstTimeItemContainer.gameObject.SetActive(true);
			// Keeps the container's authored scale so the tween grows back to it rather than to
			// one.
			var tmpCachedItemScale = FirstTimeItemContainer.localScale;

			FirstTimeItemContainer.localScale = Vector3.zero;

			mainItemTween = FirstTimeItemContainer.DOScale(tmpCachedItemScale, MAIN_ITEM_TWEEN_SEC)
				.SetDelay(INTER_TWEEN_DELAY_SEC)
				.SetEase(Ease.OutBounce)
				.OnComplete(onMainItemTweenCompleted);
		}

		private void onMainItemTweenCompleted()
		{
			mainItemTween = null;

			// SetLoops(-1) makes the two rotations repeat forever; only the Kill in OnDisable
			// stops them.
			mainItemHoverSequence = DOTween.Sequence()
						.Append(FirstTimeItemContainer.parent.DORotate(MAIN_ITEM_HOVER_ROTATION, MAIN_ITEM_HOVER_TIME, RotateMode.Fast))
							.SetEase(Ease.InOutCubic)
						.Append(FirstTimeItemContainer.parent.DORotate(Vector3.zero, MAIN_ITEM_HOVER_TIME*2, RotateMode.Fast))
							.SetEase(Ease.InOutCubic)
						.SetLoops(-1);
			
			AdditionalItemViewRef.transform.parent.gameObject.SetActive(true);

			AdditionalItemViewRef.transform.parent.localScale = Vector3.zero;

			additionalItemsTween = AdditionalItemViewRef.transform.parent.DOScale(Vector3.one, ADDITIONAL_ITEMS_TWEEN_SEC)
				.SetEase(Ease.OutCubic)
				.SetDelay(INTER_TWEEN_DELAY_SEC)
				.OnComplete(onAdditionalItemsTweenCompleted);
		}

		private void onAdditionalItemsTweenCompleted()
		{
			additionalItemsTween = null;

			// Runs once the additional items have finished scaling in, so labels appear after the
			// items are visible.
			for (int i = 0; i < areGuildianCardsAndNew.Count; i++)
			{
				bool isNewGuildian = areGuildianCardsAndNew[i];
				if (isNewGuildian)
				{
					additionalItemViews[i].NewCardLabel.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Runs when the controller deactivates the view. Unfinished tweens jump to their end
		/// values, and the hover sequence, which never ends, is killed instead.
		/// </summary>
		private void OnDisable()
		{
			if (bgTween != null)
			{
				bgTween.Complete();
			}

			if (mainItemTween != null)
			{
				mainItemTween.Complete();
			}

			if (mainItemHoverSequence != null)
			{
				mainItemHoverSequence.Kill(false);
			}

			if (additionalItemsTween != null)
			{
				additionalItemsTween.Complete();
			}
			
			// Frees all slots so the next AddAdditionalItemView call reuses the slot at index 0.
			hideAdditionalItemViews();
		}

		private void hideAdditionalItemViews()
		{
			for (int i = 0; i < additionalItemViews.Count; i++)
			{
				additionalItemViews[i].gameObject.SetActive(false);
			}

			activeAdditionalViews = 0;
		}
	}
}
