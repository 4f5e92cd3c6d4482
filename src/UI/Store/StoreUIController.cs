/*
 * Runs the store screen. Showing it displays a loading message and waits on the platform store's
 * Ready stream; once the catalog arrives, it fetches bundle expiries, builds one item view per
 * catalog item and selects an initial item. Clicking an item highlights it and fills the confirm
 * dialog, and Buy Now locks the buttons and calls the platform purchase. On success it completes
 * the purchase, hides one-time bundles and selects again; failure or cancellation shows the error
 * dialog. exitStoreAfterError decides whether closing that dialog also closes the store, and the
 * gem count text follows the inventory's update event.
 */
using DIFramework;
using Inventory;
using Inventory.Bundle;
using Platforms;
using Player;
using Player.Commands;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using System.Linq;
using UI;
using UI.Store.Commands;
using UniRx;
using UnityEngine;

namespace UI.Store
{
    public class StoreUIController : IUIController
    {
        private const string LOADING_INV_MESSAGE = "Getting Inventory...";
        private const string PERFORMING_PURCH_MESSAGE = "Performing Purchase...";

        public event Action<IUIController, bool> RequestFocus;
        public event Action<IUIController> ViewHidden;
        public event Action<IUIController> ViewShown;

        public bool IsViewVisible { get { return storeUIView.gameObject.activeSelf; } }

        public UIViewType UIViewType { get { return UIViewType.Store; } }

        private StoreUIView storeUIView;
        private CatalogModel catalogModel;
        private Inventory.InventoryModel playerInventoryModel;
        private PlatformStore platform;

        /// <summary>
        /// Maps each catalog item to the view spawned for it. It is filled in
        /// OnGetPlayerExpiriesComplete and cleared on hide, and used to find views during selection
        /// and to toggle button interactability.
        /// </summary>
        private Dictionary<PlatformStore.CatalogStoreItem, PurchasableItemView> catalogItemToView = new Dictionary<PlatformStore.CatalogStoreItem, PurchasableItemView>();
        private List<PlatformStore.CatalogStoreItem> storeItems;
        private PurchasableItemView currentItemView;
        private PlatformStore.CatalogStoreItem selectedPurchase;

        /// <summary>
        /// True while the catalog is still loading, so an error at that stage closes the whole
        /// store instead of returning to the item list.
        /// </summary>
        private bool exitStoreAfterError;
        /// <summary>
        /// Item ID to select once the items are built; null means take the first visible item. It
        /// is cleared once a match is selected.
        /// </summary>
        private string specificIDToSelect;

        public StoreUIController(StoreUIView storeUIView)
        {
            this.storeUIView = storeUIView;
            catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
            playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
            playerInventoryModel.GemsCurrencyAmountUpdated += onGemsAmountUpdated;
            // Called once directly so the text shows the current amount before any update event
            // fires.
            onGemsAmountUpdated(playerInventoryModel.GemsCurrencyAmount);
            platform = AppContext.Container.GetRegisteredInstance<PlatformStore>();

            storeUIView.CloseButton.onClick.AddListener(OnClosePressed);
            storeUIView.ConfirmPurchaseDialogView.BuyNowButton.onClick.AddListener(onBuyNowClicked);
            storeUIView.PurchaseSummaryView.CloseButton.onClick.AddListener(onPurchaseSummaryClosed);
            storeUIView.ShowFullStoreButton.onClick.AddListener(() => SetScrollAreasVisability(true));
        }

        private void OnClosePressed()
        {
            HideView(false);
        }

        private void onPurchaseSummaryClosed()
        {
            SetScrollAreasVisability(true);
            storeUIView.PurchaseSummaryView.gameObject.SetActive(false);
            storeUIView.SetPurchaseItemsUIVisibility(true);
        }

        private void onGemsAmountUpdated(int gemAmount)
        {
            storeUIView.GemsCountText.text = gemAmount.ToString();
        }

        /// <summary>
        /// Hides the view whatever gamePaused is, then unloads unused assets and runs a garbage
        /// collection before raising ViewHidden.
        /// </summary>
        public void HideView(bool gamePaused = false)
        {
            storeUIView.gameObject.SetActive(false);
            // Clearing is needed because disabling the view makes StoreUIView.OnDisable destroy
            // the spawned item views, so the keys would otherwise map to destroyed objects.
            catalogItemToView.Clear();

            Resources.UnloadUnusedAssets();
            System.GC.Collect();

            if (ViewHidden != null)
            {
                ViewHidden(this);
            }
        }

