// How the store's prefab (StoreUIView) arranges its objects, as Unity's prefab file would; the
// stand-in fills the rest of its serialized fields.
using Localization;
using TMPro;
using UI.Store;
using UnityEngine;
using static Host.Prefab;

namespace Host
{
	public static class StorePrefabs
	{
		public static void Declare()
		{
			Engine.Shapes[typeof(StoreUIView)] = c =>
			{
				var store = (StoreUIView)c;
				Transform items = Get<Transform>(store, "purchaseableItemsUI");
				// The gem count sits on its own panel, which the view hides with the scroll areas.
				Move(store.GemsCountText, Holder("GemsCount", store.transform));
				Move(store.CloseErrorButton, store.ErrorDialog);
				// The offers and the selected offer's dialog are the items UI, hidden while busy.
				Move(store.ItemsScrollContainerLeft, items);
				Move(store.ItemsScrollContainerRight, items);
				Move(store.GemPurchasesContainer, store.ItemsScrollContainerLeft.transform);
				Move(store.BundlePurchasesContainer, store.ItemsScrollContainerRight.transform);
				Move(store.ConfirmPurchaseDialog, items);
				Move(store.ConfirmPurchaseDialogView, store.ConfirmPurchaseDialog.transform);
				// The offer template is kept in the bundle list; its copies are named after it.
				PurchasableItemView template = Get<PurchasableItemView>(store, "purchasableItemViewReference");
				template.gameObject.name = "PurchasableItem";
				Move(template, store.BundlePurchasesContainer);
				Under<TMProLocalizedText>(store.ErrorDialog, "ErrorText").Token = "storeuiview.error";
			};
			// An offer's timer shows only when its setup turns it on (a limited bundle).
			Engine.Shapes[typeof(PurchasableItemView)] = c => ((PurchasableItemView)c).TimerTextView.gameObject.SetActive(false);
			Engine.Shapes[typeof(PurchaseSummaryView)] = c =>
			{
				var summary = (PurchaseSummaryView)c;
				PurchasedItemView template = Get<PurchasedItemView>(summary, "purchasedItemViewReference");
				template.gameObject.name = "PurchasedItem";
				Move(template, summary.MeshesLayoutContainer);
			};
			// The timer's text is the text on its own object.
			Engine.Shapes[typeof(TimerTextView)] = c => Set(c, "timeText", c.GetComponent<TextMeshProUGUI>());
		}
	}
}
