/*
 * Displays one chest stack in the chest inventory. It parents the chest mesh under its mesh
 * container, shows the stack's name and count, and turns its two buttons into a click event that
 * carries how many chests to open. Each time the view is enabled, and again when it is made
 * interactable, the mesh drops from a fixed height onto its resting spot. The buttons stay
 * non-interactable until that drop tween finishes, which re-enables them and raises DropCompleted.
 * IsActive gates both the drop and whether the multi-open button may be shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Inventory;
using Inventory.Chests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChestInventory
{
    public class ChestInventoryView : MonoBehaviour
    {
        /// <summary>
        /// Raised when a drop tween completes, after both buttons have been made interactable
        /// again.
        /// </summary>
        public event Action<ChestInventoryView> DropCompleted;
        /// <summary>
        /// The int is how many chests to open: 1 from the single button, numMultiOpen from the
        /// multi button.
        /// </summary>
        public event Action<ChestInventoryView, int> ChestInventoryViewClicked;

        public TextMeshProUGUI NameText;
        public Button OpenSingleButton;
        public Button OpenMultipleButton;

        [SerializeField]
        private TextMeshProUGUI CountText;
        [SerializeField]
        private Transform MeshContainer;
        [SerializeField]
        private int numMultiOpen = 10;

        [HideInInspector]
        public ChestView CurrentChestView;
        [HideInInspector]
        public string ID;
        [HideInInspector]
        public bool IsActive = true;
        /// <summary>
        /// Resting local position captured at the start of each drop; the tween moves the mesh back
        /// to it.
        /// </summary>
        private Vector3 dropTweenDestination;
        private Tweener dropTween;

        private const float DROP_FIRST_TIME_RANDOM_DELAY_MAX_SEC = 0.5f;
        private const float DROP_TWEEN_Y = 40f;
        private const float DROP_TWEEN_TIME_SEC = 0.5f;

        private void Awake ()
        {
            OpenSingleButton.onClick.AddListener(onOpenSingleClicked);
            OpenMultipleButton.onClick.AddListener(onOpenMultipleClicked);
        }

        /// <summary>
        /// The chest view keeps its local coordinates rather than its world position when
        /// reparented, so its resting spot is relative to MeshContainer.
        /// </summary>
        public void Init (ChestView chestView, string ID, string name, int count)
        {
            CurrentChestView = chestView;
            CurrentChestView.transform.SetParent(MeshContainer, false);

            this.ID = ID;
            NameText.text = name;
            SetCountText(count);
        }

        /// <summary>
        /// Sets the count text and display
        /// </summary>
        /// <param name="count">Count.</param>
        public void SetCountText (int count)
        {
            CountText.text = count.ToString();
            OpenMultipleButton.gameObject.SetActive(IsActive && count >= numMultiOpen);
        }

        private void OnDestroy ()
        {
            // Dropping all subscribers lets their handlers, and the objects that own them, be
            // released along with this view.
            DropCompleted = null;
            ChestInventoryViewClicked = null;
        }

        private void OnEnable ()
        {
            // A random delay of 0 to 0.5 seconds staggers the drops of several views that are
            // enabled together.
            StartCoroutine(doDropTweenAfterDelay(UnityEngine.Random.Range(0f, DROP_FIRST_TIME_RANDOM_DELAY_MAX_SEC)));
        }

        /// <summary>
        /// Plays the drop animation. First kills any existing tween.
        /// </summary>
        public void PlayDropAnimation ()
        {
            if (dropTween != null && dropTween.IsActive())
            {
                dropTween.Kill();
                dropTween = null;
                // A killed tween leaves the mesh mid-fall; snapping it back to the old destination
                // first makes playDropTweenImmediate capture the true resting spot instead of a
                // mid-air one.
                this.CurrentChestView.transform.localPosition = this.dropTweenDestination;
            }

            playDropTweenImmediate();
        }

        /// <summary>
        /// Do with delay to make it a bit easier on the hardware
        /// </summary>
        /// <returns>The drop tween after delay.</returns>
        private IEnumerator doDropTweenAfterDelay (float delaySec = 0f)
        {
            // The buttons are locked for the whole wait, not only during the tween;
            // onDropCompleted unlocks them.
            this.OpenSingleButton.interactable = false;
            this.OpenMultipleButton.interactable = false;

            yield return new WaitForSeconds(delaySec);

            playDropTweenImmediate();
        }

        /// <summary>
        /// Does the drop tween
        /// </summary>
        private void playDropTweenImmediate ()
        {
            // Does nothing while inactive or before Init has set a chest view.
            if (IsActive && CurrentChestView != null)
            {
                //disable the buttons until the tween is done
                this.OpenSingleButton.interactable = false;
                this.OpenMultipleButton.interactable = false;

                this.CurrentChestView.gameObject.SetActive(true);

                //tween stack mesh to transform
                this.dropTweenDestination = this.CurrentChestView.transform.localPosition;
                // Raises the mesh to local y = 40 and keeps x and z, so it falls straight down;
                // for example, a resting spot of (1, 0, 2) starts the fall at (1, 40, 2).
                this.CurrentChestView.transform.localPosition = new Vector3(this.dropTweenDestination.x, DROP_TWEEN_Y, this.dropTweenDestination.z);

                this.dropTween = this.CurrentChestView.transform.DOLocalMove(this.dropTweenDestination, DROP_TWEEN_TIME_SEC);
                // InCubic starts slowly and speeds up, like a fall.
                this.dropTween.SetEase(Ease.InCubic);
                this.dropTween.OnComplete(onDropCompleted);
            }
        }

        private void onDropCompleted ()
        {
            this.OpenSingleButton.interactable = true;
            this.OpenMultipleButton.interactable = true;

            if (this.DropCompleted != null)
            {
                this.DropCompleted(this);
            }
        }

        /// <summary>
        /// Sets the view interactable in the scene.
        /// </summary>
        /// <param name="interactable">If set to <c>true</c> interactable.</param>
        public void SetInteractable (bool interactable)
        {
            // Skipping an unchanged state avoids replaying the drop or toggling the objects again.
            if (interactable == IsActive)
            {
                return;
            }

            IsActive = interactable;

            this.CurrentChestView.gameObject.SetActive(interactable);
            this.OpenSingleButton.gameObject.SetActive(interactable);
            // The count is read back from the text written by SetCountText, so that text must hold
            // a plain integer.
            this.OpenMultipleButton.gameObject.SetActive(interactable && int.Parse(CountText.text) >= numMultiOpen);

            if (interactable)
            {
                // Becoming interactable replays the drop, and the drop's completion then
                // re-enables the buttons.
                playDropTweenImmediate();
            }
        }

        private void onOpenSingleClicked ()
        {
            if (this.ChestInventoryViewClicked != null)
            {
                this.ChestInventoryViewClicked(this, 1);
            }
        }

        private void onOpenMultipleClicked ()
        {
            if (this.ChestInventoryViewClicked != null)
            {
                this.ChestInventoryViewClicked(this, numMultiOpen);
            }
        }
    }
}
