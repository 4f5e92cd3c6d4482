/*
 * Creates a card view for a buff card over several frames on the shared coroutine runner. It
 * instantiates the prefab matching the card's rarity under the given parent, places it at the
 * requested depth and render layer, and fills in its texts. It then reports the view through the
 * completion handler before loading and applying the image and effect textures. Execute returns at
 * once; the handler runs later, and the textures arrive after it.
 */
using CoRoutine;
using DIFramework;
using Inventory.Buffs;
using Rarity;
using System.Collections;
using UnityEngine;
using Utils;

namespace Inventory.BuffCards.Commands
{
    public class SpawnBuffCardViewCMD
    {
        private BuffCardItemModel cardItemModel;
        private string cardEquipmentRenderLayerName;
        private float spawnedCardZDepth;
        private Transform parent;
        private System.Action<ItemCardView, BuffCardItemModel> onCompleteHandler;
        private CoRoutineRunner coRoutineRunner;

        public SpawnBuffCardViewCMD(BuffCardItemModel cardItemModel, string cardEquipmentRenderLayerName, float spawnedCardZDepth, Transform parent, System.Action<ItemCardView, BuffCardItemModel> onCompleteHandler)
        {
            this.cardItemModel = cardItemModel;
            this.cardEquipmentRenderLayerName = cardEquipmentRenderLayerName;
            this.spawnedCardZDepth = spawnedCardZDepth;
            this.parent = parent;
            this.onCompleteHandler = onCompleteHandler;
            coRoutineRunner = AppContext.Instance.DependencyContainer.GetRegisteredInstance<CoRoutineRunner>();
        }

        public void Execute()
        {
            coRoutineRunner.StartCoroutine(spawnCard());
        }

        private IEnumerator spawnCard()
        {
            // The prefab path uses the rarity enum's name, e.g. a Common card loads
            // "Cards/CardCommon".
            ItemCardView cardView = Resources.Load<ItemCardView>("Cards/Card" + cardItemModel.RarityType.ToString());

            ItemCardView cardViewInstance = Object.Instantiate(cardView);
            // Passing false keeps the prefab's local transform values relative to the new parent
            // instead of preserving its world position.
            cardViewInstance.transform.SetParent(parent, false);

            Vector3 cardPosition = new Vector3(0, 0, spawnedCardZDepth);

            cardViewInstance.transform.localPosition = cardPosition;

            Utils.LayerUtils.SetLayerRecursively(cardViewInstance.gameObject, LayerMask.NameToLayer(cardEquipmentRenderLayerName));

            cardViewInstance.ID = cardItemModel.ID;
            cardViewInstance.InstanceID = cardItemModel.InstanceID;

            // Zero scale hides the card for the frame before its texts are set.
            cardViewInstance.transform.localScale = Vector3.zero;

            yield return null;

            cardViewInstance.SetTitle(cardItemModel.Name);
            cardViewInstance.SetDescription(cardItemModel.Description);
            cardViewInstance.SetTargetTypeText(cardItemModel.BuffModel.BuffTargetType.ToString());
            cardViewInstance.SetEffectTypeText(cardItemModel.BuffModel.BuffEffectType.ToString());

            cardViewInstance.transform.localScale = Vector3.one;

            // The handler gets the card before textures are applied, so it sees the view without
            // its image effects.
            onCompleteHandler(cardViewInstance, cardItemModel);

            yield return null;

            // Texture names come from the card's view asset data, parsed from its custom data.
            Texture2D imageTexture = Resources.Load<Texture2D>("Cards/ImageTextures/" + cardItemModel.BuffViewAssetsData.CardImageName);
            Texture2D effectTexture = Resources.Load<Texture2D>("Cards/EffectTextures/" + cardItemModel.BuffViewAssetsData.ImageEffectTextureName);

            yield return null;

            cardViewInstance.ApplyEffectsFromModel(imageTexture, effectTexture, cardItemModel);
        }
    }
}
