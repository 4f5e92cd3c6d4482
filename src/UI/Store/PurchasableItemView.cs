/*
 * A store tile that shows either a sprite or a parented mesh, together with its name, price and
 * currency glyph. When its button is pressed, it raises Clicked with itself. The click listener is
 * added on enable and removed on disable. ShowPurchaseConfirmDialogCMD later reads ItemType,
 * MeshViewGameObject, CurrencyCode and the image's overrideSprite to rebuild the tile in the
 * confirm dialog.
 */
using System;
using Currency;
using Inventory;
using static Platforms.PlatformStore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace UI.Store
{
	public class PurchasableItemView : MonoBehaviour
	{
		public Image BackgroundImage;

		public Image ItemImage;

		public Transform ChestContainer;

		public Transform CardContainer;

		public Transform CurrencyContainer;

		public Image SelectedImage;

		public TextMeshProUGUI NameText;

		public TextMeshProUGUI CurrencyGlyphText;

		public TextMeshProUGUI PriceText;

		public TextMeshProUGUI ValueDescriptionText;

		public CatalogStoreItem PlayfabCatalogItem;

		public string CurrencyCode;

		public Button Button;

		public TimerTextView TimerTextView;

		/// <summary>
		/// Subscribers receive the tile itself; the event is cleared in OnDestroy.
		/// </summary>
		public event Action<PurchasableItemView> Clicked;

		public ItemType ItemType
		{
			get;
			private set;
		}

		/// <summary>
		/// Set only by SetMeshView and null for sprite tiles, which is how the confirm dialog
		/// chooses between copying a mesh and loading a closeup image.
		/// </summary>
		public GameObject MeshViewGameObject
		{
			get;
			private set;
		}

		private void Awake()
		{
			SelectedImage.gameObject.SetActive(value: false);
			ValueDescriptionText.gameObject.SetActive(value: false);
		}

		private void OnEnable()
		{
			// Paired with RemoveAllListeners in OnDisable so each enable adds one listener; any
			// other listeners on the button are removed too.
			Button.onClick.AddListener(onButtonClicked);
		}

		private void OnDestroy()
		{
			Clicked = null;
			MeshViewGameObject = null;
		}

		public void SetValueDescription(string valueDescription)
		{
			ValueDescriptionText.gameObject.SetActive(value: true);
			ValueDescriptionText.text = valueDescription;
		}

		private void OnDisable()
		{
			Button.onClick.RemoveAllListeners();
		}

		public void SetMeshView(GameObject meshViewGO, string name, string cost, CurrencyData currencyData, ItemType itemType)
		{
			ItemImage.gameObject.SetActive(value: false);
			Transform parent = null;
			switch (itemType)
			{
			case ItemType.CardsContainer:
				parent = ChestContainer;
				break;
			case ItemType.Card:
			case ItemType.Guildian:
				parent = CardContainer;
				break;
			case ItemType.None:
				parent = CurrencyContainer;
				break;
			default:
				throw new Exception("Unhandled itemType: " + itemType);
			}
			// With worldPositionStays false the mesh keeps its local transform values, so it sits
			// relative to the container.
			meshViewGO.transform.SetParent(parent, worldPositionStays: false);
			ItemType = itemType;
			MeshViewGameObject = meshViewGO;
			setData(name, cost, currencyData);
		}

		public void SetSpriteView(Sprite sprite, string name, string cost, CurrencyData currencyData)
		{
			ItemImage.overrideSprite = sprite;
			setData(name, cost, currencyData);
		}

		private void setData(string name, string cost, CurrencyData currencyData)
		{
			NameText.text = name;
			PriceText.text = cost;
			CurrencyGlyphText.text = currencyData.GetFormattedGlyph();
			// The confirm dialog compares this code with "GM" for its buy-gems check.
			CurrencyCode = currencyData.CurrencyCode;
		}

		private void onButtonClicked()
		{
			if (this.Clicked != null)
			{
				this.Clicked(this);
			}
		}
	}
}
