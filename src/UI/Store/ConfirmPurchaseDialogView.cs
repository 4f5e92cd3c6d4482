/*
 * Holds the confirmation dialog's inspector-assigned widgets and mesh containers, which
 * ShowPurchaseConfirmDialogCMD refills each time a tile is chosen.
 */
using UI.Store;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Currency;
using static Platforms.PlatformStore;

namespace UI.Store
{
	public class ConfirmPurchaseDialogView : MonoBehaviour
	{
		public Image ItemImage;

		public TextMeshProUGUI ItemNameText;

		public TextMeshProUGUI ItemDescriptionText;

		public TextMeshProUGUI CurrencyGlyphText;

		public TextMeshProUGUI PriceText;

		public Button BuyNowButton;

		public Button BuyGemsButton;

		public Transform ChestContainer;

		public Transform CardContainer;

		public Transform CurrencyContainer;

		public TimerTextView TimerTextView;

		private void Awake()
		{
			// Hidden at start; the command turns it on only when the chosen tile shows a timer.
			TimerTextView.gameObject.SetActive(value: false);
		}

		public void ClearViews()
		{
			clearChildren(ChestContainer);
			clearChildren(CardContainer);
			clearChildren(CurrencyContainer);
		}

		/// <summary>
		/// Destroys every child of the given container, walking indices from last to first.
		/// </summary>
		private void clearChildren(Transform parent)
		{
			if (parent.childCount != 0)
			{
				for (int num = parent.childCount - 1; num >= 0; num--)
				{
					UnityEngine.Object.Destroy(parent.GetChild(num).gameObject);
				}
			}
		}
	}
}
