/*
 * A single day's entry in the daily rewards list. It displays the reward count and day, a claimed
 * marker, a claim button for the claimable day, and come-back-tomorrow text. It raises
 * ClaimClicked when the button is pressed.
 */
using Currency;
using System;
using TMPro;
using UI.Dailies.Commands;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace UI.Dailies
{
	public class RewardListElemView : MonoBehaviour
	{
		private const string COUNT_PREFIX = "x";

		[SerializeField] private GameObject contentContainer;
		public Transform ChestContainer;
		public Transform CardContainer;
		public Transform CurrencyContainer;
		[SerializeField] private Image selectionImage;
		[SerializeField] private TextMeshProUGUI countText;
		[SerializeField] private Localization.LocalizedTextBase dayLocalizedText;
		[SerializeField] private GameObject claimedTextContainer;
		[SerializeField] private Button claimButton;
		[SerializeField] private GameObject comeBackTomorrowContainer;

		public event Action<RewardListElemView> ClaimClicked;

		[HideInInspector] public string BundleItemID;
		[HideInInspector] public int Day;


		/// <summary>
		/// Every state marker starts hidden until SetData or the later calls turn it on.
		/// </summary>
		private void Awake()
		{
			selectionImage.gameObject.SetActive(false);
			claimedTextContainer.SetActive(false);
			claimButton.gameObject.SetActive(false);
			comeBackTomorrowContainer.gameObject.SetActive(false);
		}

		/// <summary>
		/// Clears the button listener and event subscribers so nothing points at a destroyed entry.
		/// </summary>
		private void OnDestroy()
		{
			claimButton.onClick.RemoveAllListeners();
			ClaimClicked = null;
		}

		private void onButtonClicked()
		{
			// Hiding the button first stops a second claim from the same entry.
			claimButton.gameObject.SetActive(false);

			if (ClaimClicked != null)
				ClaimClicked(this);
		}

		public void SetData(string bundleItemID, double count, int day, bool highlightCurrent, bool isClaimable, bool claimed)
		{
			BundleItemID = bundleItemID;
			Day = day;

			countText.text = COUNT_PREFIX + NumberUtils.GetSuffixedStringFromNumber(count, 2);
			dayLocalizedText.UpdateSingleReplacement(day.ToString());

			claimedTextContainer.SetActive(claimed);
			claimButton.gameObject.SetActive(isClaimable);

			if (isClaimable)
			{
				// The click listener is added only to claimable entries, and only here.
				claimButton.onClick.AddListener(onButtonClicked);
			}

			// The current day shows come-back-tomorrow text only when it is highlighted but cannot
			// be claimed yet.
			comeBackTomorrowContainer.SetActive(highlightCurrent && !isClaimable);
			selectionImage.gameObject.SetActive(highlightCurrent);


		}

		public void SetClaimed()
		{
			claimedTextContainer.SetActive(true);
		}

		public void ShowComeBackText()
		{
			comeBackTomorrowContainer.SetActive(true);
		}
	}
}
