/*
 * Runs the melt of one chest stack. It locks the inventory UI, flies the camera to the melting
 * pit, asks the vault service to melt the stack and waits for the reply. On success it credits the
 * gems and removes the item and its inventory view, then chains tweens through callbacks: the pit
 * doors open, the chest jumps in and sinks, the lava rises and a gems dialog appears. Clicking the
 * dialog closes the doors and returns the camera. On failure it only restores interaction and
 * returns the camera. onCompleteHandler runs once the camera is back, and only after a successful
 * melt.
 */
using System;
using System.Collections.Generic;
using Currency;
using DG.Tweening;
using Inventory;
using Inventory.Chests;
using Net.Services;
using Net.Services.Inventory;
using Player;
using Sounds;
using UnityEngine;
using UnityEngine.UI;
using DIFramework;

namespace ChestInventory.Commands
{
    public class MeltChestsStackCMD
    {
        /// <summary>
        /// DOLookAt aims at a point, so aiming at a point 9999 units along the marker's forward
        /// axis leaves the camera facing along that axis.
        /// </summary>
        private const float FWD_VECT_EXTENSION = 9999f;//just has to be big enough to keep camera rotating correctly
        private const float TO_MELTING_TWEEN_SEC = 0.6f;
        private const float FROM_MELTING_TWEEN_SEC = 0.4f;
        private const float MELTING_DELAY_SEC = 0.8f;
        private const float MELTING_PIT_DOOR_X_TRANSLATE = 6f;
        private const float MELTING_PIT_DOOR_SEC = 0.2f;
        private const float LOWER_LAVA_DELAY_SEC = 0.3f;
        private const float LOWER_LAVA_TWEEN_SEC = 1f;
        private const float LAVA_Y_TRANSLATION = 1f;
        private const int MELT_PARTICLES_COUNT = 400;
        private const float CLOSE_DOORS_DELAY_SEC = 0.4f;
        private const float RETURN_CAMERA_DELAY_SEC = 0.3f;
        private const float JUMP_CHEST_DELAY_SEC = 0.1f;
        private const float JUMP_CHEST_TWEEN_TIME_SEC = 0.4f;
        private const float JUMP_CHEST_HEIGHT = 7f;
        private const float CHEST_SINK_SEC = 0.4f;
        private const float CHEST_SINK_Y_DISTANCE = 4f;
        private const float GEMS_RECEIVED_DIALOG_TWEEN_SEC = 0.4f;
        private const string MELTING_COMPLETED_GEMS_PREFIX = "You received ";

        private ChestItemModel chestItemModel;
        private Dictionary<string, ChestInventoryView> chestIDToInventoryView;
        private ChestInventoryView chestInventoryView;
        private ChestInventorySceneView chestInventorySceneView;
        private Action<ChestItemModel> onCompleteHandler;
        private VaultService vaultService;
        private InventoryModel playerInventoryModel;
        /// <summary>
        /// The raycasters and buttons captured in Execute are the ones that restoreInteraction
        /// switches back on.
        /// </summary>
        private UnityEngine.UI.GraphicRaycaster[] disabledGraphicRaycasters;
        private UnityEngine.UI.Button[] disabledButtons;
        private int numGemsAwarded;
        private ChestView chestView;
        /// <summary>
        /// Set only by the success reply; it decides whether onCompleteHandler runs at the end.
        /// </summary>
        private bool meltSucceeded;

        public MeltChestsStackCMD (ChestItemModel chestItemModel, Dictionary<string, ChestInventoryView> chestIDToInventoryView, ChestInventorySceneView chestInventorySceneView, Action<ChestItemModel> onCompleteHandler)
        {
            this.chestItemModel = chestItemModel;
            this.chestIDToInventoryView = chestIDToInventoryView;
            // The stack must already have a view under its ID, or the dictionary lookup throws.
            this.chestInventoryView = chestIDToInventoryView[chestItemModel.ID];
            this.chestInventorySceneView = chestInventorySceneView;
            this.onCompleteHandler = onCompleteHandler;
            this.vaultService = AppContext.Container.GetRegisteredInstance<VaultService>();
            this.playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
        }

