/*
 * Drives a 3D card's look and motion: text fields and sprite tags, shader properties on a per-card
 * copy of the material, a throttled yaw tilt while the card follows a position, and DOTween scale
 * and rotation reveals. Awake must run before any setter, since every shader call goes through
 * materialInstance. The isTweening flag is shared: PlayCollectionSelectAnim raises it, the reveal
 * coroutine clears it, and LookAtThenMoveToWorldPos skips tilting while it is set. The coroutine
 * handle and both tweens are kept in fields so that the force methods, OnEnable and OnDestroy can
 * stop or finish them.
 */
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Inventory.BuffCards
{
    [RequireComponent(typeof(MeshRenderer))]
    public class ItemCardView : MonoBehaviour
    {
        public const string      BUFF_AND_CARD_VIEW_RESOURCES_PATH       = "Cards/";
        public const string      BUFF_AND_CARD_IMAGE_TEX_RESOURCE_PATH   = "ImageTextures/";
        public const string      BUFF_AND_CARD_EFFECT_TEX_RESOURCE_PATH  = "EffectTextures/";
        public const string      CARD_MESH_RESOURCE_PREFIX               = "Card";
        public const string      DEFAULT_CARD_IMAGE_NAME                 = "Default";
        public const string      DEFAULT_CARD_EFFECT_NAME                = "DefaultEffect";
        /// <summary>
        /// Resting yaw in degrees for ContainerTransform: the tilt is added to it, ResetRotation
        /// returns to it, and the reveal tween ends at it or at its negative.
        /// </summary>
        public const float       STARTING_Y_ROTATION_OFFSET              = 180f;

        private const float      COLLECTION_SELECT_ANIM_SEC              = 0.3f;
        private const float      REVEAL_ANIM_SEC                         = 0.5f;

        private const string     SHADER_RIM_EFFECT_ACTIVE_PROP           = "_RimeEffectActive";
        private const string     SHADER_IMAGE_TEXTURE_PROP               = "_ImageTex";
        private const string     SHADER_EFFECT_TEXTURE_PROP              = "_ImageEffectsTextureRG";
        private const string     SHADER_EFFECT1_COLOR_PROP               = "_ImageEffect1Color";
        private const string     SHADER_EFFECT1_SCROLL_X_PROP            = "_ImageEffect1ScrollX";
        private const string     SHADER_EFFECT1_SCROLL_Y_PROP            = "_ImageEffect1ScrollY";
        private const string     SHADER_EFFECT1_TILE_X_PROP              = "_ImageEffect1TileX";
        private const string     SHADER_EFFECT1_TILE_Y_PROP              = "_ImageEffect1TileY";
        private const string     SHADER_EFFECT2_COLOR_PROP               = "_ImageEffect2Color";
        private const string     SHADER_EFFECT2_SCROLL_X_PROP            = "_ImageEffect2ScrollX";
        private const string     SHADER_EFFECT2_SCROLL_Y_PROP            = "_ImageEffect2ScrollY";
        private const string     SHADER_EFFECT2_TILE_X_PROP              = "_ImageEffect2TileX";
        private const string     SHADER_EFFECT2_TILE_Y_PROP              = "_ImageEffect2TileY";
        private const string     SHADER_TINT_PROP                        = "_Tint";

        public TextMeshPro       TitleText;
        public TextMeshPro       DescriptionText;
        public TextMeshPro       TargetTypeText;
        public TextMeshPro       EffectTypeText;
        public Transform         ContainerTransform;
        public MeshRenderer      MeshRenderer;

        public bool              PlayRevealAnimOnEnable;

        [HideInInspector]
        public string            ID;

        [HideInInspector]
        public string            InstanceID;

        private Material         materialInstance;
        /// <summary>
        /// Tilt tuning: each tick moves yRotation by 1 degree and clamps it to plus or minus
        /// maxYRotation (10). With no horizontal motion it decays by a factor of 0.9. A tick lasts
        /// maxUpdateTimeSec, about 1/30 s.
        /// </summary>
        private float            rotationIncrement         = 1f;
        private float            rotationDampen            = 0.9f;
        private float            maxYRotation              = 10f;
        private float            maxUpdateTimeSec          = 0.03333333333f;
        private Transform        transformRef;
        /// <summary>
        /// Current tilt offset in degrees, kept between -10 and 10 by the stepping code.
        /// </summary>
        private float            yRotation;
        /// <summary>
        /// Time banked toward the next tilt tick. Each step subtracts one tick length instead of
        /// zeroing it, so leftover time carries over.
        /// </summary>
        private float            updateTimeElapsedSec;

        private Coroutine      revealCoroutine;

        private Tweener          collectionSelAndRevealRotTween;
        private Tweener          collectionSelectScaleTween;
        /// <summary>
        /// While true, tilt steps are skipped so they don't overwrite the container rotation that a
        /// tween is driving.
        /// </summary>
        private bool             isTweening;

        void Awake()
        {
            // Copies the renderer's material and assigns the copy back, so the shader calls below
            // change this card only and not other renderers that share the material asset.
            materialInstance = new Material(MeshRenderer.material);
            MeshRenderer.material = materialInstance;
            transformRef = transform;
        }

        void OnDestroy()
        {
            // Kills both tweens so DOTween stops driving ContainerTransform once this component is
            // destroyed.
            if (collectionSelAndRevealRotTween != null)
            {
                collectionSelAndRevealRotTween.Kill();
            }

            if (collectionSelectScaleTween != null)
            {
                collectionSelectScaleTween.Kill();
            }
        }

        public void SetTint(Color32 tintColor, bool tintTitle)
        {
            materialInstance.SetColor(SHADER_TINT_PROP, tintColor);
            // The description always takes the tint. The title takes it only when tintTitle is
            // true; otherwise it keeps its current color.
            DescriptionText.color = tintColor;

            if (tintTitle)
            {
                TitleText.color = tintColor;
            }
        }

        public void SetTitle(string titleText)
        {
            TitleText.text = titleText;
        }

        public void SetDescription(string descriptionText)
        {
            DescriptionText.text = descriptionText;
        }

        public void SetTargetTypeText(string targetTypeText)
        {
            // Wraps the value in a TextMeshPro sprite tag, so it is shown as the named sprite; a
            // value X becomes <sprite name="X">.
            TargetTypeText.text = "<sprite name=\"" + targetTypeText + "\">";
        }

        public void SetEffectTypeText(string effectTypeText)
        {
            EffectTypeText.text = "<sprite name=\"" + effectTypeText + "\">";
        }

        public void ApplyEffectsFromModel(Texture2D cardImageTexture, Texture2D effectTexture, BuffCardItemModel cardItemModel)
        {
            materialInstance.SetTexture(SHADER_IMAGE_TEXTURE_PROP,  cardImageTexture);
            materialInstance.SetTexture(SHADER_EFFECT_TEXTURE_PROP, effectTexture);
            // Both effect layers take their color, scroll speed and tiling from the model's
            // BuffViewAssetsData.
            materialInstance.SetColor(SHADER_EFFECT1_COLOR_PROP,    cardItemModel.BuffViewAssetsData.ImageEffect1ColorRGBA);
            materialInstance.SetFloat(SHADER_EFFECT1_SCROLL_X_PROP, cardItemModel.BuffViewAssetsData.ImageEffect1ScrollX);
            materialInstance.SetFloat(SHADER_EFFECT1_SCROLL_Y_PROP, cardItemModel.BuffViewAssetsData.ImageEffect1ScrollY);
            materialInstance.SetFloat(SHADER_EFFECT1_TILE_X_PROP,   cardItemModel.BuffViewAssetsData.ImageEffect1TileX);
            materialInstance.SetFloat(SHADER_EFFECT1_TILE_Y_PROP,   cardItemModel.BuffViewAssetsData.ImageEffect1TileY);
            materialInstance.SetColor(SHADER_EFFECT2_COLOR_PROP,    cardItemModel.BuffViewAssetsData.ImageEffect2ColorRGBA);
            materialInstance.SetFloat(SHADER_EFFECT2_SCROLL_X_PROP, cardItemModel.BuffViewAssetsData.ImageEffect2ScrollX);
            materialInstance.SetFloat(SHADER_EFFECT2_SCROLL_Y_PROP, cardItemModel.BuffViewAssetsData.ImageEffect2ScrollY);
            materialInstance.SetFloat(SHADER_EFFECT2_TILE_X_PROP,   cardItemModel.BuffViewAssetsData.ImageEffect2TileX);
            materialInstance.SetFloat(SHADER_EFFECT2_TILE_Y_PROP,   cardItemModel.BuffViewAssetsData.ImageEffect2TileY);
        }

        public void ApplyEffectsFromModel(Texture2D cardImageTexture, Texture2D effectTexture)
        {
            // Only the two textures change; effect colors, scroll and tiling keep whatever the
            // material copy already holds.
            materialInstance.SetTexture(SHADER_IMAGE_TEXTURE_PROP, cardImageTexture);
            materialInstance.SetTexture(SHADER_EFFECT_TEXTURE_PROP, effectTexture);
        }

        public void SetRimEffectEnabled(bool enabled)
        {
            // The shader reads the flag as a float, so true is sent as 1 and false as 0.
            materialInstance.SetFloat(SHADER_RIM_EFFECT_ACTIVE_PROP, enabled ? 1f : 0f);
        }

        public void LookAtThenMoveToWorldPos(Vector3 worldPosition)
        {
            // Uses Time.deltaTime, so it is meant to run once per frame. Time keeps accumulating
            // while isTweening is set, so once tweening ends the backlog drains one tick per call.
            updateTimeElapsedSec += Time.deltaTime;
            
            if (updateTimeElapsedSec >= maxUpdateTimeSec && !isTweening)
            {
                updateTimeElapsedSec -= maxUpdateTimeSec;

                // The direction is measured before the move at the end of the method, so dirX is
                // the horizontal distance this call is about to travel.
                Vector3 direction = worldPosition - transformRef.position;
                float dirX = direction.x;
            
                // Moving right tilts toward -10 and moving left tilts toward +10. For example,
                // three rightward ticks from 0 give -1, -2 and -3, and a still tick after that
                // gives -3 × 0.9 = -2.7.
                if (dirX > 0)
                {
                    yRotation -= rotationIncrement;
                    if (yRotation < -maxYRotation)
                    {
                        yRotation = -maxYRotation;
                    }
                }
                else if (dirX < 0)
                {
                    yRotation += rotationIncrement;
                    if (yRotation > maxYRotation)
                    {
                        yRotation = maxYRotation;
                    }
                }
                else
                {
                    yRotation *= rotationDampen;
                }

                // Sets the world rotation, not the local one, to the resting yaw plus the tilt.
                ContainerTransform.rotation = Quaternion.Euler(0, STARTING_Y_ROTATION_OFFSET + yRotation, 0);
            }


            // The position follows on every call; only the tilt is throttled to the tick rate.
            transformRef.position = worldPosition;
        }

        public void ResetRotation()
        {
            // yRotation keeps its value, so the next tilt tick continues from the old tilt.
            ContainerTransform.rotation = Quaternion.Euler(0, STARTING_Y_ROTATION_OFFSET, 0);
        }

        public void PlayCollectionSelectAnim()
        {
            // Pauses tilt steps until the reveal coroutine clears the flag.
            isTweening = true;

            // The current scale becomes the target, and the container then grows from zero to it.
            Vector3 startingScale = ContainerTransform.localScale;
            ContainerTransform.localScale = Vector3.zero;

            // defaultEaseType is a global DOTween setting, so later tweens that set no ease of
            // their own are also linear.
            DOTween.defaultEaseType = Ease.Linear;
            collectionSelectScaleTween = ContainerTransform.DOScale(startingScale, COLLECTION_SELECT_ANIM_SEC);
            // A 0.15 s delay plus 0.15 s of rotation equals the 0.3 s scale tween, so the turn and
            // the growth end together.
            revealCoroutine = StartCoroutine(rotationTweenAfterDelay(0.15f, 0.15f, 1f));
        }

        private IEnumerator rotationTweenAfterDelay(float delaySec, float rotationTimeSec, float direction = 1f)
        {
            // Snaps to zero local yaw, half a turn from the 180 degree rest, before waiting.
            ContainerTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            yield return new WaitForSeconds(delaySec);

            if (gameObject.activeSelf)
            {
                // A direction of 1 targets 180 degrees of local yaw, and -1 targets -180 degrees.
                Vector3 endRotation = new Vector3(0, STARTING_Y_ROTATION_OFFSET * direction, 0);
                collectionSelAndRevealRotTween = ContainerTransform.DOLocalRotate(endRotation, rotationTimeSec, RotateMode.Fast);
                collectionSelAndRevealRotTween.SetEase(Ease.Linear);
                // Waits out the tween's length before clearing isTweening. revealCoroutine is
                // cleared below whether or not this branch ran.
                yield return new WaitForSeconds(rotationTimeSec);
                isTweening = false;
            }

            revealCoroutine = null;
        }

        public void ForceTweenCompleted()
        {
            // Jumps both tweens to their end values. Both must already exist, which means
            // PlayCollectionSelectAnim has run and its coroutine has created the rotation tween.
            collectionSelAndRevealRotTween.Complete();
            collectionSelectScaleTween.Complete();
        }

        public void ForceCompleteRevealTween()
        {
            // The rotation tween is killed only while a reveal coroutine is still pending.
            if (revealCoroutine != null)
            {
                StopCoroutine(revealCoroutine);
                revealCoroutine = null;

                if (collectionSelAndRevealRotTween != null)
                {
                    collectionSelAndRevealRotTween.Kill();
                }
            }

            // Runs the reveal toward -180 with no delay and no rotation time. This coroutine is
            // not stored in revealCoroutine, so later calls cannot stop it.
            StartCoroutine(rotationTweenAfterDelay(0f, 0f, -1f));
        }

        private void OnEnable()
        {
            if (!PlayRevealAnimOnEnable)
            {
                return;
            }

            // Kills any leftover rotation tween before restarting. isTweening is not set here; it
            // is only cleared when the coroutine finishes.
            if (collectionSelAndRevealRotTween != null)
            {
                collectionSelAndRevealRotTween.Kill();
            }

            // Waits 0.5 s, then turns to -180 degrees over 0.5 s.
            revealCoroutine = StartCoroutine(rotationTweenAfterDelay(0.5f, 0.5f, -1f));
        }
    }
}
