/*
 * Keeps two filter sets, one for guildian cards and one for quest cards, and hands whichever is
 * active to the view. Values the view reports are copied back into that set and raised again as a
 * single filter-set event. ChangeFiltersSet must run before the view reports any change, because
 * onFilterValuesChanged writes into currentFiltersSet. Switching sets pushes the set into the view
 * and then fires the event once with the set's stored values, so listeners refilter at once.
 * Search, effect and rarity are kept per set, while the upgradeable-only flag is written to both
 * sets and so carries across a switch.
 */
namespace CardCollection.CardSelection
{
    using System;
    using System.Collections.Generic;
    using Inventory.Buffs;

    public class CardFiltersController
    {
        /// <summary>
        /// The view whose change event this controller listens to; Destroy unhooks from it.
        /// </summary>
        private CardFiltersView cardFiltersView;
        
        /// <summary>
        /// Both sets are built once in the constructor and kept for the controller's lifetime, so
        /// each category keeps its own search, effect and rarity between switches.
        /// </summary>
        private CardFiltersSet guildianFilterSet;
        private CardFiltersSet questFilterSet;
        
        /// <summary>
        /// Points at one of the two sets above and stays null until the first ChangeFiltersSet
        /// call.
        /// </summary>
        private CardFiltersSet currentFiltersSet;

        public CardFiltersController(CardFiltersView cardFiltersView)
        {
            this.cardFiltersView = cardFiltersView;
            this.buildGuildianFilterSet();
            this.buildQuestFilterSet();

            // Subscribed only after both sets exist, since the handler writes into them.
            this.cardFiltersView.FilterValuesChanged += this.onFilterValuesChanged;
        }

        /// <summary>
        /// Raised with the active set after its values were updated, both on user edits and on
        /// every ChangeFiltersSet call.
        /// </summary>
        public event Action<CardFiltersSet> FilterValuesChanged;

        public void Destroy()
        {
            // Clears outside listeners and unhooks from the view; call once the controller is no
            // longer used.
            this.FilterValuesChanged = null;
            this.cardFiltersView.FilterValuesChanged -= this.onFilterValuesChanged;
        }

        private void buildGuildianFilterSet()
        {
            this.guildianFilterSet = new CardFiltersSet();
            this.guildianFilterSet.BuffTargetTypes = CardCollectionConstants.GUILDIAN_BUFF_TARGET_TYPES;
            // Default comes first so a fresh set opens on it, and the order of this array fixes
            // the dropdown indices the view maps back to effects.
            this.guildianFilterSet.BuffEffectTypes = new[]
            {
                BuffEffectType.Default,
                BuffEffectType.Attack,
                BuffEffectType.Explore,
                BuffEffectType.MaxHitPoints,
            };

            this.guildianFilterSet.BuffEffectPullDownOptions = new List<string>();
            // One option label per effect, in the same order, so option i stands for
            // BuffEffectTypes[i].
            for (int effectIndex = 0; effectIndex < this.guildianFilterSet.BuffEffectTypes.Length; ++effectIndex)
            {
                this.guildianFilterSet.BuffEffectPullDownOptions.Add(this.guildianFilterSet.BuffEffectTypes[effectIndex].ToString());
            }

            this.guildianFilterSet.SelectedBuffEffectType = BuffEffectType.Default;
            this.guildianFilterSet.SelectedRarityType = Rarity.RarityType.None;
        }

        private void buildQuestFilterSet()
        {
            this.questFilterSet = new CardFiltersSet();
            this.questFilterSet.BuffTargetTypes = CardCollectionConstants.QUEST_BUFF_TARGET_TYPES;
            // Quest cards offer a different effect list, again with Default first.
            this.questFilterSet.BuffEffectTypes = new[]
            {
                BuffEffectType.Default,
                BuffEffectType.GoldCurrency,
                BuffEffectType.Experience,
            };

            this.questFilterSet.BuffEffectPullDownOptions = new List<string>();
            for (int effectIndex = 0; effectIndex < this.questFilterSet.BuffEffectTypes.Length; ++effectIndex)
            {
                this.questFilterSet.BuffEffectPullDownOptions.Add(this.questFilterSet.BuffEffectTypes[effectIndex].ToString());
            }

            this.questFilterSet.SelectedBuffEffectType = BuffEffectType.Default;
            this.questFilterSet.SelectedRarityType = Rarity.RarityType.None;
        }

        public void ChangeFiltersSet(CardCategoryType cardCategoryType, string subType)
        {
            // Guildian cards also need a target subtype, which is stored on the set; every other
            // category falls to the quest set.
            if (cardCategoryType == CardCategoryType.Guildians)
            {
                this.currentFiltersSet = this.guildianFilterSet;
                if (string.IsNullOrEmpty(subType))
                {
                    // A null or empty subType throws here, after currentFiltersSet already points
                    // at the guildian set.
                    throw new Exception("Must specify a target sub type if showing guildian card.");
                }

                this.guildianFilterSet.TargetSubType = subType;
            }
            else
            {
                this.currentFiltersSet = this.questFilterSet;
            }

            // The view is rebuilt from the set first, then the stored values go through the same
            // handler a user edit uses, so listeners get the new set right away.
            this.cardFiltersView.ChangeFiltersSet(this.currentFiltersSet);
            this.onFilterValuesChanged(
                this.currentFiltersSet.SearchString,
                this.currentFiltersSet.SelectedBuffEffectType,
                this.currentFiltersSet.SelectedRarityType,
                this.currentFiltersSet.UpgradeableCardsOnly);
        }

        private void onFilterValuesChanged(
            string search,
            BuffEffectType buffEffectType,
            Rarity.RarityType rarityType,
            bool upgradeableCardsOnly)
        {
            this.currentFiltersSet.SearchString = search;
            this.currentFiltersSet.SelectedBuffEffectType = buffEffectType;
            this.currentFiltersSet.SelectedRarityType = rarityType;
            // Written to both sets, so the toggle state is shared across categories.
            this.questFilterSet.UpgradeableCardsOnly = upgradeableCardsOnly;
            this.guildianFilterSet.UpgradeableCardsOnly = upgradeableCardsOnly;

            // Nothing is raised when no listener is attached.
            if (this.FilterValuesChanged != null)
            {
                this.FilterValuesChanged(this.currentFiltersSet);
            }
        }
    }
}
