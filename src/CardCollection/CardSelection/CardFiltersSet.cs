/*
 * Holds the options and current selections of one card category's filter panel, shared by
 * reference between the controller and the view.
 */
using System.Collections.Generic;

namespace CardCollection.CardSelection
{
    using Inventory.Buffs;

    public class CardFiltersSet
    {
        public BuffTargetType[] BuffTargetTypes;
        public string TargetSubType;

        /// <summary>
        /// BuffEffectPullDownOptions must hold one label per entry of BuffEffectTypes, in the same
        /// order.
        /// </summary>
        public BuffEffectType[] BuffEffectTypes;
        public List<string> BuffEffectPullDownOptions;

        /// <summary>
        /// Starts empty, not null, so the search field can be filled from it directly.
        /// </summary>
        public string SearchString = string.Empty;
        public BuffEffectType SelectedBuffEffectType;
        public Rarity.RarityType SelectedRarityType = Rarity.RarityType.None;
        public bool UpgradeableCardsOnly;
    }
}
