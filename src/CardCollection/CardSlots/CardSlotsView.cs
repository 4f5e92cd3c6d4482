/*
 * Shows or hides the slot group's unlock-condition message and plays a short "slots full" message.
 * The message slides to local Y 0 from its starting spot and then hides itself.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

using CardCollection.CardSlots.SlotGroupStats;

namespace CardCollection.CardSlots
{
    public class CardSlotsView : MonoBehaviour
    {
        /// <summary>
        /// Seconds the full message takes to slide to Y 0.
        /// </summary>
        private const float FULL_MESSAGE_TWEEN_SEC = 4f;

        public CardSlotsListView CardSlotListView;
        public SlotGroupStatsView SlotGroupStatsView;

        [SerializeField]
        private GameObject slotGroupUnlockConditionContainer;
        [SerializeField]
        private TextMeshProUGUI slotGroupUnlockConditionText;
        [SerializeField]
        private GameObject slotsFullMessage;

        /// <summary>
        /// Captured in Start so every ShowSlotFullMessage restarts from the same spot.
        /// </summary>
        private Vector3 slotsFullStartLocalPosition;

        private void Awake()
        {
            this.slotsFullMessage.SetActive(false);
        }

        private void Start()
        {
            this.slotsFullStartLocalPosition = this.slotsFullMessage.transform.localPosition;
        }

        /// <summary>
        /// Null or empty text leaves the previous text in place; only the container's visibility
        /// always follows locked.
        /// </summary>
        public void SetLocked(bool locked, string unlockConditionText = null)
        {
            this.slotGroupUnlockConditionContainer.SetActive(locked);

            if (!string.IsNullOrEmpty(unlockConditionText))
            {
                this.slotGroupUnlockConditionText.text = unlockConditionText;
            }
        }

        public void ShowSlotFullMessage()
        {
            this.slotsFullMessage.transform.localPosition = this.slotsFullStartLocalPosition;
            this.slotsFullMessage.gameObject.SetActive(true);

            // Eases the message to local Y 0 over 4 seconds with OutCubic, then hides it. The null
            // check skips hiding if the object was destroyed before the tween ended.
            this.slotsFullMessage.transform.DOLocalMoveY(0, FULL_MESSAGE_TWEEN_SEC).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                if (this.slotsFullMessage != null)
                {
                    this.slotsFullMessage.SetActive(false);
                }
            });
        }
    }
}
