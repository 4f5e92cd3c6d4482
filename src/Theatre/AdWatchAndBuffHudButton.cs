/*
 * HUD control that shows either the ad-watch button or the currently active account buff with a
 * countdown. SetActiveAccountBuff switches to the buff display, and Update polls the buff's
 * remaining time every 0.2 s of unscaled time. When the time runs out, expireBuff switches back to
 * the button. Pointer enter and exit tween the buff container between scale 1 and 2, and the buff
 * name appears only after the enlarge tween completes. The component creates the buff sprite from
 * the given texture and destroys it when it is replaced or the buff expires.
 */
using System;
using DG.Tweening;
using Inventory.AccountBuffs;
using TMPro;
using Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace Theatre
{
    using UnityEngine.EventSystems;

    public class AdWatchAndBuffHudButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Scale the buff container reaches while the pointer hovers over it.
        /// </summary>
        private const float MAX_BUFF_CONTAINER_SCALE = 2f;
        private const float SCALE_TWEEN_DURATION_SEC = 0.15f;
        /// <summary>
        /// Countdown refresh interval, in unscaled seconds.
        /// </summary>
        private const float UPDATE_FREQ_SEC = 0.2f;

        public Button AddWatchButton;

        [SerializeField]
        private TextMeshProUGUI durationText;

        [SerializeField]
        private GameObject activeBuffContainer;

        [SerializeField]
        private TextMeshProUGUI activeBuffNameText;

        [SerializeField]
        private Image activeBuffImage;

        [SerializeField]
        private Image viewBuffHitZoneImage;

        /// <summary>
        /// Accumulates unscaled time between countdown refreshes.
        /// </summary>
        private float updateSecElapsed;

        private bool isBuffActive;
        private Sprite activeBuffSprite;

        /// <summary>
        /// The hover tween that is currently running. It is set to null in OnComplete, and it is
        /// killed before a new tween starts so two tweens never drive the scale at once.
        /// </summary>
        private Tween scaleTween;

        private AccountBuffItemModel accountBuffItemModel;

        private void Awake()
        {
            // The control starts in the ad-watch state: the button is visible and the buff parts
            // are hidden.
            activeBuffContainer.SetActive(false);
            viewBuffHitZoneImage.gameObject.SetActive(false);
            
            AddWatchButton.gameObject.SetActive(true);

            activeBuffNameText.gameObject.SetActive(false);
        }

        private void OnDisable()
        {
            // A tween cut off by disabling would leave the container at a partial scale, so the
            // tween is killed and the scale reset to 1.
            if (scaleTween != null)
            {
                scaleTween.Kill();
                
                activeBuffContainer.transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// May be called while a buff is already shown; the previous sprite is destroyed before the
        /// new one is created.
        /// </summary>
        public void SetActiveAccountBuff(AccountBuffItemModel accountBuffItemModel, Texture2D buffImageTexture)
        {
            isBuffActive = true;

            AddWatchButton.gameObject.SetActive(false);
            
            activeBuffContainer.SetActive(true);
            viewBuffHitZoneImage.gameObject.SetActive(true);

            activeBuffNameText.text = accountBuffItemModel.Name;
            // The name is hidden until a hover enlarge tween completes.
            activeBuffNameText.gameObject.SetActive(false);

            updateSecElapsed = 0;

            if (activeBuffSprite != null)
            {
                Destroy(activeBuffSprite);
            }
            
            // A null texture gives a null sprite. The pivot is the bottom-left corner.
            activeBuffSprite = (buffImageTexture != null) ? Sprite.Create(buffImageTexture, 
                new Rect(0f, 0f, buffImageTexture.width, buffImageTexture.height), Vector2.zero) : null;

            activeBuffImage.sprite = activeBuffSprite;
            
            this.accountBuffItemModel = accountBuffItemModel;

            // The remaining time is shown right away instead of waiting for the first Update
            // refresh.
            setDurationTextFromTimespan(accountBuffItemModel.BuffModel.GetRemainingTime());
        }

        private void setDurationTextFromTimespan(TimeSpan timeSpan)
        {
            // Hours are not shown because Minutes only counts 0 to 59. For example, 1 h 5 m 3 s
            // displays as "5m:3s", and 45 s displays as "45s".
            string minutesString = (timeSpan.Minutes > 0) ? timeSpan.Minutes + "m:" : string.Empty;
            string secondsString = timeSpan.Seconds + "s";
            durationText.text = minutesString + secondsString;
        }

        private void Update()
        {
            if (!isBuffActive)
            {
                return;
            }

            // Unscaled time keeps the countdown running when Time.timeScale is 0.
            float dt = Time.unscaledDeltaTime;
            updateSecElapsed += dt;
            if (updateSecElapsed < UPDATE_FREQ_SEC)
            {
                return;
            }
            // Subtracting instead of resetting keeps the pace steady: 0.25 s of elapsed time
            // leaves 0.05 s toward the next refresh.
            updateSecElapsed -= UPDATE_FREQ_SEC;


            TimeSpan remainingTime = accountBuffItemModel.BuffModel.GetRemainingTime();
            
            setDurationTextFromTimespan(remainingTime);

            // The text is updated before the expiry check, so the last value is written before the
            // control switches back.
            if (remainingTime.TotalSeconds <= 0)
            {
                expireBuff();
            }
        }

        private void expireBuff()
        {
            // Clearing this stops the Update polling and makes the pointer handlers ignore hovers.
            isBuffActive = false;

            Destroy(activeBuffSprite);
            activeBuffSprite = null;
            
            activeBuffContainer.SetActive(false);
            viewBuffHitZoneImage.gameObject.SetActive(false);
            
            AddWatchButton.gameObject.SetActive(true);
            
            activeBuffNameText.gameObject.SetActive(false);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!isBuffActive)
            {
                return;
            }

            if (scaleTween != null)
            {
                scaleTween.Kill();
            }
            
            // On exit the name hides immediately, before the shrink tween starts.
            activeBuffNameText.gameObject.SetActive(false);

            scaleTween = activeBuffContainer.transform.DOScale(1f, SCALE_TWEEN_DURATION_SEC).OnComplete(
                delegate
                {
                    scaleTween = null;
                });
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!isBuffActive)
            {
                return;
            }

            if (scaleTween != null)
            {
                scaleTween.Kill();
            }

            // The name appears only in OnComplete. Kill does not run OnComplete, so an exit during
            // the enlarge tween never shows the name.
            scaleTween = activeBuffContainer.transform.DOScale(MAX_BUFF_CONTAINER_SCALE, SCALE_TWEEN_DURATION_SEC).OnComplete(
                delegate
                {
                    scaleTween = null;
                    activeBuffNameText.gameObject.SetActive(true);
                });
        }
    }
}
