/*
 * Unity view for the theatre scene. It switches panels for each state (fetching, next-showing
 * countdown, reward list, buff activated, content unavailable), shows the confirm-purchase and
 * not-enough-gems dialogs, and moves the camera with DOTween between start, far and close anchors.
 * OnEnable resets the camera to the start anchor and hides most panels. The controller then calls
 * the Show and Play methods and passes in completion callbacks. A circle-fill countdown loop calls
 * its completion handler once when it reaches zero. OnDestroy kills that tween and calls any
 * pending handler so callers are not left waiting.
 */
using System;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Theatre
{
	public class TheatreSceneView : MonoBehaviour
	{
		/// <summary>
		/// Layer name for this scene. AddCardToForgeSlotCMD passes the same literal when spawning
		/// items.
		/// </summary>
		public const string RENDER_LAYER = "AdditiveScene";

		public Camera MainCamera;
		public Button CloseSceneButton;
		[SerializeField] private NextRewardCountdownView nextRewardCountDownView;
		[SerializeField] private TextMeshProUGUI fetchingContentText;
		[SerializeField] private Transform startCamDestination;
		[SerializeField] private Transform screenFarCamDestination;
		[SerializeField] private Transform screenCloseDestination;
		[SerializeField] private Image circleFillImage;
		[SerializeField] private TextMeshProUGUI countDownText;
		[SerializeField] private TextMeshProUGUI contentUnavailableText;
		[SerializeField] private GameObject notEnoughGemsMessage;
		[SerializeField] private Button closeNotEnoughGemsMessageButton;
		[SerializeField] private GameObject confirmGemPurchaseMessage;
		[SerializeField] private Button cancelGemPurchaseButton;
		[SerializeField] private Button confirmGemPurchaseButton;
		[SerializeField] private LocalizedTextBase gemCostResetText;
		[SerializeField] private GameObject gemsInventoryContainer;
		[SerializeField] private TextMeshProUGUI gemsInventoryText;
		
		[SerializeField] private TextMeshProUGUI titleText;
		[SerializeField] private TextMeshProUGUI buffActivatedText;
		
		private const float INTRO_TWEEN_TIME_SEC = 1.5f;
		private const float CLOSE_UP_TWEEN_TIME_SEC = 2f;
		/// <summary>
		/// Look-at targets are the anchor position pushed this far along the anchor's forward
		/// vector, so the camera ends up facing in the anchor's forward direction.
		/// </summary>
		private const float LOOK_AT_EXTENSION = 9999;
		/// <summary>
		/// Length of one countdown step. A count of 3 takes 3 × 0.75 = 2.25 s.
		/// </summary>
		private const float COUNT_DOWN_ITERATION_SEC = 0.75f;

		private int currentCountDown;
		private Action circleFillCompleteHandler;
		private Tween circleFillTween;

		private void Awake()
		{
			closeNotEnoughGemsMessageButton.onClick.AddListener(() => notEnoughGemsMessage.SetActive(false));
			
			cancelGemPurchaseButton.onClick.AddListener(() =>
			{
				confirmGemPurchaseMessage.SetActive(false);
				// Cancelling drops the pending confirm handler, so a later confirm press cannot
				// run an old purchase.
				confirmGemPurchaseButton.onClick.RemoveAllListeners();
			});
			
			NoAdsAvailableText.gameObject.SetActive(false);
		}

		private void OnEnable()
		{
			// The camera snaps to the start anchor on every enable, so the intro tween always
			// starts from the same place.
			MainCamera.transform.position = startCamDestination.position;
			MainCamera.transform.forward = startCamDestination.forward;
			
			circleFillImage.gameObject.SetActive(false);
			countDownText.gameObject.SetActive(false);
			contentUnavailableText.gameObject.SetActive(false);
			fetchingContentText.gameObject.SetActive(true);
			gemCostResetText.gameObject.SetActive(false);
			gemsInventoryContainer.SetActive(false);
			buffActivatedText.gameObject.SetActive(false);

			notEnoughGemsMessage.SetActive(false);
			confirmGemPurchaseMessage.SetActive(false);
		}
		
		public void ShowFetchingContent()
		{
			fetchingContentText.gameObject.SetActive(true);
			RewardSelectionView.gameObject.SetActive(false);
			nextRewardCountDownView.gameObject.SetActive(false);
			titleText.gameObject.SetActive(false);
			gemCostResetText.gameObject.SetActive(false);
			nextRewardCountDownView.gameObject.SetActive(false);
		}
		
		public void ShowNextShowingTime(TimeSpan timespan)
		{
			fetchingContentText.gameObject.SetActive(false);
			RewardSelectionView.gameObject.SetActive(false);
			titleText.gameObject.SetActive(false);
			gemCostResetText.gameObject.SetActive(false);
			nextRewardCountDownView.gameObject.SetActive(true);
			nextRewardCountDownView.SetNextShowingTime(timespan);
		}

		public void ShowRewardsView()
		{
			fetchingContentText.gameObject.SetActive(false);
			RewardSelectionView.gameObject.SetActive(true);
			titleText.gameObject.SetActive(true);
			gemCostResetText.gameObject.SetActive(true);
			nextRewardCountDownView.gameObject.SetActive(false);
		}
		
		public void ShowBuffActivatedText()
		{
			buffActivatedText.gameObject.SetActive(true);
			titleText.gameObject.SetActive(false);
			gemCostResetText.gameObject.SetActive(false);
			NoAdsAvailableText.gameObject.SetActive(false);
			
			// Punches the scale by 30% of its current size over 0.5 s, with vibrato 2 and
			// elasticity 1.
			buffActivatedText.transform.DOPunchScale(buffActivatedText.transform.localScale * 0.3f, 0.5f, 2, 1);
		}

		private void OnDestroy()
		{
			CloseSceneButton.onClick.RemoveAllListeners();
			
			if (circleFillTween != null)
			{
				circleFillTween.Kill();
			}
			
			if (circleFillCompleteHandler != null)
			{
				// The handler is cleared before it is called, so it runs at most once even if the
				// call leads back into this code.
				Action tempHandler = circleFillCompleteHandler;
				circleFillCompleteHandler = null;
				
				tempHandler();
			}
			
			closeNotEnoughGemsMessageButton.onClick.RemoveAllListeners();
			cancelGemPurchaseButton.onClick.RemoveAllListeners();
			confirmGemPurchaseButton.onClick.RemoveAllListeners();
		}

		public void SetGemsInventoryText(int gems)
		{
			gemsInventoryContainer.SetActive(true);
			// A count of 25 is shown as "25" followed by the glyph of the currency with code "GM".
			gemsInventoryText.text = gems + Currency.CurrencyConstants.GetCurrencyDataByCode("GM").GetFormattedGlyph();
		}

		public void SetResetTimeText(TimeSpan timespan)
		{
			gemCostResetText.gameObject.SetActive(true);

			string hourText = timespan.Hours > 0 ? timespan.Hours + "h:" : string.Empty;
			// Minutes appear whenever hours appear, even if they are zero. 1h 0m 5s gives
			// "1h:0m:5s", 0h 3m 5s gives "3m:5s" and 0h 0m 5s gives "5s".
			string minutesText = !string.IsNullOrEmpty(hourText) || timespan.Minutes > 0 ? timespan.Minutes + "m:" : string.Empty;
			string secondsText = timespan.Seconds + "s";
			
			gemCostResetText.UpdateSingleReplacement(hourText + minutesText + secondsText);
		}
		
		public void ShowConfirmGemPurchaseMessage(Action onPurchaseConfirmedHandler)
		{
			confirmGemPurchaseMessage.SetActive(true);
			
			// Old listeners are removed before adding the new one, so reopening the dialog keeps
			// only the latest handler.
			confirmGemPurchaseButton.onClick.RemoveAllListeners();
			confirmGemPurchaseButton.onClick.AddListener(() =>
			{
				// The handler runs before the dialog hides. onGemPurchaseConfirmed then starts the
				// close-up.
				onPurchaseConfirmedHandler();
				confirmGemPurchaseMessage.SetActive(false);
			});
		}
		
		public void ShowNotEnoughGemsMessage()
		{
			notEnoughGemsMessage.gameObject.SetActive(true);
		}

		public void PlayIntroTween(Action onCompleteHandler)
		{
			MainCamera.transform.DOMove(screenFarCamDestination.position, INTRO_TWEEN_TIME_SEC)
					 .SetEase(Ease.InOutCubic).OnComplete(() => onCompleteHandler());
			
			MainCamera.transform.DOLookAt(screenFarCamDestination.position + screenFarCamDestination.forward * LOOK_AT_EXTENSION, INTRO_TWEEN_TIME_SEC)
					 .SetEase(Ease.InOutCubic);
		}

		public void PlayCloseUpTween(Action onCompleteHandler)
		{
			MainCamera.transform.DOMove(screenCloseDestination.position, CLOSE_UP_TWEEN_TIME_SEC)
					 .SetEase(Ease.InOutCubic);
			
			MainCamera.transform.DOLookAt(screenCloseDestination.position + screenCloseDestination.forward * LOOK_AT_EXTENSION, CLOSE_UP_TWEEN_TIME_SEC)
					 .SetEase(Ease.InOutCubic).OnComplete(() => onCompleteHandler());
		}

		public void PlayMoveFromScreenTween()
		{
			// The reward list is shown again and the countdown circle and digits are hidden before
			// the camera moves back to the far anchor.
			RewardSelectionView.gameObject.SetActive(true);
			circleFillImage.gameObject.SetActive(false);
			countDownText.gameObject.SetActive(false);
			
			MainCamera.transform.DOMove(screenFarCamDestination.position, CLOSE_UP_TWEEN_TIME_SEC)
					 .SetEase(Ease.InOutCubic);
			
			MainCamera.transform.DOLookAt(screenFarCamDestination.position + screenFarCamDestination.forward * LOOK_AT_EXTENSION, CLOSE_UP_TWEEN_TIME_SEC)
									 .SetEase(Ease.InOutCubic);
		}
		
		public RewardSelectionView RewardSelectionView;

		public TextMeshProUGUI NoAdsAvailableText;

		private void playCountDownIteration()
		{
			countDownText.text = currentCountDown.ToString();

			// Each step refills the circle to full and drains it linearly to empty over one step.
			circleFillImage.fillAmount = 1.0f;
			circleFillTween = circleFillImage.DOFillAmount(0, COUNT_DOWN_ITERATION_SEC).OnComplete(onFillIterationCompleted).SetEase(Ease.Linear);
		}

		private void onFillIterationCompleted()
		{
			currentCountDown -= 1;
			// Starting at 3, the digits show 3, 2 and 1, and the handler runs when the count
			// reaches 0.
			if (currentCountDown == 0)
			{
				if (circleFillCompleteHandler != null)
				{
					Action tempHandler = circleFillCompleteHandler;
					circleFillCompleteHandler = null;
				
					tempHandler();
				}
			}
			else
			{
				playCountDownIteration();
			}
		}

		public void ShowContentUnavailable()
		{
			fetchingContentText.gameObject.SetActive(false);
			RewardSelectionView.gameObject.SetActive(false);
			countDownText.gameObject.SetActive(false);
			circleFillImage.gameObject.SetActive(false);
			contentUnavailableText.gameObject.SetActive(true);
		}
	}
}