        public void Execute ()
        {
            //hide navigation buttons
            this.chestInventorySceneView.NavButtonsContainer.gameObject.SetActive(false);
            this.chestInventorySceneView.CloseSceneButton.gameObject.SetActive(false);

            //disable interaction
            this.disabledGraphicRaycasters = this.chestInventorySceneView.GetComponentsInChildren<UnityEngine.UI.GraphicRaycaster>();
            for (int i = 0; i < disabledGraphicRaycasters.Length; i++)
            {
                this.disabledGraphicRaycasters[i].enabled = false;
            }

            //hide buttons
            disabledButtons = this.chestInventorySceneView.GetComponentsInChildren<UnityEngine.UI.Button>();
            for (int i = 0; i < disabledButtons.Length; i++)
            {
                this.disabledButtons[i].gameObject.SetActive(false);
            }

            //make sure the melting area has closed lava
            this.chestInventorySceneView.ResetPit();

            //tween to melting area
            this.chestInventorySceneView.ChestInventoryCamera.transform.DOMove(this.chestInventorySceneView.ChestMeltingCamDestination.position, TO_MELTING_TWEEN_SEC).SetEase(Ease.InOutQuad);
            this.chestInventorySceneView.ChestInventoryCamera.transform.DOLookAt(this.chestInventorySceneView.ChestMeltingCamDestination.position + this.chestInventorySceneView.ChestMeltingCamDestination.forward * FWD_VECT_EXTENSION, TO_MELTING_TWEEN_SEC).SetEase(Ease.InOutQuad);

            //remove from server and wait for the response before opening doors and tweening stack
            vaultService.ChestsMeltingFailed += onMeltingServerFailed;
            vaultService.ChestsMelted += onMeltedServerResponseReceived;
            vaultService.MeltChests(this.chestItemModel.ID, this.chestItemModel.InstanceID);
        }

        private void onMeltedServerResponseReceived (int numGems)
        {
            vaultService.ChestsMeltingFailed -= onMeltingServerFailed;
            vaultService.ChestsMelted -= onMeltedServerResponseReceived;

            //set num gems and tween text on end screen
            this.meltSucceeded = true;
            this.numGemsAwarded = numGems;
            // Gems are added locally from the server's count; for example, 500 held plus 25
            // awarded gives 525.
            this.playerInventoryModel.GemsCurrencyAmount += this.numGemsAwarded;
            this.playerInventoryModel.RemoveItem(this.chestItemModel, true);

            //set up chest
            this.chestIDToInventoryView.Remove(this.chestItemModel.ID);
            this.chestView = this.chestInventoryView.CurrentChestView;
            // Keeping the world position when detaching leaves the mesh where it was, and it
            // survives the destruction of its inventory view on the next line.
            this.chestView.transform.SetParent(null, true);//set the transform to world scale
            this.chestInventorySceneView.RemoveAndDestroyChestInventoryView(this.chestItemModel.ID);

            playPostServerResponserAnimations();
        }

        /// <summary>
        /// The inventory, the views and the pit are left untouched; only input and the camera are
        /// restored.
        /// </summary>
        private void onMeltingServerFailed (VaultServiceError vaultServiceError)
        {
            vaultService.ChestsMeltingFailed -= onMeltingServerFailed;
            vaultService.ChestsMelted -= onMeltedServerResponseReceived;

            restoreInteraction();
            returnCameraToStart();
        }

        private void playPostServerResponserAnimations ()
        {
            //open the melting pit doors
            var leftMeltingDoorX = this.chestInventorySceneView.LeftMeltingPitDoor.localPosition.x;
            var rightMeltingDoorX = this.chestInventorySceneView.RightMeltingPitDoor.localPosition.x;
            // The left door slides +6 in local x and the right door -6, each over 0.2 seconds;
            // because they take equally long, only the left door's completion starts the jump.
            this.chestInventorySceneView.LeftMeltingPitDoor.DOLocalMoveX(leftMeltingDoorX + MELTING_PIT_DOOR_X_TRANSLATE, MELTING_PIT_DOOR_SEC).OnComplete(onPitDoorsOpened);
            this.chestInventorySceneView.RightMeltingPitDoor.DOLocalMoveX(rightMeltingDoorX - MELTING_PIT_DOOR_X_TRANSLATE, MELTING_PIT_DOOR_SEC);
            SoundController.PlaySoundClip("Melting Chamber Open");
        }

        private void onPitDoorsOpened ()
        {
            //chest jump into pit
            this.chestView.transform.DOJump(this.chestInventorySceneView.ChestMeltingLanding.position, JUMP_CHEST_HEIGHT, 1, JUMP_CHEST_TWEEN_TIME_SEC).SetEase(Ease.Linear).OnComplete(onChestJumpAnimCompleted).SetDelay(JUMP_CHEST_DELAY_SEC);
            SoundController.PlaySoundClip("Chest Jump Start");
        }

        /// <summary>
        /// Sinking, particles and the lava rise all start together; the lava's 1 unit rise over 1
        /// second is the longest of these, and its completion shows the result.
        /// </summary>
        private void onChestJumpAnimCompleted ()
        {
            //sink into pit, sink to center of ball
            this.chestView.transform.DOLocalMoveY(this.chestView.transform.position.y - CHEST_SINK_Y_DISTANCE, CHEST_SINK_SEC).OnComplete(() => { UnityEngine.Object.Destroy(this.chestView.gameObject); });
            this.chestView.transform.DOScale(Vector3.zero, CHEST_SINK_SEC);
            SoundController.PlaySoundClip("Melting Treasure Chest");

            //particles - targeted rise
            this.chestInventorySceneView.MeltParticles.Stop();
            this.chestInventorySceneView.MeltParticles.Clear();
            this.chestInventorySceneView.MeltParticles.Play();

            //lava rise
            this.chestInventorySceneView.Lava.DOLocalMoveY(this.chestInventorySceneView.Lava.localPosition.y + LAVA_Y_TRANSLATION, LOWER_LAVA_TWEEN_SEC).OnComplete(onLavaMoveCompleted);
        }

