/*
 * Shows the four headline stats of one guildian and forwards the star-points button click. The
 * constructor creates one row per stat in a fixed order and stores each at the index of its enum
 * value. UpdateAllStats rereads the item's buff query results and colors each row by its delta, so
 * callers must recompute the stats before calling it. The star-points used count and the button's
 * interactable state are passed straight to the view.
 */
namespace GuildianRuins.Monolith.Stats
{
    using Inventory.Guildians;
    using Player;
    using System;
    using System.Collections.Generic;
    using UnityEngine.Events;

    public class StatsListController
    {
        public event Action ShowStarPointsClicked;

        private StatsListView monolithStatsListView;
        private GuildianItemModel guildianItemModel;

        /// <summary>
        /// The array is sized by the number of GuildianStat names and indexed by the stat's int
        /// value; only four slots are filled.
        /// </summary>
        private StatsListElemView[] statIndexToListElemView;

        public StatsListController(StatsListView monolithStatsListView, GuildianItemModel guildianItemModel)
        {
            this.monolithStatsListView = monolithStatsListView;
            monolithStatsListView.ShowStarPointsButton.onClick.AddListener(onStarPointsButtonClicked);
            this.guildianItemModel = guildianItemModel;

            setupStatsForGuildian();
        }

        void setupStatsForGuildian()
        {
            statIndexToListElemView = new StatsListElemView[Enum.GetNames(typeof(GuildianStat)).Length];

            // Rows are added in the order of these calls: MaxHealth, Attack, Defense, Adventure.
            statIndexToListElemView[((int) GuildianStat.MaxHealth)]  = setupStat(GuildianStat.MaxHealth, guildianItemModel.HitPointsBuffQueryResult);
            statIndexToListElemView[((int) GuildianStat.Attack)]     = setupStat(GuildianStat.Attack, guildianItemModel.AttackBuffQueryResult);
            statIndexToListElemView[((int) GuildianStat.Defense)]    = setupStat(GuildianStat.Defense, guildianItemModel.DefenseBuffQueryResult);
            statIndexToListElemView[((int) GuildianStat.Adventure)]  = setupStat(GuildianStat.Adventure, guildianItemModel.ExploreBuffQueryResult);
        }

        StatsListElemView setupStat(GuildianStat guildianStat, BuffQueryResult buffQueryResult)
        {
            string statName = GuildianItemConstants.GUILDIAN_STAT_TO_SHORT_NAME_TOKEN[guildianStat];

            var listElemView = monolithStatsListView.AddListEntry(statName);
            // A zero delta at setup colors the row by its buff state alone.
            updateListElemView(listElemView, buffQueryResult, 0);

            return listElemView;
        }

        void updateListElemView(StatsListElemView listElemView, BuffQueryResult buffQueryResult, int statDelta)
        {
            // A stat counts as buffed when its total exceeds its base; base 100 with total 120 is
            // buffed.
            bool isBuffed = buffQueryResult.BaseAndBuffsTotal > buffQueryResult.BaseAmount;
            listElemView.UpdateValue(buffQueryResult.BaseAndBuffsTotal, isBuffed, statDelta);
        }

        /// <summary>
        /// The dictionary must hold all four keys, or the lookup throws.
        /// </summary>
        public void UpdateAllStats(Dictionary<GuildianStat, int> guildianStatToDelta)
        {
            updateListElemView(statIndexToListElemView[((int) GuildianStat.MaxHealth)], guildianItemModel.HitPointsBuffQueryResult, guildianStatToDelta[GuildianStat.MaxHealth]);
            updateListElemView(statIndexToListElemView[((int) GuildianStat.Attack)], guildianItemModel.AttackBuffQueryResult, guildianStatToDelta[GuildianStat.Attack]);
            updateListElemView(statIndexToListElemView[((int) GuildianStat.Defense)], guildianItemModel.DefenseBuffQueryResult, guildianStatToDelta[GuildianStat.Defense]);
            updateListElemView(statIndexToListElemView[((int) GuildianStat.Adventure)], guildianItemModel.ExploreBuffQueryResult, guildianStatToDelta[GuildianStat.Adventure]);
        }

        /// <summary>
        /// A value of zero hides the badge in the view.
        /// </summary>
        public void UpdateNumStarPointsUsed(int numStarPointsUsed)
        {
            monolithStatsListView.SetStarPointsUsed(numStarPointsUsed);
        }

        private void onStarPointsButtonClicked()
        {
            if (ShowStarPointsClicked != null)
            {
                ShowStarPointsClicked();
            }
        }

        public void SetStarPointsButtonInteractable(bool interactable)
        {
            monolithStatsListView.ShowStarPointsButton.interactable = interactable;
        }
    }
}
