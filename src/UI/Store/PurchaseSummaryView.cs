/*
 * The panel shown after a purchase. A hidden template row is instantiated as its own sibling once
 * per AddItem call. Each row gets a spawned mesh in the container for its item type, a name, and
 * an amount when that amount is positive. Enabling the panel shows its background and, one frame
 * later, sizes the backing image to the meshes layout. Disabling it hides the background and
 * destroys every row except the template.
 */
using System.Collections;
using Inventory;
using Utils;
using UnityEngine;
using UnityEngine.UI;
using System;

using Object = UnityEngine.Object;

namespace UI.Store
{
	public class PurchaseSummaryView : MonoBehaviour
	{
		public Button CloseButton;

		public Image PurchaseSummaryItemsContainerImage;

		public Transform PurchaseSummaryBackground;

		public RectTransform MeshesLayoutContainer;

		[SerializeField]
		private PurchasedItemView purchasedItemViewReference;

		private void Awake()
		{
			// The template stays inactive, and only its instantiated copies are shown.
			purchasedItemViewReference.gameObject.SetActive(value: false);
		}

		private void OnEnable()
		{
			PurchaseSummaryBackground.gameObject.SetActive(value: true);
			StartCoroutine(setImageBGAfterDelay());
		}

		private IEnumerator setImageBGAfterDelay()
		{
			// Waits one frame so that Unity's layout has updated the container before its anchors
			// and size are copied.
			yield return null;
			RectTransform imageRectTrans = PurchaseSummaryItemsContainerImage.transform as RectTransform;
			imageRectTrans.anchorMin = MeshesLayoutContainer.anchorMin;
			imageRectTrans.anchorMax = MeshesLayoutContainer.anchorMax;
			imageRectTrans.sizeDelta = MeshesLayoutContainer.sizeDelta;
		}

		private void OnDisable()
		{
			PurchaseSummaryBackground.gameObject.SetActive(value: false);
			Transform parent = purchasedItemViewReference.transform.parent;
			for (int num = parent.childCount - 1; num >= 0; num--)
			{
				// The template is a sibling of the rows and must survive, so it is the only child
				// skipped.
				if (parent.GetChild(num).gameObject != purchasedItemViewReference.gameObject)
				{
					Object.Destroy(parent.GetChild(num).gameObject);
				}
			}
		}

        public void AddItem(GameObject view, string name, double currencyAmount, ItemType itemType)
        {
            PurchasedItemView purchaView = Object.Instantiate(purchasedItemViewReference);
            purchaView.gameObject.SetActive(true);
            purchaView.transform.SetParent(purchasedItemViewReference.transform.parent, false);
            Transform parent = null;
            switch (itemType)
            {
                case ItemType.None:
                    parent = purchaView.CurrencyContainer;
                    break;
                case ItemType.CardsContainer:
                    parent = purchaView.ChestContainer;
                    break;
                case ItemType.Guildian:
                case ItemType.Card:
                    parent = purchaView.CardContainer;
                    break;
                default:
                    throw new Exception("Unhandled ItemType.");
            }

            view.transform.SetParent(parent, false);
            if (!string.IsNullOrEmpty(name))
            {
                purchaView.ItemNameText.text = name;
            }

            // Item rows pass 0, so only currency rows show an amount; a zero or negative amount
            // hides the text instead.
            if (currencyAmount > 0.0)
            {
                purchaView.AmountText.text =
                    NumberUtils.GetSuffixedStringFromNumber(currencyAmount, 2);
            }
            else
            {
                purchaView.AmountText.gameObject.SetActive(false);
            }
        }
    }
}
