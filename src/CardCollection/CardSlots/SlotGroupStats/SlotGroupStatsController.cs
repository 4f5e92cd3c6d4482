/*
 * Fills the stats panel for the selected zone or guildian. Each call clears the view, sets a
 * title, and adds name/value pairs whose names are localized from tokens. A zone gets its quest
 * count and the one-based positions of its boss quests. A guildian gets hit points, attack,
 * defense and explore totals, each flagged as augmented when buffs changed it.
 */
using Utils;
using Player;
using World;
using World.Zones;
using Inventory;
using Inventory.Guildians;
using Inventory.Buffs;
using World.Zones.Quests;
using DIFramework;
using Localization;

namespace CardCollection.CardSlots.SlotGroupStats
{
    public class SlotGroupStatsController
    {
        /// <summary>
        /// Localization token for the quest-count label.
        /// </summary>
        private const string QUESTS_TOKEN = "global.quests";

        private SlotGroupStatsView slotGroupStatsView;

        private WorldModel worldModel;

        private LocalizationController localizationController;

        public SlotGroupStatsController(SlotGroupStatsView slotGroupStatsView)
        {
            this.slotGroupStatsView = slotGroupStatsView;

            this.worldModel = AppContext.Container.GetRegisteredInstance<WorldModel>();
            this.localizationController = AppContext.Container.GetRegisteredInstance<LocalizationController>();
        }

        public void Destroy()
        {
        
        }

        /// <summary>
        /// Expects an ID such as "zone3", built by CardSlotsController.ShowSlotsForZone.
        /// </summary>
        public void ShowStatsForZone(string zoneID)
        {
            this.slotGroupStatsView.Clear();

            ZoneModel zoneModel = this.worldModel.GetZoneModelByID(zoneID);
            this.slotGroupStatsView.SetTitle(zoneModel.zoneTitle);

            // Add all quests
            System.Collections.Generic.List<QuestNodeModel> toalNumberOfQuests = zoneModel.AllQuestNodeModelsInZone;

            // Counts every quest node in the zone, whether or not it has a current quest.
            this.slotGroupStatsView.AddStat(this.getNameValuePairForStat(QUESTS_TOKEN, false, toalNumberOfQuests.Count.ToString()));

            // Add boss indexes
            string bossIndexes = string.Empty;
            // Lists the boss positions, one-based and comma-separated; for example, bosses at
            // ZoneBasedIndex 4 and 9 give "5, 10". Nodes without a current quest are skipped, and
            // a zone with no boss shows an empty value.
            for (int i = 0; i < toalNumberOfQuests.Count; i++)
            {             
                if (toalNumberOfQuests[i].CurrentQuestModel != null && toalNumberOfQuests[i].CurrentQuestModel.QuestType == QuestType.Boss)
                {
                    if (!string.IsNullOrEmpty(bossIndexes))
                    {
                        bossIndexes += ", ";
                    }

                    bossIndexes += (toalNumberOfQuests[i].ZoneBasedIndex + 1);
                }
            }

            this.slotGroupStatsView.AddStat(this.getNameValuePairForStat(QuestConstants.GetTokenForQuestType(QuestType.Boss), false, bossIndexes));
        }

        /// <summary>
        /// Builds four stats in the order HP, attack, defense, explore. Each shows the total after
        /// buffs, formatted by GetSuffixedStringFromNumber.
        /// </summary>
        public void ShowStatsForGuildian(GuildianItemModel playerOwnedGuildianItemModel)
        {
            this.slotGroupStatsView.Clear();
            this.slotGroupStatsView.SetTitle(this.localizationController.GetTranslationForToken(GuildianItemConstants.GetGuidianNameTokenFromType(playerOwnedGuildianItemModel.GuildianType)));

            BuffQueryResult hpBuffQueryResult = playerOwnedGuildianItemModel.HitPointsBuffQueryResult;

            // Augmented means the total differs from the base. For example, base 100 with total
            // 120 is flagged, while base 100 with total 100 is not.
            StatNameValuePair hpStatNameValuePair = this.getNameValuePairForStat(BuffConstants.GetShortTokenForBuffEffectType(BuffEffectType.MaxHitPoints),
                hpBuffQueryResult.BaseAmount != hpBuffQueryResult.BaseAndBuffsTotal, NumberUtils.GetSuffixedStringFromNumber(hpBuffQueryResult.BaseAndBuffsTotal, 2));

            this.slotGroupStatsView.AddStat(hpStatNameValuePair);

            BuffQueryResult attackBuffQueryResult = playerOwnedGuildianItemModel.AttackBuffQueryResult;

            StatNameValuePair attackStatNameValuePair = this.getNameValuePairForStat(BuffConstants.GetShortTokenForBuffEffectType(BuffEffectType.Attack),
                attackBuffQueryResult.BaseAmount != attackBuffQueryResult.BaseAndBuffsTotal, NumberUtils.GetSuffixedStringFromNumber(attackBuffQueryResult.BaseAndBuffsTotal, 2));

            this.slotGroupStatsView.AddStat(attackStatNameValuePair);

            BuffQueryResult defenseBuffQueryResult = playerOwnedGuildianItemModel.DefenseBuffQueryResult;

            StatNameValuePair defenceStatNameValuePair = this.getNameValuePairForStat(BuffConstants.GetShortTokenForBuffEffectType(BuffEffectType.Defense),
                defenseBuffQueryResult.BaseAmount != defenseBuffQueryResult.BaseAndBuffsTotal, NumberUtils.GetSuffixedStringFromNumber(defenseBuffQueryResult.BaseAndBuffsTotal, 2));

            this.slotGroupStatsView.AddStat(defenceStatNameValuePair);

            BuffQueryResult exploreBuffQueryResult = playerOwnedGuildianItemModel.ExploreBuffQueryResult;

            StatNameValuePair exploreStatNameValuePair = this.getNameValuePairForStat(BuffConstants.GetShortTokenForBuffEffectType(BuffEffectType.Explore),
                exploreBuffQueryResult.BaseAmount != exploreBuffQueryResult.BaseAndBuffsTotal, NumberUtils.GetSuffixedStringFromNumber(exploreBuffQueryResult.BaseAndBuffsTotal, 2));

            this.slotGroupStatsView.AddStat(exploreStatNameValuePair);
        }

        /// <summary>
        /// Only the name is translated; the value and the augmented flag pass straight into the
        /// pair.
        /// </summary>
        private StatNameValuePair getNameValuePairForStat(string nameToken, bool augmented, string value)
        {        
            string name = this.localizationController.GetTranslationForToken(nameToken);
            return new StatNameValuePair(name, value, augmented);
        }
    }
}
