/*
 * Shows one reward card that stays hidden until RevealReward is called. The reward object is
 * parented into a container that is kept inactive until the reveal scales it up from zero. Half a
 * second later a duplicate-gold label or a new-card label pops in. Hovering raises Selected until
 * the reveal disables the hit area, and OnDestroy kills the tweens and flags any pending pop-ins
 * to skip.
 */
using DG.Tweening;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ChestInventory
{
	public class RewardView : MonoBehaviour, IPointerEnterHandler
	{
		private const float SCALE_TWEEN_TIME = 0.1f;
		private const float DUPLICATE_SCALE_TWEEN_DELAY = 0.5f;
		private const float DUPLICATE_SCALE_TWEEN_TIME_SEC = 0.1f;


		/// <summary>
		/// Raised from OnPointerEnter with this view as the argument, and cleared in OnDestroy.
		/// </summary>
		public event Action<RewardView> Selected;

		// Editor vars
		[SerializeField] Transform HiddenStateTransform;
		[SerializeField] Transform RewardContainerTranform;
		[SerializeField] Transform DuplicateTextContainer;
		[SerializeField] Transform NewCardTextContainer;
		[SerializeField] TextMeshProUGUI DuplicateGoldText;
		[SerializeField] TextMeshProUGUI RewardNameText;
		[SerializeField] Graphic hitArea;
		// End Editor vars

		public bool IsRevealing;
		[HideInInspector] public string DuplicateGoldString;
		[HideInInspector] public bool IsNewCard;
		[HideInInspector] public bool CardUpgradable;

		/// <summary>
		/// Kept so OnDestroy can kill the reveal tween if it is still running.
		/// </summary>
		DG.Tweening.Tweener scaleTween;
		DG.Tweening.Tweener specialDialogScaleTween;
		/// <summary>
		/// Set in OnDestroy and checked after each coroutine delay, so a pop-in stops before it
		/// touches the labels.
		/// </summary>
		bool destroyed = false;

		string rewardName;

		Color normalDuplicateColor = new Color(1, 1, 1, 1);
		Color upgradableDuplicateColor = new Color(255 / 255f, 242 / 255f, 84 / 255f, 1);

		private void Awake()
		{
			DuplicateTextContainer.gameObject.SetActive (false);
			NewCardTextContainer.gameObject.SetActive (false);
			RewardNameText.gameObject.SetActive (false);
		}

		public void SetName(string name)
		{
			rewardName = name;
			RewardNameText.text = name;
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			if (Selected != null) Selected(this);
		}

		public void SetRewardGameObject(GameObject rewardGameObject)
		{
			if (rewardGameObject != null)
			{
				// With worldPositionStays false the reward keeps its local layout relative to the
				// container. A null reward leaves the container as it was.
				rewardGameObject.transform.SetParent(RewardContainerTranform, false);
				RewardContainerTranform.gameObject.SetActive(false);
			}
		}

		public void RevealReward()
		{
			IsRevealing = true;
			HiddenStateTransform.gameObject.SetActive (false);
			RewardContainerTranform.gameObject.SetActive(true);

			// Don't show name unless it was set by the SetName method
			if (!string.IsNullOrEmpty(rewardName))
			{
				RewardNameText.gameObject.SetActive(true);
			}

			// The container's current scale is the target, so it grows from zero back to whatever
			// size it had, over 0.1 seconds with an OutBack overshoot.
			Vector3 originalScale = RewardContainerTranform.localScale;
			RewardContainerTranform.localScale = Vector3.zero;
			scaleTween = RewardContainerTranform.DOScale (originalScale, SCALE_TWEEN_TIME).SetEase (DG.Tweening.Ease.OutBack);

			// A duplicate string takes priority: when it is set, the new-card label is never
			// shown, even if IsNewCard is true.
			if (DuplicateGoldString != null) 
			{
				DuplicateGoldText.text = DuplicateGoldString;

				if (CardUpgradable) 
				{
					DuplicateGoldText.color = upgradableDuplicateColor;
				} 
				else 
				{
					DuplicateGoldText.color = normalDuplicateColor;
				}

				StartCoroutine (doDuplicateScaleTweenAfterDelay ());
			}
			else if (IsNewCard) 
			{
				StartCoroutine(doNewCardScaleTweenAfterDelay());
			}

			// After the reveal the card stops taking pointer events, so hovering no longer raises
			// Selected.
			hitArea.enabled = false;
		}

		IEnumerator doDuplicateScaleTweenAfterDelay()
		{
			yield return new WaitForSeconds (DUPLICATE_SCALE_TWEEN_DELAY);

			if (destroyed) 
			{
				yield break;
			}

			DuplicateTextContainer.gameObject.SetActive (true);
			DuplicateTextContainer.transform.localScale = Vector3.zero;
			specialDialogScaleTween = DuplicateTextContainer.transform.DOScale (Vector3.one, DUPLICATE_SCALE_TWEEN_TIME_SEC).SetEase (DG.Tweening.Ease.OutBack);
		}


		IEnumerator doNewCardScaleTweenAfterDelay()
		{
			yield return new WaitForSeconds (DUPLICATE_SCALE_TWEEN_DELAY);

			if (destroyed) 
			{
				yield break;
			}

			NewCardTextContainer.gameObject.SetActive (true);
			NewCardTextContainer.transform.localScale = Vector3.zero;
			specialDialogScaleTween = NewCardTextContainer.transform.DOScale (Vector3.one, DUPLICATE_SCALE_TWEEN_TIME_SEC).SetEase (DG.Tweening.Ease.OutBack);
		}

		void OnDestroy()
		{
			destroyed = true;

			if (scaleTween != null) 
			{
				scaleTween.Kill ();
			}

			if (specialDialogScaleTween != null) 
			{
				specialDialogScaleTween.Kill ();
			}

			Selected = null;
		}
	}
}
