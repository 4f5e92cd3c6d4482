/*
 * Widget references for one summary row, filled by PurchaseSummaryView.AddItem on each
 * instantiated copy.
 */
using TMPro;
using UnityEngine;

namespace UI.Store
{
	public class PurchasedItemView : MonoBehaviour
	{
		public TextMeshProUGUI ItemNameText;

		public Transform ChestContainer;

		public Transform CardContainer;

		public Transform CurrencyContainer;

		public TextMeshProUGUI AmountText;
	}
}
