/*
 * Spawns a guildian card view over several frames. It instantiates the card prefab under a parent
 * at a set depth and render layer, hidden at zero scale. It then fills in the localized title and
 * description, shows the card and hands it to the completion callback. Finally it loads and
 * applies the image texture for the model's ascension state. The coroutine runner and the
 * localization controller are taken from the app container at construction, so both must already
 * be registered.
 */
using CoRoutine;
using DIFramework;
using Inventory.BuffCards;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utils;

namespace Inventory.Guildians.Commands
{
    public class SpawnGuildianCardViewCMD
    {
        private const string GUILDIAN_CARD_SUFFIX = "Guildian";

        private GuildianItemModel guildianItemModel;
        private string cardEquipmentRenderLayerName;
        private float spawnedCardZDepth;
        private Transform parent;
        private Action<ItemCardView, ItemModel> onCompleteHandler;
        private CoRoutineRunner coRoutineRunner;
        private global::Localization.LocalizationController localizationController;

        private readonly int GuildianConstantsZERO_BASED_ASCENSION_STATES_MAX_INDEX = GuildianItemConstants.ZERO_BASED_ASCENSION_STATES_MAX_INDEX;

        public SpawnGuildianCardViewCMD(GuildianItemModel guildianItemModel, string cardEquipmentRenderLayerName, float spawnedCardZDepth, Transform parent, Action<ItemCardView, ItemModel> onCompleteHandler)
        {
            this.guildianItemModel = guildianItemModel;
            this.cardEquipmentRenderLayerName = cardEquipmentRenderLayerName;
            this.spawnedCardZDepth = spawnedCardZDepth;
            this.parent = parent;
            this.onCompleteHandler = onCompleteHandler;

            coRoutineRunner = AppContext.Container.GetRegisteredInstance<CoRoutineRunner>();
            localizationController = AppContext.Container.GetRegisteredInstance<global::Localization.LocalizationController>();
        }

        public void Execute()
        {
            // Execute returns at once; the card is completed over the following frames.
            coRoutineRunner.StartCoroutine(spawnCard());
        }

        private IEnumerator spawnCard()
        {
            ItemCardView cardView = Resources.Load<ItemCardView>("Cards/CardGuildian");
            ItemCardView cardViewInstance = UnityEngine.Object.Instantiate<ItemCardView>(cardView);
            // Passing false keeps the local values, so the position set below is relative to the
            // parent.
            cardViewInstance.transform.SetParent(parent, false);
            Vector3 cardPosition = new Vector3(0, 0, spawnedCardZDepth);
            cardViewInstance.transform.localPosition = cardPosition;
            Utils.LayerUtils.SetLayerRecursively(cardViewInstance.gameObject, LayerMask.NameToLayer(cardEquipmentRenderLayerName));
            cardViewInstance.ID = guildianItemModel.ID;
            cardViewInstance.InstanceID = guildianItemModel.InstanceID;
            // Zero scale hides the card until its text is set one frame later.
            cardViewInstance.transform.localScale = Vector3.zero;

            yield return null;

            cardViewInstance.SetTitle(localizationController.GetTranslationForToken(guildianItemModel.GetNameToken()));
            cardViewInstance.SetDescription(localizationController.GetTranslationForToken(guildianItemModel.GetDescriptionToken()));
            cardViewInstance.transform.localScale = Vector3.one;

            // The callback receives the card before the textures are applied, which happens after
            // two more yields.
            onCompleteHandler.Invoke(cardViewInstance, guildianItemModel);

            yield return null;

            int guildianAscensionState = guildianItemModel.StarPointsModel.GetZeroBasedAscensionState();

            // Only the final state uses its own number. With a max index of 4, state 4 loads
            // <GuildianType>4, while states 0 to 3 all load <GuildianType>0. Resources.Load
            // returns null if no texture exists at that path.
            string ascensionStateSuffix = guildianAscensionState == GuildianConstantsZERO_BASED_ASCENSION_STATES_MAX_INDEX ? guildianAscensionState.ToString() : 0.ToString();
            Texture2D imageTexture = Resources.Load<Texture2D>("Cards/ImageTextures/" + guildianItemModel.GuildianType + ascensionStateSuffix);
            Texture2D effectTexture = Resources.Load<Texture2D>("Cards/EffectTextures/DefaultEffect");

            yield return null;
            cardViewInstance.ApplyEffectsFromModel(imageTexture, effectTexture);
        }
    }
}
