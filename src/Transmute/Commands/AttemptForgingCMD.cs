/*
 * Runs one forging attempt from the ingredients placed in the forge. It matches them against the
 * ranked recipes, asks the forge service for the result item and plays the attempt animation at
 * the same time. Two flags, one set by the service reply and one by the end of the animation, gate
 * showTransmuteResult, so whichever of the two arrives last shows the outcome. On a match the
 * inventory, gold and save are updated, and the result card is spawned and revealed with
 * rarity-specific particles and sound. onCompleteHandler gets the item once the player dismisses
 * it, or null and false after a service failure or a recipe miss.
 */
using DG.Tweening;
using DIFramework;
using Inventory;
using Inventory.BuffCards;
using Inventory.Commands;
using Inventory.Transmutation;
using Net.Services.Inventory;
using Player;
using GuildQuestAnalytics;
using SaveGame;
using Sounds;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Transmute.Commands
{
    public class AttemptForgingCMD
    {
        /// <summary>
        /// The collected result card waits the delay, then moves and rotates over the tween time,
        /// so it is destroyed about 0.6 seconds after the player dismisses it.
        /// </summary>
        private const float FORGED_CARD_COLLECT_TWEEN_SEC = 0.3f;
        private const float FORGED_CARD_COLLECT_DELAY_SEC = 0.3f;

        /// <summary>
        /// Only stores its inputs and resolves services from the container; nothing runs until
        /// Execute. The handler receives the forged item and whether a new inventory entry was
        /// created.
        /// </summary>
        public AttemptForgingCMD(IngredientListElemView[] ingredientListElemViews, List<TransmuteRecipeItemModel> rankedRecipies, TransmuteSceneView transmuteSceneView, double forgingCost, Action<ItemModel, bool> onCompleteHandler)
        {
            this.ingredientListElemViews = ingredientListElemViews;
            this.rankedRecipies = rankedRecipies;
            this.transmuteSceneView = transmuteSceneView;
            this.forgingCost = forgingCost;
            this.onCompleteHandler = onCompleteHandler;

            catalogModel = AppContext.Container.GetRegisteredInstance<CatalogModel>();
            playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
            forgeService = AppContext.Container.GetRegisteredInstance<ForgeService>();
            inventoryService = AppContext.Container.GetRegisteredInstance<InventoryService>();
            analyticsController = AppContext.Container.GetRegisteredInstance<GuildQuestAnalytics.AnalyticsController>();
            saveGameController = AppContext.Container.GetRegisteredInstance<SaveGameController>();
        }

        public void Execute()
        {
            recipe = findRecipe();
            // invalidRecipe is reset here and set only in showTransmuteResult, where
            // onTransmuteFailed uses it to tell a recipe miss from a service failure.
            invalidRecipe = false;
            if (recipe != null)
            {
                // Both handlers are attached before the request is sent, and whichever fires
                // detaches both, so only one outcome is handled. The second argument is true when
                // the result value is a drop table ID rather than an item ID.
                forgeService.ForgedItemGranted += onServerResponseReceived;
                forgeService.GrantForgedItemFailed += onTransmuteFailed;
                forgeService.GrantForgedItem(recipe.TransmuteResultValue, recipe.TransmuteResultType == TransmuteResultType.DropTableID);
            }
            else
            {
                // With no recipe there is nothing to request, so the reply flag is set now and
                // only the end of the animation gates the result.
                serverResponseReceived = true;
            }

            transmuteSceneView.AttemptTransmuteTweenCompleted += onAttemptTransTweenCompleted;
            transmuteSceneView.PlayAttemptTransmuteTweens();
        }

        private void onAttemptTransTweenCompleted()
        {
            // Detaching here keeps a later replay of the attempt tweens from re-entering this
            // command.
            transmuteSceneView.AttemptTransmuteTweenCompleted -= onAttemptTransTweenCompleted;
            attemptTranmuteTweenCompleted = true;
            showTransmuteResult();
        }

        private void onServerResponseReceived(string forgedItemID, string forgedItemInstanceID)
        {
            forgeService.ForgedItemGranted -= onServerResponseReceived;
            forgeService.GrantForgedItemFailed -= onTransmuteFailed;
            serverResponseReceived = true;
            // A recipe the player does not own yet is discovered by this forge. A clone is added
            // locally and the grant is sent to the inventory service, and isNewRecipe later
            // triggers the discovery tween.
            isNewRecipe = playerInventoryModel.GetItemByID(recipe.ID) == null;
            if (isNewRecipe)
            {
                playerInventoryModel.AddSingleItem(recipe.Clone());
                inventoryService.GrantItem(recipe.ID);
            }
            // An existing entry only gains one stack; otherwise a catalog clone gets the server's
            // instance ID and is added, and newItemCreated reports this to the completion handler.
            // Example: forging an item already held with StackedCount 2 leaves one entry with 3.
            forgedItemModel = playerInventoryModel.GetItemByID(forgedItemID);
            if (forgedItemModel == null)
            {
                isForgedItemDuplicate = false;
                newItemCreated = true;
                forgedItemModel = catalogModel.GetItemByID(forgedItemID).Clone();
                forgedItemModel.InstanceID = forgedItemInstanceID;
                playerInventoryModel.AddSingleItem(forgedItemModel);
            }
            else
            {
                isForgedItemDuplicate = true;
                forgedItemModel.StackedCount++;
            }

            // Each placed ingredient loses one from its stack, and the gold cost is taken, before
            // the game is saved.
            for (int i = 0; i < ingredientListElemViews.Length; i++)
            {
                ingredientListElemViews[i].ItemModel.StackedCount--;
            }

            playerInventoryModel.GoldCurrencyAmount -= forgingCost;
            saveGameController.SaveGame();

            // The ingredients are sent to the service by instance ID, not by catalog ID.
            string[] ingredientIDs = new string[ingredientListElemViews.Length];
            for (int i = 0; i < ingredientListElemViews.Length; i++)
            {
                ingredientIDs[i] = ingredientListElemViews[i].ItemModel.InstanceID;
            }
            forgeService.ConsumeForgingIngredients(ingredientIDs);

            showTransmuteResult();
        }

        private void showTransmuteResult()
        {
            // Called by both the animation handler and the reply handler; it returns until both
            // flags are set, so the result is shown once, after the later of the two.
            if (!attemptTranmuteTweenCompleted || !serverResponseReceived)
            {
                return;
            }
            // A recipe miss plays the None-rarity particles and the failure sound, then finishes
            // through onTransmuteFailed with invalidRecipe set.
            if (recipe == null)
            {
                Debug.Log("INVALID RECIPE");
                invalidRecipe = true;
                transmuteSceneView.ForgeView.PlayResultParticlesForRarity(Rarity.RarityType.None, onTransmuteFailed);
                playSuccessSoundForRarity(Rarity.RarityType.None);
            }
            else
            {
                Debug.Log("RECIPE SUCCESS: " + recipe.TransmuteResultValue);
                // The spawned card arrives in onForgedResultSpawned and stays hidden until the
                // particles finish.
                new SpawnItemViewFromTypeCMD(forgedItemModel, "AdditiveScene", onForgedResultSpawned, null).Execute();
            }
        }

        /// <summary>
        /// Handles both a service failure and the end of the miss particles. Only the service
        /// failure ejects the ingredients without tweens and shows the server error view; both
        /// paths return to the forging screen and report null and false.
        /// </summary>
        private void onTransmuteFailed()
        {
            forgeService.ForgedItemGranted -= onServerResponseReceived;
            forgeService.GrantForgedItemFailed -= onTransmuteFailed;
            if (!invalidRecipe)
            {
                transmuteSceneView.ForgeView.EjectAll(false);
                transmuteSceneView.ServerErrorView.SetActive(true);
            }
            transmuteSceneView.PlayReturnToForgingTweens();

            onCompleteHandler(null, false);
        }

        private void onForgedResultSpawned(GameObject gameObject, ItemModel itemModel)
        {
            // The card is hidden with its rim effect off while the rarity particles play;
            // onForgingSuccessParticlesCompleted reveals it.
            forgedItemView = gameObject;
            forgedItemView.GetComponent<ItemCardView>().SetRimEffectEnabled(false);
            forgedItemView.SetActive(false);
            transmuteSceneView.ForgeView.PlayResultParticlesForRarity(forgedItemModel.RarityType, onForgingSuccessParticlesCompleted);
            playSuccessSoundForRarity(forgedItemModel.RarityType);

            SendAnalytics(itemModel);
        }

        private void playSuccessSoundForRarity(Rarity.RarityType rarityType)
        {
            // None maps to the failure clip, Common and Uncommon share one clip, and Epic,
            // Guildian and Legendary share another.
            string soundId = null;
            switch (rarityType)
            {
                case Rarity.RarityType.None:
                    soundId = "Transmute Failure";
                    break;
                case Rarity.RarityType.Common:
                case Rarity.RarityType.Uncommon:
                    soundId = "Transmute Uncommon";
                    break;
                case Rarity.RarityType.Rare:
                    soundId = "Transmute Rare";
                    break;
                case Rarity.RarityType.Epic:
                    soundId = "Transmute Epic And Guildian";
                    break;
                case Rarity.RarityType.Guildian:
                    soundId = "Transmute Epic And Guildian";
                    break;
                case Rarity.RarityType.Legendary:
                    soundId = "Transmute Epic And Guildian";
                    break;
            }
            SoundController.PlaySoundClip(soundId);
        }

        private void SendAnalytics(ItemModel itemModel)
        {
            // Records the matched recipe's ID under RecipeUsed.
            var analyticEvent = new AnalyticEvent("TransmuteSuccess");
            analyticEvent.AddInformation("RecipeUsed", recipe.ID);
            analyticsController.SendMessage(analyticEvent);
        }

        private void onForgingSuccessParticlesCompleted()
        {
            // The ingredient cards are removed without tweens before the result card appears. The
            // dismiss listener added below is removed in onTranmuteSuccessDismissed, so each
            // attempt adds it once.
            transmuteSceneView.ForgeView.EjectAll(false);
            forgedItemView.gameObject.SetActive(true);
            transmuteSceneView.ForgeView.SetForgedCardAndPlayTween(forgedItemView, isForgedItemDuplicate);
            transmuteSceneView.DismissTranmuteSuccessButton.onClick.AddListener(onTranmuteSuccessDismissed);
            transmuteSceneView.PlayTranmuteSuccessTweens();

            if (isNewRecipe)
            {
                transmuteSceneView.ForgeView.ShowDiscoveredRecipeTween(recipe.Name);
            }
        }

        private void onTranmuteSuccessDismissed()
        {
            // The listener is removed first so a repeated click does not run this again. The card
            // then flies back to PlacementAnimationStart and is destroyed when the move ends,
            // while onCompleteHandler runs at once rather than after the tween.
            transmuteSceneView.DismissTranmuteSuccessButton.onClick.RemoveListener(onTranmuteSuccessDismissed);
            transmuteSceneView.DismissTranmuteSuccessButton.gameObject.SetActive(false);
            transmuteSceneView.PlayReturnToForgingTweens();
            transmuteSceneView.ForgeView.ResetDuplicateAndRecipeTextMessages();
            forgedItemView.transform.DOMove(transmuteSceneView.ForgeView.PlacementAnimationStart.position, FORGED_CARD_COLLECT_TWEEN_SEC).SetDelay(FORGED_CARD_COLLECT_DELAY_SEC).OnComplete(delegate ()
            {
                UnityEngine.Object.Destroy(forgedItemView);
            });
            forgedItemView.transform.DORotateQuaternion(transmuteSceneView.ForgeView.PlacementAnimationStart.rotation, FORGED_CARD_COLLECT_TWEEN_SEC).SetDelay(FORGED_CARD_COLLECT_DELAY_SEC);

            onCompleteHandler(forgedItemModel, newItemCreated);
        }



        /// <summary>
        /// Counts the non-null ingredient views, then returns the first recipe whose key count
        /// equals that number and whose every position j matches ingredient j, either by item ID or
        /// by rarity compared as an integer. List order therefore sets priority, and a miss returns
        /// null. Example: with two ingredients a three-key recipe is skipped, and a recipe with two
        /// Rarity keys whose values parse to both ingredients' rarity matches.
        /// </summary>
        private TransmuteRecipeItemModel findRecipe()
        {
            int ingredientCount = 0;
            for (int i = 0; i < ingredientListElemViews.Length; i++)
            {
                if (ingredientListElemViews[i] != null)
                {
                    ingredientCount++;
                }
            }
            for (int i = 0; i < rankedRecipies.Count; i++)
            {
                TransmuteRecipeItemModel recipeItemModel = rankedRecipies[i];
                if (ingredientCount != recipeItemModel.IngredientTypeKeys.Length)
                {
                    continue;
                }
                int matches = 0;
                for (int j = 0; j < recipeItemModel.IngredientTypeKeys.Length; j++)
                {
                    bool matchesId = recipeItemModel.IngredientTypeKeys[j] == TransmuteIngredientType.ItemID && ingredientListElemViews[j].ItemModel.ID == recipeItemModel.IngredientValues[j];
                    bool matchesRarity = recipeItemModel.IngredientTypeKeys[j] == TransmuteIngredientType.Rarity && (int)ingredientListElemViews[j].ItemModel.RarityType == int.Parse(recipeItemModel.IngredientValues[j]);
                    if (matchesId || matchesRarity)
                    {
                        matches++;
                    }
                    else
                    {
                        // The first mismatching position stops the check, so matches falls short
                        // of the key count and the next recipe is tried.
                        break;
                    }
                }
                if (matches == recipeItemModel.IngredientTypeKeys.Length)
                {
                    return recipeItemModel;
                }
            }
            return null;
        }



        private IngredientListElemView[] ingredientListElemViews;
        private List<TransmuteRecipeItemModel> rankedRecipies;
        private TransmuteSceneView transmuteSceneView;
        private double forgingCost;
        private Action<ItemModel, bool> onCompleteHandler;

        private CatalogModel catalogModel;
        private InventoryModel playerInventoryModel;
        private ForgeService forgeService;
        private InventoryService inventoryService;
        private GuildQuestAnalytics.AnalyticsController analyticsController;
        private SaveGameController saveGameController;

        /// <summary>
        /// Null when no recipe matched; showTransmuteResult branches on it.
        /// </summary>
        private TransmuteRecipeItemModel recipe;

        /// <summary>
        /// The first flag is set by the reply or by a recipe miss and the second by the end of the
        /// animation; both must be true before the result is shown.
        /// </summary>
        private bool serverResponseReceived;
        private bool attemptTranmuteTweenCompleted;
        private ItemModel forgedItemModel;
        /// <summary>
        /// Passed to SetForgedCardAndPlayTween, while newItemCreated goes to the completion
        /// handler.
        /// </summary>
        private bool isForgedItemDuplicate;
        private GameObject forgedItemView;
        private bool isNewRecipe;
        private bool newItemCreated;
        private bool invalidRecipe;
    }
}
