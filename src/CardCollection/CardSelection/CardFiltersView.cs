/*
 * Drives the filter panel UI: a search field, effect and rarity dropdowns, and an upgradeable-only
 * toggle. The rarity list is built once in Awake, while effect options come from whatever set
 * ChangeFiltersSet receives. ChangeFiltersSet removes every control listener, writes the set's
 * values into the controls and then adds the listeners back, so filling the controls raises no
 * change events. The search, effect and rarity handlers compare against the last value seen, and
 * only when it differs do they store it and fire FilterValuesChanged with all four current values;
 * the toggle fires on every change.
 */
using System;
using System.Collections.Generic;
using Inventory.Buffs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CardCollection.CardSelection
{
    public class CardFiltersView : MonoBehaviour
    {
        [SerializeField] private TMP_InputField searchInput;
        [SerializeField] private TMP_Dropdown buffEffectTypeDropDown;
        [SerializeField] private TMP_Dropdown rarityDropDown;
        [SerializeField] private Toggle upgradeableCardsOnlyToggle;
        
        /// <summary>
        /// Rarity labels in dropdown order, with None always at index 0.
        /// </summary>
        private List<string> rarityPullDownOptions = new List<string>();

        public event Action<string, BuffEffectType, Rarity.RarityType, bool> FilterValuesChanged;
        
        /// <summary>
        /// The last values sent or loaded from the set, used to skip handler calls that change
        /// nothing.
        /// </summary>
        private string prevSearchValue;
        private BuffEffectType prevBuffEffectType;
        private Rarity.RarityType prevRarity;
        
        /// <summary>
        /// The set whose effect array maps dropdown indices to effects.
        /// </summary>
        private CardFiltersSet currentFiltersSet;

        private void Awake()
        {
            rarityPullDownOptions.Add(Rarity.RarityType.None.ToString());
            // Enum.GetValues lists None too, so it is skipped here after being added first, and
            // every value from EndOfUpcoming upward is left out.
            foreach (Rarity.RarityType rarity in Enum.GetValues(typeof(Rarity.RarityType)))
            {
                if (rarity >= Rarity.RarityType.EndOfUpcoming || rarity == Rarity.RarityType.None)
                {
                    continue;
                }
                rarityPullDownOptions.Add(rarity.ToString());
            }
            rarityDropDown.ClearOptions();
            rarityDropDown.AddOptions(rarityPullDownOptions);

            upgradeableCardsOnlyToggle.isOn = false;
        }

        private void OnDestroy()
        {
            this.FilterValuesChanged = null;
            // Removes the listeners added in ChangeFiltersSet so the controls no longer call into
            // this destroyed view.
            this.searchInput.onValueChanged.RemoveAllListeners();
            this.buffEffectTypeDropDown.onValueChanged.RemoveAllListeners();
            this.rarityDropDown.onValueChanged.RemoveAllListeners();
            this.upgradeableCardsOnlyToggle.onValueChanged.RemoveAllListeners();
        }

        public void ChangeFiltersSet(CardFiltersSet cardFiltersSet)
        {
            this.currentFiltersSet = cardFiltersSet;
            // Listeners come off before the controls are set, because setting text or value would
            // otherwise fire the handlers.
            this.searchInput.onValueChanged.RemoveAllListeners();
            this.buffEffectTypeDropDown.onValueChanged.RemoveAllListeners();
            this.rarityDropDown.onValueChanged.RemoveAllListeners();
            this.upgradeableCardsOnlyToggle.onValueChanged.RemoveAllListeners();

            this.searchInput.text = cardFiltersSet.SearchString;
            // The stored values are synced to the set, so the first real user edit is compared
            // against what is shown.
            this.prevSearchValue = cardFiltersSet.SearchString;

            this.buffEffectTypeDropDown.ClearOptions();
            this.buffEffectTypeDropDown.AddOptions(cardFiltersSet.BuffEffectPullDownOptions);
            this.prevBuffEffectType = cardFiltersSet.SelectedBuffEffectType;
            // Maps the stored effect back to its dropdown index through the effect types list,
            // which lines up with the options.
            this.buffEffectTypeDropDown.value = Array.IndexOf(cardFiltersSet.BuffEffectTypes, prevBuffEffectType);
            
            this.prevRarity = cardFiltersSet.SelectedRarityType;
            // Rarity is matched by label because the dropdown lists names rather than enum values;
            // None maps to index 0.
            this.rarityDropDown.value = this.rarityPullDownOptions.IndexOf(this.prevRarity.ToString());

            // Listeners are added back only after every control holds the set's values.
            this.searchInput.onValueChanged.AddListener(this.onSearchValueChanged);
            this.buffEffectTypeDropDown.onValueChanged.AddListener(this.onBuffEffectValueChanged);
            this.rarityDropDown.onValueChanged.AddListener(this.onRarityValueChanged);
            this.upgradeableCardsOnlyToggle.onValueChanged.AddListener(this.onUpgradableCardsValueChanged);
        }

        private void onSearchValueChanged(string searchValue)
        {
            if (searchValue != this.prevSearchValue)
            {
                this.prevSearchValue = searchValue;
                dispatchChange();
            }
        }

        private void onBuffEffectValueChanged(int index)
        {
            // The index is mapped through the current set's effect array, which the options were
            // built from.
            if (this.currentFiltersSet.BuffEffectTypes[index] != this.prevBuffEffectType)
            {
                this.prevBuffEffectType = this.currentFiltersSet.BuffEffectTypes[index];
                dispatchChange();
            }
        }

        private void onRarityValueChanged(int index)
        {
            // The option label is parsed back into the enum, reversing how Awake built the list.
            Rarity.RarityType selectedRarity = (Rarity.RarityType)Enum.Parse(typeof(Rarity.RarityType), this.rarityDropDown.options[index].text);
            if (selectedRarity != this.prevRarity)
            {
                this.prevRarity = selectedRarity;
                dispatchChange();
            }
        }

        /// <summary>
        /// The toggle keeps no previous value, so every toggle change is dispatched.
        /// </summary>
        private void onUpgradableCardsValueChanged(bool upgradeableCards)
        {
            dispatchChange();
        }

        private void dispatchChange()
        {
            Debug.Log("Filter values updated: " + prevSearchValue + ", " + prevBuffEffectType.ToString() + ", " + prevRarity.ToString());
            
            if (FilterValuesChanged != null)
            {
                // The toggle state is read live from the control rather than from a stored value.
                FilterValuesChanged(this.prevSearchValue, this.prevBuffEffectType, this.prevRarity, upgradeableCardsOnlyToggle.isOn);
            }
        }
    }
}
