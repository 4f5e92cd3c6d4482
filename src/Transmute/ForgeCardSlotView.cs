/*
 * Holds one ingredient card in a forge slot. SetCard parents the card and animates it in from a
 * given transform, and Eject removes it, either flying it back to that transform or destroying it
 * at once. The Ejected event reports each eject, with the slot and whether it tweened, while the
 * slot still references its ingredient view. The eject button is interactable only between the end
 * of the placement tween and the next eject.
 */
using Inventory.BuffCards;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Transmute
{
    public class ForgeCardSlotView : MonoBehaviour
    {

        public event Action<ForgeCardSlotView, bool> Ejected;

        [HideInInspector]
        public IngredientListElemView ingredientListElemView;
        [HideInInspector]
        public int Index;

        private void Awake()
        {
            ejectButton.onClick.AddListener(onEjectButtonClicked);
        }

        private void OnDestroy()
        {
            // Clears subscribers so a destroyed slot keeps no handlers.
            Ejected = null;
        }

        private void onEjectButtonClicked()
        {
            Eject(true);
        }

        public void Eject(bool showTween)
        {
            // An empty slot ignores ejects, so a second call does nothing.
            if (ingredientListElemView == null)
            {
                return;
            }

            // Raised before the fields are cleared, so handlers can still read
            // ingredientListElemView.
            if (Ejected != null)
            {
                Ejected(this, showTween);
            }

            if (showTween)
            {
                // The card is kept in ejectedCardView because itemCardView is cleared below while
                // the 0.2 second return tween is still running.
                ejectedCardView = itemCardView;

                ejectedCardView.transform.DORotateQuaternion(animStartWorldRotation, ANIM_DURATION_SEC).SetEase(Ease.InCubic);
                ejectedCardView.transform.DOMove(animStartWorldPosition, ANIM_DURATION_SEC).OnComplete(delegate ()
                {
                    Destroy(ejectedCardView.gameObject);
                }).SetEase(Ease.InCubic);
            }
            else
            {
                Destroy(itemCardView.gameObject);
            }
            itemCardView = null;
            ingredientListElemView = null;
            ejectButton.interactable = false;
        }

        public void SetCard(ItemCardView itemCardView, IngredientListElemView ingredientListElemView, Transform animStart)
        {
            // A slot holds one card, so Eject must clear it before another SetCard.
            if (this.itemCardView != null)
            {
                throw new Exception("ForgeCardSlotView already contains a card. Must be cleared first.");
            }
            this.itemCardView = itemCardView;
            this.ingredientListElemView = ingredientListElemView;
            animStartWorldPosition = animStart.position;
            animStartWorldRotation = animStart.rotation;
            // Parenting without keeping the world position and then setting the world pose starts
            // the card at animStart; the local tweens then bring it to the container's origin.
            itemCardView.transform.SetParent(cardContainerTransform, false);
            itemCardView.transform.position = animStartWorldPosition;
            itemCardView.transform.rotation = animStartWorldRotation;

            itemCardView.transform.DOLocalRotate(Vector3.zero, ANIM_DURATION_SEC).SetEase(Ease.OutCubic);
            itemCardView.transform.DOLocalMove(Vector3.zero, ANIM_DURATION_SEC).SetEase(Ease.OutCubic).OnComplete(onPlacementTweenCompleted);
        }

        private void onPlacementTweenCompleted()
        {
            ejectButton.interactable = true;
        }

        private const float ANIM_DURATION_SEC = 0.2f;

        [SerializeField] private Button ejectButton;
        [SerializeField] private Transform cardContainerTransform;

        private ItemCardView itemCardView;
        private ItemCardView ejectedCardView;
        private Vector3 animStartWorldPosition;
        private Quaternion animStartWorldRotation;
    }
}
