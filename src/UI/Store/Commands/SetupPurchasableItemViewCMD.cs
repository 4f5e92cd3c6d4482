/*
 * Fills one store tile from a catalog store entry. Non-bundle items get a spawned 3D mesh priced
 * from the stored catalog number. Bundles get a preview sprite, a formatted price and an optional
 * value description. One-time bundles also get either a countdown or a hidden tile, depending on
 * the player's tracked remaining time.
 */
using Currency;
using DIFramework;
using Inventory;
using Inventory.Bundle;
using Inventory.Commands;
using static Platforms.PlatformStore;
using Player;
using UI.Store;
using UnityEngine;

namespace UI.Store.Commands
{
	/// <summary>
	/// Shape used by JsonUtility, so the public field name has to match the key in the store item's
	/// custom data JSON.
	/// </summary>
	internal class ValueDescription
	{
		public string ValueDescriptionOverride;
	}

	public class SetupPurchasableItemViewCMD
	{
		private const string VALUE_DESCRIPTION_OVERRIDE_PROP = "ValueDescriptionOverride";

		private CatalogStoreItem storeItem;

		private PurchasableItemView purchaseableItemView;

		private CurrencyData currencyData;

		private CatalogModel catalogModel;

		private PlayerModel playerModel;

		private int currencyAmount;

		public SetupPurchasableItemViewCMD(CatalogStoreItem storeItem, PurchasableItemView purchaseableItemView, CurrencyData currencyData)
		{
			this.storeItem = storeItem;
			this.purchaseableItemView = purchaseableItemView;
			this.currencyData = currencyData;
			catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
			playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();
		}

		public void Execute()
		{
			ItemModel itemByID = catalogModel.GetItemByID(storeItem.ItemId);
			BundleItemModel bundleItemModel = itemByID as BundleItemModel;
			if (bundleItemModel == null)
			{
				spawnItemView(itemByID);
				return;
			}
			string playFabCatalogVirtualCurrencyPriceString;
			// Without metadata the price comes from the catalog's virtual currency prices;
			// non-integer currencies are stored in hundredths, so 1999 is shown as 19.99.
			if (storeItem.Metadata == null)
			{
				if (!currencyData.IsIntegerBased)
				{
					float num = storeItem.StoreItem.VirtualCurrencyPrices[currencyData.CurrencyCode];
					num /= 100f;
					playFabCatalogVirtualCurrencyPriceString = num.ToString("n2");
				}
				else
				{
					uint num2 = storeItem.StoreItem.VirtualCurrencyPrices[currencyData.CurrencyCode];
					playFabCatalogVirtualCurrencyPriceString = num2.ToString();
				}
			}
			else
			{
				playFabCatalogVirtualCurrencyPriceString = storeItem.Metadata.localizedPriceString;
			}
			Sprite sprite = null;
			if (string.IsNullOrEmpty(bundleItemModel.ImageID))
			{
				UnityEngine.Debug.LogWarning("Purchasable item bundle is missing ImageID.");
			}
			else
			{
				// The loaded sprite's name is what ShowPurchaseConfirmDialogCMD uses to find the
				// matching closeup sprite.
				sprite = Resources.Load<Sprite>("Store/PurchasePreview/" + bundleItemModel.ImageID);
			}
			purchaseableItemView.SetSpriteView(sprite, bundleItemModel.Name, playFabCatalogVirtualCurrencyPriceString, currencyData);
			string text = null;
			if (storeItem.StoreItem.CustomData != null)
			{
				ValueDescription valueDescription = JsonUtility.FromJson<ValueDescription>(storeItem.StoreItem.CustomData.ToString());
				text = valueDescription.ValueDescriptionOverride;
			}
			// The custom data override wins and the bundle's own ValueDescription is the fallback;
			// with neither, the text stays hidden as PurchasableItemView.Awake left it.
			if (string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(bundleItemModel.ValueDescription))
			{
				text = bundleItemModel.ValueDescription;
			}
			if (!string.IsNullOrEmpty(text))
			{
				purchaseableItemView.SetValueDescription(text);
			}
			// Hidden by default; it is shown below only for time-limited one-time bundles.
			purchaseableItemView.TimerTextView.gameObject.SetActive(value: false);
			if (!bundleItemModel.IsOneTimeBundle)
			{
				return;
			}
			// A tracked remaining time of 0 or less hides the whole tile; otherwise a positive
			// time limit shows the countdown using the tracked time for this bundle ID.
			if (playerModel.KeyToBundleTimeRemaining.ContainsKey(bundleItemModel.ID) && playerModel.KeyToBundleTimeRemaining[bundleItemModel.ID] <= 0)
			{
				purchaseableItemView.gameObject.SetActive(value: false);
			}
			else if (bundleItemModel.TimeLimitForBundle > 0)
			{
				purchaseableItemView.TimerTextView.gameObject.SetActive(value: true);
				purchaseableItemView.TimerTextView.SetTimeRemaining(playerModel.KeyToBundleTimeRemaining[bundleItemModel.ID]);
			}
		}

		private void spawnItemView(ItemModel itemModel)
		{
			new SpawnItemViewFromTypeCMD(itemModel, "StoreUIMeshes", onItemMeshSpawned, null).Execute();
		}

		private void onItemMeshSpawned(GameObject itemMeshGO, ItemModel itemModel)
		{
			// Mesh tiles show the catalog price number as it is stored for the given currency.
			purchaseableItemView.SetMeshView(itemMeshGO, itemModel.Name, storeItem.StoreItem.VirtualCurrencyPrices[currencyData.CurrencyCode].ToString(), currencyData, itemModel.ItemType);
		}
	}
}