        public void ShowView()
        {
            Resources.UnloadUnusedAssets();
            System.GC.Collect();

            // The item list stays hidden behind the loading message until the catalog and expiries
            // arrive.
            storeUIView.SetPurchaseItemsUIVisibility(false);
            storeUIView.StatusDialog.ShowMessage(LOADING_INV_MESSAGE);

            storeUIView.gameObject.SetActive(true);

            // Cancelling the loading message goes to the error dialog; because exitStoreAfterError
            // is set just below, closing that dialog then closes the store.
            storeUIView.StatusDialog.CancelButton.onClick.AddListener(showError);

            exitStoreAfterError = true;
            platform.Ready.Subscribe(
                onStoreReceived,
                onStoreFailed);

            if (ViewShown != null)
            {
                ViewShown(this);
            }
        }

        /// <summary>
        /// True shows the scroll areas, their blockers, the gem count and the selection highlight,
        /// and hides the Show Full Store button; false does the reverse. currentItemView must
        /// already be set.
        /// </summary>
        public void SetScrollAreasVisability(bool isVisible)
        {
            storeUIView.ShowFullStoreButton.gameObject.SetActive(!isVisible);
            storeUIView.GemsCountText.transform.parent.gameObject.SetActive(isVisible);
            storeUIView.ItemsScrollContainerLeft.SetActive(isVisible);
            storeUIView.MeshBlockerImageLeft.SetActive(isVisible);
            storeUIView.ItemsScrollContainerRight.SetActive(isVisible);
            storeUIView.MeshBlockerImageRight.SetActive(isVisible);
            currentItemView.SelectedImage.gameObject.SetActive(isVisible);
        }

        public void SetSpecificIDToSelect(string iDToSelect)
        {
            specificIDToSelect = iDToSelect;
        }

        private void SetAllButtonsInteractable(bool interactable)
        {
            storeUIView.CloseButton.interactable = interactable;
            storeUIView.ConfirmPurchaseDialogView.BuyNowButton.interactable = interactable;
            storeUIView.ConfirmPurchaseDialogView.BuyGemsButton.interactable = interactable;

            // Covers every spawned item button, so no other item can be picked while a purchase is
            // pending.
            foreach (PlatformStore.CatalogStoreItem storeItem in catalogItemToView.Keys)
            {
                catalogItemToView[storeItem].Button.interactable = interactable;
            }
        }

        private void onStoreReceived(List<PlatformStore.CatalogStoreItem> storeItems)
        {
            // Now that the catalog has arrived, later errors return to the item list rather than
            // closing the store.
            exitStoreAfterError = false;
            this.storeItems = storeItems;
            // Item views are built only after the player's bundle expiries have been fetched.
            new GetAllBundlesExpiriesCMD(OnGetPlayerExpiriesComplete).Execute();
        }

        private void OnGetPlayerExpiriesComplete()
        {
            storeUIView.SetPurchaseItemsUIVisibility(true);
            storeUIView.StatusDialog.Close();

            new UpdateAllBundlesExpiriesCMD(storeItems, null).Execute();

            Currency.CurrencyData incomeCurrencyData = null;

            for (int i = 0; i < storeItems.Count; i++)
            {
                PurchasableItemView itemView = null;

                string currencyCode = null;
                // Finds the one currency with a price above zero. For example, prices {A: 50, B:
                // 0} give currencyCode A; two positive prices throw, and no positive price leaves
                // currencyCode null.
                foreach (var kvp in storeItems[i].StoreItem.VirtualCurrencyPrices)
                {
                    // catalog prices can return multiple prices for a single item, but we only want one.
                    if (kvp.Value > 0)
                    {
                        if (!string.IsNullOrEmpty(currencyCode))
                        {
                            throw new Exception("Store items must only be purchasable with 1 currency. Found: " + storeItems[i].StoreItem.VirtualCurrencyPrices.Count);
                        }

                        currencyCode = kvp.Key;
                    }
                }

                var currencyData = Currency.CurrencyConstants.GetCurrencyDataByCode(currencyCode);

                // Keeps the first income currency seen; after the loop, its glyph labels the
                // bundle area.
                if (incomeCurrencyData == null && currencyData.IsIncomeCurrency)
                {
                    incomeCurrencyData = currencyData;
                }

                itemView = currencyData.IsIncomeCurrency ? storeUIView.AddBundlePurchaseItem() : storeUIView.AddGemPurchaseItem();

                new SetupPurchasableItemViewCMD(storeItems[i], itemView, currencyData).Execute();
                itemView.Clicked += onPurchaseItemClicked;
                itemView.PlayfabCatalogItem = storeItems[i];

                // Add throws if the same catalog item appears twice in the list.
                catalogItemToView.Add(storeItems[i], itemView);
            }
            
            storeUIView.SetIncomeCurrencyGlyphText(incomeCurrencyData.GetFormattedGlyph());
            selectInitialPurchaseItem();
        }

