/*
 * Connects the nav panel's views to the player inventory and the star point service. The
 * constructor wires the buttons and subscriptions and seeds the purchase view with the current
 * gold and next cost. A purchase click locks the button and calls the service; the service's
 * StarPointPurchased event then applies the gold, level and point changes locally before
 * refreshing the cost and remaining points. List rows are added per guildian and kept in a
 * dictionary keyed by model. Selecting a row unlocks the previous one, locks the new one and
 * raises GuildianSelected with its model.
 */
using Currency;
using DIFramework;
using Inventory;
using Inventory.Guildians;
using Localization;
using Net.Services.Inventory;
using Player;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Utils;

namespace GuildianRuins.Nav
{
    public class NavController
    {
        public event Action<GuildianItemModel> GuildianSelected;

        NavView navView;
        Dictionary<GuildianItemModel, GuildianNavListElemView> guildianModelToListElem = new Dictionary<GuildianItemModel, GuildianNavListElemView>();
        GuildianNavListElemView lastSelectedListElemView;

        InventoryModel playerInventoryModel;
        SkillPointsService skillPointsService;

        public NavController(NavView navView)
        {
            this.navView = navView;
            navView.CloseButton.onClick.AddListener(() => { new GuildianRuins.Commands.CloseGuildianRuinsSceneCMD().Execute(); });

            playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
            playerInventoryModel.GoldCurrencyAmountUpdated += onPlayerGoldCurrencyUpdated;
            // Pushes the current amount at once so the purchase view has a wallet value before the
            // first update event.
            onPlayerGoldCurrencyUpdated(playerInventoryModel.GoldCurrencyAmount);

            skillPointsService = AppContext.Container.GetRegisteredInstance<SkillPointsService>();
            skillPointsService.StarPointPurchased += onSkillPointPurchased;

            updatePurchaseStarPointsCost();

            navView.StarPointsPurchaseView.PerformPurchaseButton.onClick.AddListener(onPurchaseStarPointsClicked);
        }

        public void Destroy()
        {
            // Only the inventory and service subscriptions are detached here; the purchase
            // button's listeners are cleared by StarPointsPurchaseView.OnDestroy.
            playerInventoryModel.GoldCurrencyAmountUpdated -= onPlayerGoldCurrencyUpdated;
            skillPointsService.StarPointPurchased -= onSkillPointPurchased;
        }

        void onPlayerGoldCurrencyUpdated(double amount)
        {
            navView.StarPointsPurchaseView.UpdateGoldInWallet(amount);
        }

        void onPurchaseStarPointsClicked()
        {
            // Locks the purchase button; onSkillPointPurchased is the only place that unlocks it
            // again.
            navView.StarPointsPurchaseView.SetPerformingPurchase(true);
            skillPointsService.PurchaseStarPoint();
        }

        void onSkillPointPurchased()
        {
            // The cost is read at the current level before the level is incremented, so the player
            // pays the price SetCost showed; reading it after the increment would charge the next
            // level's price.
            double goldSpent = CurrencyConstants.GetGoldCostForNextStarPoint(playerInventoryModel.StarPointsPurchaseLevelAmount);
            playerInventoryModel.GoldCurrencyAmount -= goldSpent;
            playerInventoryModel.StarPointsPurchaseLevelAmount++;
            playerInventoryModel.TotalStarPointsCurrency += 1;

            // The view re-enables the button after a delay, and the cost label is then refreshed
            // for the new level.
            navView.StarPointsPurchaseView.SetPerformingPurchase(false);
            updatePurchaseStarPointsCost();
            navView.GuildianNavListView.UpdateStarPointsRemaining(playerInventoryModel.StarPointsCurrencyRemaining);
        }

        void updatePurchaseStarPointsCost()
        {
            navView.StarPointsPurchaseView.SetCost(CurrencyConstants.GetGoldCostForNextStarPoint(playerInventoryModel.StarPointsPurchaseLevelAmount));
        }

        public void AddNavEntryForGuildian(GuildianItemModel guildianItemModel, bool selected)
        {
            GuildianNavListElemView newListElemView = navView.GuildianNavListView.AddListView(guildianItemModel);
            newListElemView.GuildianSelected += onGuildianSelected;
            // Dictionary.Add throws on a model that already has a row, so each guildian can be
            // added only once.
            guildianModelToListElem.Add(guildianItemModel, newListElemView);

            if(selected)
            {
                newListElemView.SetInteractable(false);
                lastSelectedListElemView = newListElemView;
            }
        }

        public void UpdateListElemForGuildian(GuildianItemModel guildianItemModel)
        {
            // Throws KeyNotFoundException for a model never passed to AddNavEntryForGuildian.
            guildianModelToListElem[guildianItemModel].SetData(guildianItemModel);
        }

        void onGuildianSelected(GuildianNavListElemView guildianNavListElemView)
        {
            // This is null until a row is selected, either through AddNavEntryForGuildian with
            // selected true or by a click.
            if(lastSelectedListElemView != null)
            {
                lastSelectedListElemView.SetInteractable(true);
            }

            guildianNavListElemView.SetInteractable(false);
            lastSelectedListElemView = guildianNavListElemView;

            if(GuildianSelected != null)
            {
                GuildianSelected(guildianNavListElemView.GuildianItemModel);
            }
        }

        public void ShowView()
        {
            navView.Show();
            // Remaining star points are rewritten on every show, not only after purchases.
            navView.GuildianNavListView.UpdateStarPointsRemaining(playerInventoryModel.StarPointsCurrencyRemaining);
        }

        public void HideView()
        {
            navView.Hide();
        }
    }
}
