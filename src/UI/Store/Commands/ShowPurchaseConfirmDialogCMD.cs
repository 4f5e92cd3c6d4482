/*
 * Copies a selected store tile into the purchase confirmation dialog. Old meshes are cleared
 * first. A tile holding a mesh gets a fresh instance in the dialog's matching container, while a
 * sprite tile has its closeup sprite loaded by name. The texts, the buy-gems prompt and the
 * countdown are then mirrored from the tile.
 */
using DIFramework;
using Inventory;
using Player;
using System;
using UI.Store;
using UnityEngine;
using Utils;

namespace UI.Store.Commands
{
	public class ShowPurchaseConfirmDialogCMD
	{
		private PurchasableItemView purchasableItemView;

		private ConfirmPurchaseDialogView confirmPurchDialogView;

		private InventoryModel playerInventoryModel;

		public ShowPurchaseConfirmDialogCMD(PurchasableItemView purchasableItemView, ConfirmPurchaseDialogView confirmPurchDialogView)
		{
			this.purchasableItemView = purchasableItemView;
			this.confirmPurchDialogView = confirmPurchDialogView;
			playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
		}

		public void Execute()
		{
			// Clearing first keeps meshes from an earlier selection out of the dialog; Unity's
			// Destroy takes effect at the end of the frame.
			confirmPurchDialogView.ClearViews();
			if (purchasableItemView.MeshViewGameObject != null)
			{
				cloneMesh();
			}
			else
			{
				setImage();
			}
			confirmPurchDialogView.ItemNameText.text = purchasableItemView.NameText.text;
			confirmPurchDialogView.ItemDescriptionText.text = purchasableItemView.PlayfabCatalogItem.CatalogItem.Description;
			confirmPurchDialogView.CurrencyGlyphText.text = purchasableItemView.CurrencyGlyphText.text;
			confirmPurchDialogView.PriceText.text = purchasableItemView.PriceText.text;
			// Shows the buy-gems button only for gem-priced tiles that cost more than the current
			// balance, for example a price of 500 against 300 gems.
			if (purchasableItemView.CurrencyCode == "GM" && (long)purchasableItemView.PlayfabCatalogItem.StoreItem.VirtualCurrencyPrices["GM"] > playerInventoryModel.GemsCurrencyAmount)
			{
				confirmPurchDialogView.BuyGemsButton.gameObject.SetActive(value: true);
			}
			else
			{
				confirmPurchDialogView.BuyGemsButton.gameObject.SetActive(value: false);
			}
			// Mirrors the tile's own timer flag, which SetupPurchasableItemViewCMD turns on only
			// for time-limited one-time bundles.
			if (purchasableItemView.TimerTextView.gameObject.activeSelf)
			{
				confirmPurchDialogView.TimerTextView.gameObject.SetActive(value: true);
				confirmPurchDialogView.TimerTextView.SetTimeRemaining(purchasableItemView.TimerTextView.GetTimeRemaining());
			}
			else
			{
				confirmPurchDialogView.TimerTextView.gameObject.SetActive(value: false);
			}
			// Asks Unity to unload assets that nothing references any more.
			Resources.UnloadUnusedAssets();
		}

		private void cloneMesh()
		{
			confirmPurchDialogView.ItemImage.gameObject.SetActive(value: false);
			// The tile keeps its own mesh, and the new instance is parented by item type in the
			// same way PurchasableItemView.SetMeshView does it.
			GameObject gameObject = UnityEngine.Object.Instantiate(purchasableItemView.MeshViewGameObject);
			ItemType itemType = purchasableItemView.ItemType;
			Transform parent = null;
			switch (itemType)
			{
			case ItemType.CardsContainer:
				parent = confirmPurchDialogView.ChestContainer;
				break;
			case ItemType.Card:
			case ItemType.Guildian:
				parent = confirmPurchDialogView.CardContainer;
				break;
			case ItemType.None:
				parent = confirmPurchDialogView.CurrencyContainer;
				break;
			default:
				throw new Exception("Unhandled ItemType: " + itemType);
			}
			gameObject.transform.SetParent(parent, worldPositionStays: false);
		}

		private void setImage()
		{
			if (purchasableItemView.ItemImage.overrideSprite != null)
			{
				// Preview and closeup sprites share an asset name in different resource folders,
				// so the preview sprite's name selects the closeup.
				Sprite overrideSprite = Resources.Load<Sprite>("Store/PurchaseCloseup/" + purchasableItemView.ItemImage.overrideSprite.name);
				confirmPurchDialogView.ItemImage.overrideSprite = overrideSprite;
			}
			else
			{
				confirmPurchDialogView.ItemImage.overrideSprite = null;
				UnityEngine.Debug.LogWarning("Selected PurchasableItem doesn't have a Sprite specified: " + purchasableItemView.NameText.name);
			}
			confirmPurchDialogView.ItemImage.gameObject.SetActive(value: true);
		}
	}
}