        private void onLavaMoveCompleted ()
        {
            // Interaction comes back here, before the dialog appears, so the completion button can
            // be clicked.
            restoreInteraction();
            // The listener is added for each melt and removed by RemoveAllListeners on click, so
            // handlers do not pile up across melts. The text is the prefix, the awarded count and
            // the name of currency code GM; for example, 25 gems gives "You received 25 " followed
            // by that name.
            this.chestInventorySceneView.MeltingCompletedButton.onClick.AddListener(onMeltingCompletedClicked);
            //set gems received text
            this.chestInventorySceneView.MeltedGemsReceivedText.text = MELTING_COMPLETED_GEMS_PREFIX + this.numGemsAwarded.ToString() + " " + Currency.CurrencyConstants.GetCurrencyDataByCode("GM").CurrencyName;

            //tween into receive display
            this.chestInventorySceneView.MeltingCompletedButton.gameObject.SetActive(true);
            // Starting from zero scale lets the OutBounce tween pop the dialog up to full size
            // over 0.4 seconds.
            this.chestInventorySceneView.MeltingCompletedButton.transform.localScale = Vector3.zero;
            this.chestInventorySceneView.MeltingCompletedButton.transform.DOScale(Vector3.one, GEMS_RECEIVED_DIALOG_TWEEN_SEC).SetEase(Ease.OutBounce);
        }

        private void onMeltingCompletedClicked ()
        {
            // RemoveAllListeners also clears any other listener on this button.
            this.chestInventorySceneView.MeltingCompletedButton.onClick.RemoveAllListeners();
            this.chestInventorySceneView.MeltingCompletedButton.gameObject.SetActive(false);

            //close the melting pit doors
            var leftMeltingDoorX = this.chestInventorySceneView.LeftMeltingPitDoor.localPosition.x;
            var rightMeltingDoorX = this.chestInventorySceneView.RightMeltingPitDoor.localPosition.x;
            this.chestInventorySceneView.LeftMeltingPitDoor.transform.DOLocalMoveX(leftMeltingDoorX - MELTING_PIT_DOOR_X_TRANSLATE, MELTING_PIT_DOOR_SEC).SetDelay(CLOSE_DOORS_DELAY_SEC);
            // Both doors move back by 6 after a 0.4 second delay; the right door's completion
            // starts the camera return, which adds its own 0.3 second delay.
            this.chestInventorySceneView.RightMeltingPitDoor.transform.DOLocalMoveX(rightMeltingDoorX + MELTING_PIT_DOOR_X_TRANSLATE, MELTING_PIT_DOOR_SEC).OnComplete(returnCameraToStart).SetDelay(CLOSE_DOORS_DELAY_SEC);
            SoundController.PlaySoundClip("Melting Chamber Close");
        }

        private void returnCameraToStart ()
        {
            // Also used on the failure path, where the camera flies back without the pit ever
            // opening.
            this.chestInventorySceneView.ChestInventoryCamera.transform.DOMove(chestInventorySceneView.PreviousCameraStart.position, FROM_MELTING_TWEEN_SEC).SetEase(Ease.InOutQuad).OnComplete(onCameraReturnedToStart).SetDelay(RETURN_CAMERA_DELAY_SEC);
            this.chestInventorySceneView.ChestInventoryCamera.transform.DOLookAt(chestInventorySceneView.PreviousCameraStart.position + chestInventorySceneView.PreviousCameraStart.forward * FWD_VECT_EXTENSION, FROM_MELTING_TWEEN_SEC).SetEase(Ease.InOutQuad).SetDelay(RETURN_CAMERA_DELAY_SEC);
        }

        private void onCameraReturnedToStart ()
        {
            this.chestInventorySceneView.NavButtonsContainer.gameObject.SetActive(true);
            this.chestInventorySceneView.CloseSceneButton.gameObject.SetActive(true);
            // Skipped after a failed melt, so the caller is told only about stacks that were
            // actually removed.
            if (this.meltSucceeded)
                this.onCompleteHandler(chestItemModel);
        }

        /// <summary>
        /// Restores the users interaction.
        /// </summary>
        private void restoreInteraction ()
        {
            // Called on failure and after the lava rise.
            for (int i = 0; i < disabledGraphicRaycasters.Length; i++)
            {
                this.disabledGraphicRaycasters[i].enabled = true;
            }

            //show buttons
            for (int i = 0; i < disabledButtons.Length; i++)
            {
                // Unity objects destroyed since Execute compare equal to null, so their entries
                // are skipped.
                if (disabledButtons[i] != null)//should be null for some items that are destroyed on vault close
                    this.disabledButtons[i].gameObject.SetActive(true);
            }
        }


    }
}
