/*
 * Runs the star-point editing panel for one guildian, working directly on the passed item model
 * and the player's inventory currency. The constructor builds one list row per GuildianStat and
 * subscribes to each row's upgrade and downgrade events. ShowView must run before any edit: it
 * snapshots the item into undoChangesGuildianItemCopy and records the spent currency, and Cancel
 * and Apply both compare against that snapshot. Each click changes the item's star points and the
 * spent currency, recomputes stats, and raises StarPointsChanged with per-stat net deltas. Apply
 * copies the edits onto the inventory's instance and posts them; Cancel restores the snapshot;
 * both end by raising Closed.
 */
namespace GuildianRuins.Monolith.StarPoints
{
    using DIFramework;
    using AppContext = DIFramework.AppContext;
    using Inventory;
    using Inventory.Guildians;
    using Net.Services.Inventory;
    using Player;
    using System;
    using System.Collections.Generic;
    using UnityEngine.Events;
    using Ascension;
    using Sounds;
    using Commands;

    public class MonolithStarPointsController
    {
        /// <summary>
        /// Listeners receive the guildianStatToDelta dictionary itself, so later resets and
        /// increments show through any reference they keep.
        /// </summary>
        public event Action<Dictionary<GuildianStat, int>> StarPointsChanged;

        /// <summary>
        /// The argument is true when closing after Apply and false after Cancel.
        /// </summary>
        public event Action<bool> Closed;

        private MonolithStarPointsView monolithStarPointsView;
        private GuildianItemModel guildianItemModel;
        private InventoryModel playerInventoryModel;
        private GuildianItemStatsUpdateController guildianItemStatsUpdateController;
        private SkillPointsService skillPointsService;

        private AscensionController ascensionController;
        private List<StarStatListElemView> allStatListElemViews = new List<StarStatListElemView>();
        /// <summary>
        /// Starts as an empty model in the constructor and holds real data only after ShowView
        /// copies the item into it.
        /// </summary>
        private GuildianItemModel undoChangesGuildianItemCopy;
        /// <summary>
        /// Spent currency recorded by ShowView, written back on Cancel so a cancelled session
        /// refunds everything it spent.
        /// </summary>
        private int initialStarPointsSpent;
        /// <summary>
        /// Net clicks per stat since the last show, apply or cancel; for example two Attack
        /// upgrades and one downgrade leave Attack at 1.
        /// </summary>
        private Dictionary<GuildianStat, int> guildianStatToDelta;

        public MonolithStarPointsController(MonolithStarPointsView monolithStarPointsView, GuildianItemModel guildianItemModel)
        {
            this.monolithStarPointsView = monolithStarPointsView;
            this.guildianItemModel = guildianItemModel;
            // All three services come from the container at construction, so they must be
            // registered before this controller is created.
            playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
            guildianItemStatsUpdateController 
                   = AppContext.Container.GetRegisteredInstance<GuildianItemStatsUpdateController>();
            skillPointsService = AppContext.Container.GetRegisteredInstance<SkillPointsService>();

            ascensionController = new AscensionController(monolithStarPointsView.AscensionView, guildianItemModel);

            undoChangesGuildianItemCopy = new GuildianItemModel();

            monolithStarPointsView.CancelStarStatsButton.onClick.AddListener(onStarStatsCancelled);
            monolithStarPointsView.ApplyStarStatsButton.onClick.AddListener(onStarStatsApplied);

            // Rows are built only here; ShowView and the click handlers just refresh the existing
            // rows.
            setupStarStats();
        }