        private void selectInitialPurchaseItem()
        {
            // With no requested ID, the first visible item is taken. Otherwise only a visible item
            // whose ID matches is selected; if none matches, nothing is selected and the ID stays
            // set.
            bool selectFirstAvalable = specificIDToSelect == null;

            for (int i = 0; i < storeItems.Count; i++)
            {
                // Skips inactive views, such as a one-time bundle hidden after its purchase.
                if (catalogItemToView[storeItems[i]].gameObject.activeSelf)
                {
                    // select the first available
                    // or select the specific one
                    if (selectFirstAvalable || storeItems[i].ItemId == specificIDToSelect)
                    {
                        specificIDToSelect = null;
                        onPurchaseItemClicked(catalogItemToView[storeItems[i]]);
                        // The flourish animation plays only when a specific ID was requested; the
                        // default first-item pick passes skip as true and just sets the dialog to
                        // full scale.
                        storeUIView.ActivateCenterAreaFlurish(selectFirstAvalable);
                        break;
                    }
                }
            }
        }

        private void onStoreFailed(Exception ex)
        {
            showError();
        }

        private void onPurchaseItemClicked(PurchasableItemView purchasableItemView)
        {
            if (currentItemView != null)
            {
                currentItemView.SelectedImage.gameObject.SetActive(false);
            }

            currentItemView = purchasableItemView;
            currentItemView.SelectedImage.gameObject.SetActive(true);

            new ShowPurchaseConfirmDialogCMD(purchasableItemView, storeUIView.ConfirmPurchaseDialogView).Execute();
            
        }

        private void onBuyNowClicked()
        {
            SetAllButtonsInteractable(false);
            storeUIView.SetPurchaseItemsUIVisibility(false);

            selectedPurchase = currentItemView.PlayfabCatalogItem;

            storeUIView.StatusDialog.ShowMessage(PERFORMING_PURCH_MESSAGE);

            // Cancelling while the purchase is pending shows the error dialog, and showError
            // removes this listener again.
            storeUIView.StatusDialog.CancelButton.onClick.AddListener(onPurchaseCancelled);

            platform.Purchase(
                selectedPurchase,
                currentItemView.CurrencyCode,
                onPurchassSuccess,
                onPurchaseError);
        }

        private void onPurchassSuccess(PlatformStore.PurchaseEvent purchaseEvent)
        {
            storeUIView.StatusDialog.Close();

            new CompletePurchaseCMD(selectedPurchase, purchaseEvent.Item.ItemId, purchaseEvent.PurchaseItemResult, storeUIView).Execute();

            SetAllButtonsInteractable(true);

            // check if this item is a one-time use bundle
            // to disable display and request server update
            var selectedCatalogItem = catalogModel.GetItemByID(selectedPurchase.ItemId) as BundleItemModel;
            // A one-time bundle's view is hidden and its expiry refreshed, so the selection below
            // passes over it and picks another visible item.
            if (selectedCatalogItem != null && selectedCatalogItem.IsOneTimeBundle)
            {
                // disable display and request update
                currentItemView.gameObject.SetActive(false);
                new UpdateAllBundlesExpiriesCMD(storeItems, onStarterExpiryUpdated, selectedCatalogItem.ID).Execute();
            }

            selectInitialPurchaseItem();
        }

        private void onStarterExpiryUpdated()
        {
            Debug.Log("One Time bundle expiry updated.");
        }

        private void onPurchaseCancelled()
        {
            showError();
        }

        private void onPurchaseError(PlatformStore.PurchaseEvent playFabError)
        {
            showError();
        }

        /// <summary>
        /// Shared end point for load failure, load cancel, purchase failure and purchase cancel. It
        /// closes the status dialog, clears its cancel listeners and re-enables all buttons before
        /// showing the error dialog.
        /// </summary>
        private void showError()
        {
            storeUIView.StatusDialog.Close();
            storeUIView.StatusDialog.CancelButton.onClick.RemoveAllListeners();

            SetAllButtonsInteractable(true);

            storeUIView.ErrorDialog.gameObject.SetActive(true);
            storeUIView.CloseErrorButton.onClick.AddListener(onErrorClosed);
        }

        private void onErrorClosed()
        {
            storeUIView.ErrorDialog.gameObject.SetActive(false);
            // Listeners are removed here because showError adds a new one on each error.
            storeUIView.CloseErrorButton.onClick.RemoveAllListeners();

            storeUIView.SetPurchaseItemsUIVisibility(true);

            if (exitStoreAfterError)
            {
                HideView();
            }
        }
    }
}
