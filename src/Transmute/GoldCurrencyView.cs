/*
 * Shows the player's gold as a suffixed number followed by the currency glyph, read from the
 * inventory model held in the app container. Gold-change events and the per-frame check in Update
 * share one throttle. A change that arrives too early sets a pending flag, and Update redraws once
 * the window has passed.
 */
using UnityEngine;
using TMPro;
using DIFramework;
using Player;
using Utils;
using Inventory;
using Currency;

namespace Transmute
{
	[RequireComponent(typeof(TextMeshProUGUI))]
	public class GoldCurrencyView : MonoBehaviour 
	{
		private const float UPDATE_TIME_SEC = 0.3f;

		private float nextUpdateTime;
		private bool updatePending;
		private InventoryModel playerInventoryModel;
		private TextMeshProUGUI goldText;

		private void Awake()
		{
			goldText = GetComponent<TextMeshProUGUI>();

			// Starting the window at the current time lets the call at the end of Awake draw at
			// once.
			nextUpdateTime = Time.unscaledTime;

			playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
			playerInventoryModel.GoldCurrencyAmountUpdated += onGoldUpdated;

			// Draws the current amount now instead of waiting for the first change event.
			onGoldUpdated(playerInventoryModel.GoldCurrencyAmount);
		}

		private void OnDestroy()
		{
			playerInventoryModel.GoldCurrencyAmountUpdated -= onGoldUpdated;
		}

		private void Update()
		{
			if (updatePending && Time.unscaledTime >= nextUpdateTime)
			{
				onGoldUpdated(playerInventoryModel.GoldCurrencyAmount);
			}
		}

		private void onGoldUpdated(double goldCurrency)
		{
			// At most one redraw per 0.3 s of unscaled time. A change that lands inside that
			// window is shown once the window has passed.
			if (Time.unscaledTime < nextUpdateTime)
			{
				updatePending = true;
				return;
			}

			updatePending = false;
			nextUpdateTime = Time.unscaledTime + UPDATE_TIME_SEC;

			// The event's argument is ignored and the model's current amount is read, so a redraw
			// that was held back shows the latest value, not the one that triggered it.
			goldText.text = NumberUtils.GetSuffixedStringFromNumber(playerInventoryModel.GoldCurrencyAmount, 2) + " " + CurrencyConstants.GetCurrencyDataByCode("GC").GetFormattedGlyph();
		}


	}
}