        void setupStarStats()
        {
            guildianStatToDelta = new Dictionary<GuildianStat, int>();

            // Adds one row and one zero delta key for every enum value, so the handlers and
            // resetStatDeltasDictionary can index the dictionary without checks.
            foreach (GuildianStat enumVal in Enum.GetValues(typeof(GuildianStat)))
            {
                int numUpgrades = guildianItemModel.StarPointsModel.GetNumUpgradesForStat(enumVal);
                int numStarPointsSpent = guildianItemModel.StarPointsModel.GetNumStarPointsSpentForStat(enumVal);
                // The next cost depends only on how many upgrades this stat already has.
                int nextStarPointCost = guildianItemModel.StarPointsModel.GetPointsForNextUpgrade(numUpgrades);

                StarStatListElemView starStatListElemView = monolithStarPointsView.StarStatListView
                                                           .AddListEntry(enumVal, numUpgrades, numStarPointsSpent, nextStarPointCost);
                starStatListElemView.StarStatUpgraded += onStarStatUpgraded;
                starStatListElemView.StarStatDowngraded += onStarStatDowngraded;
                allStatListElemViews.Add(starStatListElemView);

                guildianStatToDelta.Add(enumVal, 0);
            }
        }

        private void onStarStatsApplied()
        {
            // The edits live on guildianItemModel; the inventory's own instance, found by ID,
            // receives a copy of them here.
            GuildianItemModel itemFromPlayerInventoryModel = playerInventoryModel.GetItemByID(guildianItemModel.ID) as GuildianItemModel;
            guildianItemModel.CopyTo(itemFromPlayerInventoryModel);
            itemFromPlayerInventoryModel.ForceUpdateDispatch();

            // update stats model and post to server
            guildianItemStatsUpdateController.UpdateGuildianStats(itemFromPlayerInventoryModel);

            // The server gets the raw star point data of the inventory instance, keyed by its
            // InstanceID.
            skillPointsService.UpdateGuildianStarPoints(itemFromPlayerInventoryModel.InstanceID, 
                                                        itemFromPlayerInventoryModel.StarPointsModel.ToRaw());

            // Deltas are zeroed before notifying, so listeners get all zeros once the changes
            // count as the new baseline.
            resetStatDeltasDictionary();

            // notify party model
            if (StarPointsChanged != null)
            {
                StarPointsChanged(guildianStatToDelta);
            }

            // The snapshot from ShowView gives the state before this session, so the atlas command
            // runs only when ascension changed, while analytics are sent on every apply.
            int postChangesAscensionState = itemFromPlayerInventoryModel.StarPointsModel.GetZeroBasedAscensionState();
            int preChangesAscensionState = undoChangesGuildianItemCopy.StarPointsModel.GetZeroBasedAscensionState();
            if (postChangesAscensionState != preChangesAscensionState)
            {
                new UpdateGuildianTexAtlasCMD(itemFromPlayerInventoryModel.GuildianType, postChangesAscensionState).Execute();
            }

            new SendAscensionAnalyticsCMD(postChangesAscensionState, preChangesAscensionState).Execute();

            // Closed(true) fires only after both halves of the color flash finish, about 0.2 s
            // later.
            monolithStarPointsView.PlayApplyStatsColorTween(delegate ()
            {
                close(true);
            });

            SoundController.PlaySoundClip("Ascension Apply");
        }

        private void onStarStatsCancelled()
        {
            // The model is restored and listeners are told only when it differs from the snapshot.
            if (!guildianItemModel.StatsEqual(undoChangesGuildianItemCopy))
            {
                // undo all the changes
                undoChangesGuildianItemCopy.CopyTo(guildianItemModel);

                resetStatDeltasDictionary();

                // notify party model
                if (StarPointsChanged != null)
                {
                    StarPointsChanged(guildianStatToDelta);
                }
            }

            // update inventory model
            playerInventoryModel.StarPointsCurrencySpent = initialStarPointsSpent;

            // Closing follows the currency restore above, which runs even when nothing was
            // changed.
            close(false);

            SoundController.PlaySoundClip("Ascension Close Window");
        }

        private void close(bool changesApplied)
        {
            monolithStarPointsView.PlayHideTween();

            if (Closed != null)
            {
                Closed(changesApplied);
            }
        }

