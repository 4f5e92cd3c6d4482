/*
 * Runs the star point purchase popup. The controller feeds it the wallet gold and the next cost,
 * and a throttled update tick redraws the gold label and decides whether the purchase button can
 * be pressed. The button is pressable only while no purchase is in progress and the cost is at
 * most the gold held. SetPerformingPurchase(true) locks it at once, while false unlocks it after a
 * 1.5 second delay. Separate show and close buttons toggle the popup's container.
 */
using Currency;
using Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UpdateDispatch;
using Utils;

namespace GuildianRuins.Nav
{
    public class StarPointsPurchaseView : MonoBehaviour
    {
        const float WALLET_GOLD_UPDATE_FREQ_SEC = 0.2f;
        const float ENABLE_PURCHASING_DELAY_SEC = 1.5f;

        public Button PerformPurchaseButton = default;

        [SerializeField] GameObject purchaseContainer = default;
        [SerializeField] LocalizedTextBase titleLocalizedText = default;
        [SerializeField] LocalizedTextBase goldInWalletLocalizedText = default;
        [SerializeField] TextMeshProUGUI costButtonText = default;
        [SerializeField] Button closePurchaseButton = default;
        [SerializeField] Button showPurchaseButton = default;

        UpdateDispatcher updateDispatcher;
        double currentGoldInWallet;
        double cost;
        /// <summary>
        /// Starts at -1, so the first tick past the throttle redraws for any non-negative gold
        /// amount.
        /// </summary>
        double lastGoldInWallet = -1;
        float updateTimeElapsed;
        bool performingPurchase;

        void Awake()
        {
            titleLocalizedText.UpdateSingleReplacement(CurrencyConstants.GetCurrencyDataByCode("SP").GetFormattedGlyph());

            updateDispatcher = DIFramework.AppContext.Container.GetRegisteredInstance<UpdateDispatcher>();
            updateDispatcher.Updated += onUpdated;

            closePurchaseButton.onClick.AddListener(onCloseClicked);
            showPurchaseButton.onClick.AddListener(onShowPurchaseClicked);

            purchaseContainer.SetActive(false);
        }

        void OnDestroy()
        {
            updateDispatcher.Updated -= onUpdated;
            showPurchaseButton.onClick.RemoveAllListeners();
            closePurchaseButton.onClick.RemoveAllListeners();
            PerformPurchaseButton.onClick.RemoveAllListeners();
        }

        public void SetPerformingPurchase(bool isPurchasing)
        {
            if(isPurchasing)
            {
                setIsPurchasing(true);
            }
            else
            {
                StartCoroutine(enablePurchasingAfterDelay());
            }
        }

        IEnumerator enablePurchasingAfterDelay()
        {
            yield return new WaitForSeconds(ENABLE_PURCHASING_DELAY_SEC);
            setIsPurchasing(false);
        }

        void setIsPurchasing(bool enabled)
        {
            performingPurchase = enabled;
            // For example, a cost of 100 with 99 gold leaves the button disabled even when no
            // purchase is running.
            PerformPurchaseButton.interactable = !performingPurchase && cost <= currentGoldInWallet;
        }

        void onShowPurchaseClicked()
        {
            purchaseContainer.SetActive(true);
            // The show button is disabled while the popup is open and is restored by the close
            // button.
            showPurchaseButton.interactable = false;
        }

        void onCloseClicked()
        {
            purchaseContainer.SetActive(false);
            showPurchaseButton.interactable = true;
        }

        public void UpdateGoldInWallet(double goldInWallet)
        {
            // Only stores the value; the label and button are updated by the next onUpdated tick.
            currentGoldInWallet = goldInWallet;
        }

        public void SetCost(double cost)
        {
            // The button's interactable state is not recomputed here; it picks up the new cost on
            // the next setIsPurchasing call or gold change.
            this.cost = cost;
            costButtonText.text = NumberUtils.GetSuffixedStringFromNumber(cost, 2) + " " + CurrencyConstants.GetCurrencyDataByCode("GC").GetFormattedGlyph();
        }

        void onUpdated()
        {
            // Unscaled time keeps the 0.2 second throttle running when Time.timeScale is 0 or
            // changed.
            updateTimeElapsed += Time.unscaledDeltaTime;
            if(updateTimeElapsed < WALLET_GOLD_UPDATE_FREQ_SEC)
            {
                return;
            }

            updateTimeElapsed = 0f;

            // Nothing is redrawn while gold is unchanged, so a cost change alone doesn't reach the
            // button through this path.
            if(currentGoldInWallet == lastGoldInWallet)
            {
                return;
            }

            PerformPurchaseButton.interactable = !performingPurchase && cost <= currentGoldInWallet;

            lastGoldInWallet = currentGoldInWallet;
            goldInWalletLocalizedText.UpdateSingleReplacement(NumberUtils.GetSuffixedStringFromNumber(currentGoldInWallet, 2) + " " + CurrencyConstants.GetCurrencyDataByCode("GC").GetFormattedGlyph());
        }
    }
}
