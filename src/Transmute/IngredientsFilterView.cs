/*
 * Collects the ingredient list's filter settings and raises Updated with a new
 * TransmuteIngredientFilters snapshot whenever one changes. The settings come from two item-type
 * buttons, a rarity drop-down, a search text box and two duplicate toggles. The buttons, drop-down
 * and toggles report through listeners added in Awake. The text box is polled in Update every 0.1
 * s, and only a changed value is reported. Reset returns the controls and the cached fields to
 * buff cards, no rarity, empty text and both toggles on.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Inventory;
using System.Collections.Generic;

namespace Transmute
{
	/// <summary>
	/// A value type, so each Updated call hands listeners their own copy of the settings.
	/// </summary>
	public struct TransmuteIngredientFilters
	{
		public ItemType ItemType;
		public Rarity.RarityType RarityType;
		public string ContentsText;
		public bool HighestDupeCountFirst;
		public bool OnlyShowDupes;

		public TransmuteIngredientFilters(ItemType itemType, Rarity.RarityType rarityType, string contentsText, bool highestDupeCountFist, bool onlyShowDupes)
		{
			ItemType = itemType;
			RarityType = rarityType;
			ContentsText = contentsText;
			HighestDupeCountFirst = highestDupeCountFist;
			OnlyShowDupes = onlyShowDupes;
		}
	}

	public class IngredientsFilterView : MonoBehaviour 
	{
		public static readonly Color SELECTED_COLOR = Color.white;
		public static readonly Color UNSELECTED_COLOR = Color.grey;

		private const float TEXT_UPDATE_SEC = 0.1f;

		#region events

		public event System.Action<TransmuteIngredientFilters> Updated;

		#endregion events

		#region fields

		[SerializeField]
		private Button BuffCardsButton;
		[SerializeField]
		private Button GuildianCardsButton;

		[SerializeField]
		private RectTransform RarityDropDownContainer;
		[SerializeField]
		private TMP_Dropdown RarityDropDown;

		[SerializeField]
		private InputField TextContentsInput;

		[SerializeField]
		private RectTransform SearchAndRarityContainer;

		[SerializeField]
		private Toggle OnlyShowDupesToggle;
		[SerializeField]
		private Toggle HighestDupesFirstToggle;

		private ItemType selectedItemType;
		private Rarity.RarityType selectedRarityType;
		private string textContents;

		private bool onlyShowDupes;
		private bool highestDupesFirst;

		private float textUpdateElapsedSec;

		#endregion

		#region functions

		private void Awake()
		{
			RarityDropDown.ClearOptions();
			List<string> rarityOptions = new List<string>();
			// None goes first, so option index 0 means no rarity filter, which matches Reset
			// setting the value to 0 and the rarity to None.
			rarityOptions.Add(Rarity.RarityType.None.ToString());
			foreach (Rarity.RarityType r in System.Enum.GetValues(typeof(Rarity.RarityType)))
			{
				// Skips None, which is already added, and every value past Legendary, so the
				// options depend on the enum's numeric order.
				if (r == Rarity.RarityType.None || r > Rarity.RarityType.Legendary)
				{
					continue;
				}

				rarityOptions.Add(r.ToString());
			}
			RarityDropDown.AddOptions(rarityOptions);


			// Called before the listeners are attached, so setting the controls here does not
			// reach dispatchUpdate. A later call to Reset sets the controls while the listeners
			// are attached, so it may raise Updated.
			Reset();

			BuffCardsButton.onClick.AddListener(onBuffCardsClicked);
			GuildianCardsButton.onClick.AddListener(onGuildianCardsClicked);
			RarityDropDown.onValueChanged.AddListener(onRarityDropDownValueChanged);
			HighestDupesFirstToggle.onValueChanged.AddListener(onHighestDupesFirstToggled);
			OnlyShowDupesToggle.onValueChanged.AddListener(onlyShowDupesToggled);
		}

		private void OnDestroy()
		{
			BuffCardsButton.onClick.RemoveAllListeners();
			GuildianCardsButton.onClick.RemoveAllListeners();
			RarityDropDown.onValueChanged.RemoveAllListeners();
		}

		public void Reset()
		{
			BuffCardsButton.image.color = SELECTED_COLOR;
			GuildianCardsButton.image.color = UNSELECTED_COLOR;
			selectedItemType = ItemType.Card;

			RarityDropDown.value = 0;
			selectedRarityType = Rarity.RarityType.None;

			TextContentsInput.text = string.Empty;
			textContents = string.Empty;

			OnlyShowDupesToggle.isOn = true;
			onlyShowDupes = true;

			HighestDupesFirstToggle.isOn = true;
			highestDupesFirst = true;
		}

		private void onBuffCardsClicked()
		{
			// Clicking the type that is already selected does nothing, so no redundant Updated is
			// raised.
			if (selectedItemType == ItemType.Card)
			{
				return;
			}

			BuffCardsButton.image.color = SELECTED_COLOR;
			GuildianCardsButton.image.color = UNSELECTED_COLOR;
			selectedItemType = ItemType.Card;
			// The rarity drop-down shows only for buff cards. For guildians it is hidden, but the
			// chosen rarity is still put into the snapshot.
			RarityDropDownContainer.gameObject.SetActive(true);

			dispatchUpdate();
		}

		private void onGuildianCardsClicked()
		{
			if (selectedItemType == ItemType.Guildian)
			{
				return;
			}
			GuildianCardsButton.image.color = SELECTED_COLOR;
			BuffCardsButton.image.color = UNSELECTED_COLOR;

			selectedItemType = ItemType.Guildian;

			RarityDropDownContainer.gameObject.SetActive(false);

			dispatchUpdate();
		}

		private void onRarityDropDownValueChanged(int value)
		{
			// The option label is turned back into the enum by name, so labels must stay exactly
			// the ToString names added in Awake.
			selectedRarityType = (Rarity.RarityType)System.Enum.Parse(typeof(Rarity.RarityType),RarityDropDown.options[value].text);
			dispatchUpdate();
		}

		private void onHighestDupesFirstToggled(bool isON)
		{
			highestDupesFirst = isON;
			dispatchUpdate();
		}

		private void onlyShowDupesToggled(bool isOn)
		{
			onlyShowDupes = isOn;
			dispatchUpdate();
		}

		private void Update()
		{
			// Uses scaled deltaTime, so a paused timescale also pauses the search polling.
			textUpdateElapsedSec += Time.deltaTime;
			if (textUpdateElapsedSec < TEXT_UPDATE_SEC)
			{
				return;
			}

			textUpdateElapsedSec = 0;

			// Several keystrokes inside one 0.1 s window produce a single update, and an unchanged
			// text produces none.
			if (TextContentsInput.text != textContents)
			{
				textContents = TextContentsInput.text;
				dispatchUpdate();
			}
		}

		private void dispatchUpdate()
		{
			if (Updated != null)
			{
				// With no subscribers nothing is built. Each dispatch builds a new snapshot from
				// the cached fields, not from the controls.
				Updated(new TransmuteIngredientFilters(selectedItemType, selectedRarityType, textContents, highestDupesFirst, onlyShowDupes));
			}
		}

		#endregion
	}
}
