/*
 * Details panel that fades in localized text over a background image and shows an animated 3D
 * guildian model. ShowPanel builds a GuildianZoneView through the factory on a new GameObject and
 * moves it under GuildianZoneViewPosition on the details layer. It gives the model its own copy of
 * the material using the no-tilt shader and plays at most one animation. It then fades the image
 * and text in. When the text fade finishes, the model is positioned and scaled and the caller's
 * callback runs. HideView makes both colors transparent and destroys the model and the material
 * copy, and a guildianType of All marks that no model exists.
 */
using System;
using DG.Tweening;
using Inventory.Guildians;
using World.Zones.Guildians;
using Localization;
using UnityEngine;
using UnityEngine.UI;
using DIFramework;

namespace UI.GuildianInfo
{
    public class GuildianDetailsTextPanelView : MonoBehaviour
    {
        [SerializeField]
        private TMPro.TextMeshProUGUI textComponent;

        [SerializeField]
        private TMProLocalizedText LocalizedText;

        [SerializeField]
        private Image DetailsPanelImage;

        [SerializeField]
        private GameObject GuildianZoneViewPosition;
        
        /// <summary>
        /// Authored colors: show and hide change only alpha, to 1 or 0, and keep the RGB values.
        /// </summary>
        private Color initialImageColour;
        private Color initialTextColour;

        private Action onCompleteShow;

        private GuildianZoneViewFactory guildianZoneViewFactory;
        private GuildianZoneView guildianZoneView;
        private Material noTiltMaterial;

        private const string NO_TILT_SHADER_NAME = "Guildian Shader No Tilt";
        private const int RENDER_QUEUE_VALUE = 5000;
        private const float FADE_IN_TIME = 0.2f;
        private const float DELAY_TIME = 0.2f;
        private const float GUILDIAN_SPRITE_SCALE_SIZE = 15f;
        /// <summary>
        /// All serves as the "no model spawned" marker that HideView checks before destroying
        /// anything.
        /// </summary>
        private GuildianType guildianType = GuildianType.All;

        public void Awake()
        {
            initialImageColour = DetailsPanelImage.color;
            initialTextColour = textComponent.color;
            guildianZoneViewFactory = AppContext.Container.GetRegisteredInstance<GuildianZoneViewFactory>();
            // Starts the panel transparent; guildianType is still All, so nothing is destroyed.
            HideView();
        }

        public void ShowPanel(string localizedStringToken, Action onCompleteShow, GuildianItemModel guildianItemModel, bool doExplore, bool doAttack, bool doIdle)
        {
            this.onCompleteShow = onCompleteShow;
            guildianType = guildianItemModel.GuildianType;
            var guildianDetailsContainer = new GameObject(string.Format("{0}Details", guildianType));
            guildianZoneViewFactory.Initialize(guildianDetailsContainer, guildianType, false);
            guildianZoneView = guildianDetailsContainer.GetComponent<GuildianZoneView>();
            guildianZoneView.transform.SetParent(GuildianZoneViewPosition.transform);
            guildianZoneView.gameObject.layer = LayerMask.NameToLayer("GuildianDetailsUIView");
            var renderer = guildianZoneView.GetComponent<MeshRenderer>();
            // Copies the shared material so the shader and queue change affects only this model;
            // HideView destroys the copy.
            noTiltMaterial = new Material(renderer.sharedMaterial);
            noTiltMaterial.name += "_NoTilt";
            noTiltMaterial.shader = Shader.Find(NO_TILT_SHADER_NAME);
            // 5000 is the highest render queue Unity accepts, so the model draws after materials
            // with lower queues.
            noTiltMaterial.renderQueue = RENDER_QUEUE_VALUE;
            renderer.sharedMaterial = noTiltMaterial;

            // Only the first true flag is used; if all three are false, no animation is requested.
            if (doExplore)
            {
                guildianZoneView.GuildianAnimator.PlayAnimation(GuildianAnimation.Explore);
            }
            else if (doAttack)
            {
                guildianZoneView.GuildianAnimator.PlayAnimation(GuildianAnimation.Attack);
            }
            else if (doIdle)
            {
                guildianZoneView.GuildianAnimator.PlayAnimation(GuildianAnimation.Idle);
            }

            // The token is lowercased before it is passed to SetToken.
            LocalizedText.SetToken(localizedStringToken.ToLower());
            initialImageColour.a = 1;
            DetailsPanelImage.DOColor(initialImageColour, FADE_IN_TIME);
            initialTextColour.a = 1;
            // The text fade starts 0.2 s in and ends around 0.4 s, after the image fade, and only
            // then triggers OnShowComplete.
            textComponent.DOColor(initialTextColour, FADE_IN_TIME).SetDelay(DELAY_TIME).OnComplete(OnShowComplete);
        }

        private void OnShowComplete()
        {
            // The model is placed at the anchor's origin and scaled 15 times only after the fade
            // finishes.
            guildianZoneView.transform.localPosition = Vector3.zero;
            guildianZoneView.transform.localScale = new Vector3(GUILDIAN_SPRITE_SCALE_SIZE, GUILDIAN_SPRITE_SCALE_SIZE, GUILDIAN_SPRITE_SCALE_SIZE);
            onCompleteShow();
        }

        public void HideView()
        {
            initialImageColour.a = 0;
            DetailsPanelImage.color = initialImageColour;
            initialTextColour.a = 0;
            textComponent.color = initialTextColour;
            
            if (guildianType != GuildianType.All)
            {
                Destroy(guildianZoneView.gameObject);
                Destroy(noTiltMaterial);
                guildianType = GuildianType.All;
                guildianZoneView = null;
            }
        }
    }
}
