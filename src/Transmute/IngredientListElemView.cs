/*
 * A clickable row for one owned item in the ingredient list. It shows the item's name, its rarity
 * colour and how many copies are still free, and for guildians how many are equipped. The free
 * count is the stack size minus the copies held back minus the copies already placed in the
 * current recipe. The row is enabled only while that count is positive and the flag from
 * SetInteractable is on. SetData must run before any count update, because every count reads
 * ItemModel.
 */
using UnityEngine;
using Inventory;
using UnityEngine.UI;
using Inventory.Guildians;
using TMPro;

namespace Transmute 
{
	[RequireComponent(typeof(Button))]
	[RequireComponent(typeof(Image))]
	public class IngredientListElemView : MonoBehaviour 
	{
		#region constants

		private static readonly Color32 DISABLED_TEXT_COLOR = new Color32(128,128,128, 255);
		private static readonly Color32 ENABLED_TEXT_COLOR = new Color32(255, 255, 255, 255);

		#endregion constants

		#region events

		public event System.Action<IngredientListElemView> Clicked;

		#endregion

		#region fields

		[HideInInspector]
		public ItemModel ItemModel;

		/// <summary>
		/// Copies of this item placed in the current recipe. They are subtracted from the free
		/// count, and ResetAndUpdate clears them.
		/// </summary>
		[HideInInspector]
		public int NumInCurrentRecipe;

		[SerializeField]
		private TextMeshProUGUI CardNameText;
		[SerializeField]
		private TextMeshProUGUI NumInUseText;
		[SerializeField]
		private TextMeshProUGUI CardCountText;

		private Button button;
		private Image image;
		private bool interactable;

		#endregion fields

		#region functions

		private void Awake()
		{
			button = GetComponent<Button>();
			button.onClick.AddListener(onButtonCLicked);
			image = GetComponent<Image>();
			interactable = true;
		}

		private void OnDestroy()
		{
			Clicked = null;
			button.onClick.RemoveAllListeners();
			ItemModel = null;
		}

		private void onButtonCLicked()
		{
			if (Clicked != null)
			{
				Clicked(this);
			}
		}

		public void ResetAndUpdate()
		{
			NumInCurrentRecipe = 0;
			UpdateCountAndInteractability();
		}

		public void SetData(ItemModel itemModel)
		{
			ItemModel = itemModel;
			CardNameText.text = itemModel.Name;

			image.color = Rarity.RarityConstants.RARITY_TO_COLOR[itemModel.RarityType];

			UpdateCountAndInteractability();
		}

		private int getAvailableCards()
		{
			int inUse = getCardsInUse();

			// Example: stack 5, one held back and two in the recipe gives 2. The result can go
			// negative: stack 1, one held back and one in the recipe gives -1.
			int result = ItemModel.StackedCount - inUse - NumInCurrentRecipe;

			return result;
		}

		public void UpdateCountAndInteractability()
		{
			int count = getAvailableCards();
			// Negative counts are shown as 0.
			CardCountText.text = (count >= 0) ? count.ToString() : "0";

			updateInteractability();
		}

		private void updateInteractability()
		{
			int count = getAvailableCards();
			// Both conditions must hold: a positive free count alone cannot enable a row that
			// SetInteractable turned off.
			bool isEnabledCount = count > 0 && interactable;

			button.interactable = isEnabledCount;
			Color32 textColor = (isEnabledCount)? ENABLED_TEXT_COLOR : DISABLED_TEXT_COLOR;
			CardCountText.color = textColor;
			CardNameText.color = textColor;

		}

		/// <summary>
		/// Returns the copies held back and also refreshes the in-use label as a side effect. A
		/// guildian holds back its equipped count, or 1 if none are equipped. Any other item always
		/// holds back 1, so a single copy of an item is never free.
		/// </summary>
		private int getCardsInUse()
		{
			if (ItemModel.ItemType == ItemType.Guildian)
			{
				GuildianItemModel guildianItemModel = (ItemModel as GuildianItemModel);
				int numEquipped = guildianItemModel.NumEquipped;
				NumInUseText.text = numEquipped + "/" + ItemModel.StackedCount + " in use";
				NumInUseText.gameObject.SetActive(true);

				return (numEquipped > 0)? numEquipped : 1;
			}

			NumInUseText.gameObject.SetActive(false);
			return 1;
		}

		public void SetInteractable(bool interactable)
		{
			// The flag is stored so that later count updates keep honouring it.
			this.interactable = interactable;
			updateInteractability();
		}

		#endregion
	}
}
