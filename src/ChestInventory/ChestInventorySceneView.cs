/*
 * Scene-side holder for the chest inventory. Its public fields expose the scene objects that the
 * controller and command code drive. The class itself manages ChestInventoryView instances cloned
 * from a hidden child template and laid out in ChestGroupGridLayout, and it finds and removes them
 * by chest item ID. It captures the melting pit door and lava positions one frame after start so
 * ResetPit can put them back, picks the camera start pose by chest count, and destroys its views
 * when it is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Inventory.Chests;
using TMPro;

namespace ChestInventory
{
    public class ChestInventorySceneView : MonoBehaviour
    {
        public const string RENDER_LAYER = "ChestInventory";
        /// <summary>
        /// Above this many unique chests the multi-row camera start is used: 5 picks the single-row
        /// start, 6 the multi-row one.
        /// </summary>
        public const int CHESTS_PER_ROW = 5;
        public const float ADDITIONAL_CHESTS_SPAWN_RADIUS = 3.5f;

        public GridLayoutGroup ChestGroupGridLayout;
        public Transform ChestJumpTweenDestination;
        public Transform AdditionalChestsSpawn;
        public Camera ChestInventoryCamera;
        public ParticleSystem ChestExplosionParticleSystem;
        public Transform[] CameraJumpTweenDestinations;
        public Transform RewardsRevealedDestination;
        public Transform ChestMeltingCamDestination;
        public Transform ChestMeltingLanding;
        public RewardsGridView RewardsGridView;
        public Button CloseSceneButton;
        public Button ClickAnywhereExitButton;
        public Melting.MeltChestsUIView MeltChestsUIView;
        public RectTransform NavButtonsContainer;
        public RectTransform GemsCountContainer;
        public Button MeltChestsButton;
        public Transform RightMeltingPitDoor;
        public Transform LeftMeltingPitDoor;
        public Transform Lava;
        public ParticleSystem MeltParticles;
        public TextMeshProUGUI GemCountText;
        public Button MeltingCompletedButton;
        public TextMeshProUGUI MeltedGemsReceivedText;

        [SerializeField]
        private Transform CameraJumpTweenStart;
        [SerializeField]
        private Transform CameraJumpTweenStartMultiRow;

        [HideInInspector]
        public Transform PreviousCameraStart;

        /// <summary>
        /// Views created by AddChestInventoryView; the template is not in this list.
        /// </summary>
        private List<ChestInventoryView> chestInventoryViews = new List<ChestInventoryView>();
        private ChestInventoryView chestInventoryViewReference;

        private Vector3 leftPitDoorStartingPos;
        private Vector3 rightPitDoorStartingPos;
        private Vector3 lavaStartingPos;

        private void Awake()
        {
            // The first ChestInventoryView among the children becomes the template and is hidden,
            // so only clones appear in the grid.
            chestInventoryViewReference = GetComponentInChildren<ChestInventoryView>();
            chestInventoryViewReference.gameObject.SetActive(false);

            // These start hidden and are switched on later by the controller or by commands.
            ChestExplosionParticleSystem.gameObject.SetActive(false);
            MeltChestsUIView.gameObject.SetActive(false);
            MeltingCompletedButton.gameObject.SetActive(false);
            ClickAnywhereExitButton.gameObject.SetActive(false);
        }

        private System.Collections.IEnumerator Start()
        {
            // The starting positions are captured one frame in; until then the fields are zero
            // vectors, which is what ResetPit would apply if called earlier.
            yield return null;

            leftPitDoorStartingPos = LeftMeltingPitDoor.position;
            rightPitDoorStartingPos = RightMeltingPitDoor.position;
            lavaStartingPos = Lava.position;
        }

        public void ResetPit()
        {
            LeftMeltingPitDoor.position = leftPitDoorStartingPos;
            RightMeltingPitDoor.position = rightPitDoorStartingPos;
            Lava.position = lavaStartingPos;
        }

        public Transform GetCameraJumpStartTrans(int numUniqueChests)
        {
            // The choice is also stored in PreviousCameraStart, so the chosen pose can be read
            // again later.
            PreviousCameraStart = (numUniqueChests <= CHESTS_PER_ROW) ? CameraJumpTweenStart : CameraJumpTweenStartMultiRow;
            return PreviousCameraStart;
        }

        public ChestInventoryView AddChestInventoryView(ChestView chestView, ChestItemModel chestItemModel)
        {
            // Cloned from the hidden template and activated; SetParent with false keeps the
            // template's local layout inside the grid.
            ChestInventoryView newChestInventoryView = Instantiate(chestInventoryViewReference);
            newChestInventoryView.Init(chestView, chestItemModel.ID, chestItemModel.Name, chestItemModel.StackedCount);
            newChestInventoryView.gameObject.SetActive(true);

            newChestInventoryView.transform.SetParent(ChestGroupGridLayout.transform, false);

            chestInventoryViews.Add(newChestInventoryView);

            return newChestInventoryView;
        }

        public void SetAllButtonsInteractable(bool interactable)
        {
            // Only active views are touched, so views switched off for an emptied stack keep their
            // buttons as they are.
            for (int i = 0; i < chestInventoryViews.Count; i++)
            {
                if (chestInventoryViews[i].IsActive)
                {
                    chestInventoryViews[i].OpenSingleButton.interactable = interactable;
                    chestInventoryViews[i].OpenMultipleButton.interactable = interactable;
                }
            }
        }

        public void RemoveAndDestroyChestInventoryView(string chestItemID)
        {
            for (int i = 0; i < chestInventoryViews.Count; i++)
            {
                // Removes the first view with a matching ID and stops; an unknown ID changes
                // nothing.
                if (chestInventoryViews[i].ID == chestItemID)
                {
                    Destroy(chestInventoryViews[i].gameObject);
                    chestInventoryViews.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Destroys every view still listed when the scene view itself goes away.
        /// </summary>
        private void OnDestroy()
        {
            for (int i = 0; i < chestInventoryViews.Count; i++)
            {
                Destroy(chestInventoryViews[i].gameObject);
            }

            chestInventoryViews.Clear();
        }

        public ChestInventoryView GetChestInventoryViewByID(string chestItemID)
        {
            for (int i = 0; i < chestInventoryViews.Count; i++)
            {
                if (chestInventoryViews[i].ID == chestItemID)
                {
                    return chestInventoryViews[i];
                }
            }

            // Returns null when no view has that ID.
            return null;
        }
    }
}