        void onStarStatUpgraded(StarStatListElemView starStatListElemView)
        {
            // UpgradeStat returns the points charged; if the next cost is 3, spent goes from 10 to
            // 13.
            playerInventoryModel.StarPointsCurrencySpent += guildianItemModel.StarPointsModel.UpgradeStat(starStatListElemView.GuildianStat);

            // Stats are recomputed right away so StarPointsChanged listeners read the new values.
            guildianItemStatsUpdateController.UpdateGuildianStats(guildianItemModel);

            guildianStatToDelta[starStatListElemView.GuildianStat]++;

            // notify view controller
            if (StarPointsChanged != null)
            {
                StarPointsChanged(guildianStatToDelta);
            }

            ascensionController.UpdateView(false);

            updateListElemViewsAndRemainingStarsCount();

            SoundController.PlaySoundClip("Ascension Plus");
        }

        void onStarStatDowngraded(StarStatListElemView starStatListElemView)
        {
            // DowngradeStat returns the points refunded, which come off the spent total.
            playerInventoryModel.StarPointsCurrencySpent -= guildianItemModel.StarPointsModel.DowngradeStat(starStatListElemView.GuildianStat);

            guildianItemStatsUpdateController.UpdateGuildianStats(guildianItemModel);

            guildianStatToDelta[starStatListElemView.GuildianStat]--;

            // notify view controller
            if (StarPointsChanged != null)
            {
                StarPointsChanged(guildianStatToDelta);
            }

            ascensionController.UpdateView(false);

            updateListElemViewsAndRemainingStarsCount();

            SoundController.PlaySoundClip("Ascension Minus");
        }

        /// <summary>
        /// Upgrade is offered only when remaining currency covers the next cost and all stats
        /// together have fewer than 20 upgrades; for example, with 4 remaining and a cost of 5 it
        /// is hidden. Downgrade is offered while the stat has upgrades, and Apply shows only when
        /// the model differs from the snapshot.
        /// </summary>
        void updateListElemViewsAndRemainingStarsCount()
        {
            for (var i = 0; i < allStatListElemViews.Count; i++)
            {
                var listElemView = allStatListElemViews[i];
                int numUpgrades = guildianItemModel.StarPointsModel.GetNumUpgradesForStat(listElemView.GuildianStat);
                int numStarPointsSpent = guildianItemModel.StarPointsModel.GetNumStarPointsSpentForStat(listElemView.GuildianStat);
                int nextStarPointCost = guildianItemModel.StarPointsModel.GetPointsForNextUpgrade(numUpgrades);

                listElemView.SetUpgradeEnabled(playerInventoryModel.StarPointsCurrencyRemaining >= nextStarPointCost
                                               && guildianItemModel.StarPointsModel.GetTotalNumUpgrades() < 20);
                listElemView.SetDowngradeEnabled(numUpgrades > 0);
                listElemView.SetNumUpgradesAndNextCost(numUpgrades, numStarPointsSpent, nextStarPointCost);
            }

            monolithStarPointsView.SetRemainingStarsCount(playerInventoryModel.StarPointsCurrencyRemaining, 
                                                          playerInventoryModel.TotalStarPointsCurrency);

            monolithStarPointsView.ApplyStarStatsButton.gameObject.SetActive(!undoChangesGuildianItemCopy.StatsEqual(guildianItemModel));
        }

        /// <summary>
        /// Keeps the same dictionary and its keys and only zeroes the values, so references held by
        /// listeners stay valid.
        /// </summary>
        void resetStatDeltasDictionary()
        {
            foreach (GuildianStat enumVal in Enum.GetValues(typeof(GuildianStat)))
            {
                guildianStatToDelta[enumVal] = 0;
            }
        }

        /// <summary>
        /// The snapshot is taken before the refresh, so Apply starts hidden; the refresh compares
        /// the model against this snapshot.
        /// </summary>
        public void ShowView()
        {
            guildianItemModel.CopyTo(undoChangesGuildianItemCopy);
            initialStarPointsSpent = playerInventoryModel.StarPointsCurrencySpent;

            resetStatDeltasDictionary();

            ascensionController.UpdateView(true);

            updateListElemViewsAndRemainingStarsCount();

            monolithStarPointsView.PlayShowTween();

            SoundController.PlaySoundClip("Ascension Open Window");
        }
    }
}
