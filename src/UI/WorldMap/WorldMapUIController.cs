/*
 * Drives the world map screen: it loads the map data for a world, fills the zone list, unlocks
 * entries for zone keys the player holds or later gains, and tweens the camera toward a zone when
 * its details panel opens. The constructor wires list selection, the close button, inventory
 * additions and the details controller's next, previous, closed, travel and prestige events into
 * the private handlers. SetWorldModel must run before ShowView, which throws otherwise, and it
 * also builds the index lookup that next and previous navigation wrap around. Selecting a zone
 * goes through showDetailsForZone, which updates the details panel, the highlight and the camera
 * in that order; closing the details zooms back out.
 */
using UnityEngine;
using DIFramework;
using Player;
using Inventory;
using Inventory.ZoneKeys;
using System.Collections.Generic;
using System;
using World;
using World.Zones;
using UI.Commands;
using UI.WorldMap.ZoneDetails;
using DG.Tweening;

namespace UI.WorldMap
{
    public class WorldMapUIController : IUIController
    {
        /// <summary>
        /// Length of the camera move; the zoom uses this minus 0.01 s, so it ends just before the
        /// move's completion callback clears both tween references.
        /// </summary>
        private const float CAM_TWEEN_TIME_SEC = 0.5f;
        /// <summary>
        /// Screen point, as fractions of width and height, where a selected zone should land: 62%
        /// across and at mid-height.
        /// </summary>
        private static readonly Vector2 MAP_OFFSET_NORMALIZED = new Vector2(0.62f, 0.5f);

        public event Action<IUIController, bool> RequestFocus;
        public event Action<IUIController> ViewShown;
        public event Action<IUIController> ViewHidden;

        public UnityEngine.UI.GraphicRaycaster[] DisabledZoneCanvasRaycasters;

        private WorldMapUIView worldMapUIView;
        private ZoneDetailsController zoneDetailsController;

        private WorldModel currentWorldModel;
        private WorldMapModel currentWorldMapModel;
        /// <summary>
        /// Lowest and highest zone index in the current world, used as wrap targets when navigation
        /// runs past either end.
        /// </summary>
        private int firstZoneIndex;
        private int lastZoneIndex;
        private ZoneModel selectedZoneModel;
        /// <summary>
        /// Zone lookup by numeric index, rebuilt for each new world; next and previous navigation
        /// rely on it.
        /// </summary>
        private Dictionary<int, ZoneModel> zoneModelByIndex = new Dictionary<int, ZoneModel>();

        private Tween camMovementTween;
        private Tween camZoomTween;
        /// <summary>
        /// Set on the first camera move, so the map-center delta is measured once and reused by
        /// later moves.
        /// </summary>
        private bool mapCenterOffsetCalculated;
        /// <summary>
        /// World-space vector from the map's center to the point under the 62%/50% screen mark; it
        /// is subtracted from zone offsets so a zone lands at that mark rather than at the screen
        /// center.
        /// </summary>
        private Vector3 mapCenterToMapOffsetDelta;
        private float zoomedOutFOV;
        private float zoomedInFOV;
        /// <summary>
        /// Multiplier applied to both FOV constants: 1 at the widest clamped aspect, rising to
        /// FOV_RATIO at the narrowest.
        /// </summary>
        private float fovRatio;

        /// <summary>
        /// Zone of the most recent travel. It stays null until the first travel, which keeps the
        /// close button hidden, and it is passed as is to HideWorldMapUICMD.
        /// </summary>
        private ZoneModel lastTravelledZone;

        private InventoryModel playerInventoryModel;

        public WorldMapUIController(WorldMapUIView worldMapUIView)
        {
            this.worldMapUIView = worldMapUIView;
            // The map starts hidden; IsViewVisible reads this active flag.
            worldMapUIView.gameObject.SetActive(false);
            worldMapUIView.ZoneListView.ZoneSelected += onZoneSelected;
            worldMapUIView.CloseMapButton.onClick.AddListener(closeMap);

            playerInventoryModel = AppContext.Container.GetRegisteredInstance<PlayerModel>().InventoryModel;
            playerInventoryModel.ItemAdded += onItemAdded;

            zoneDetailsController = new ZoneDetailsController(worldMapUIView.ZoneDetailsView);
            zoneDetailsController.GotoNextZone += onGotoNextZone;
            zoneDetailsController.GotoPrevZone += onGotoPrevZone;
            zoneDetailsController.Closed += onZoneDetailsClosed;

            zoneDetailsController.TravelClicked += onTravelClicked;
            zoneDetailsController.PrestigeConfirmed += onPrestigeConfirmed;


            // Sets the zoomed-out FOV on the camera right away, so the camera is framed for this
            // screen before any tween runs.
            calcFOVRatios();
        }
        public bool IsViewVisible
        {
            get { return worldMapUIView.gameObject.activeSelf; }
        }

        public UIViewType UIViewType
        {
            get { return UIViewType.WorldMap; }
        }

        /// <summary>
        /// Only zone key items matter, and any other item is ignored. The key's zone entry is
        /// unlocked at once, so a key picked up while the map exists shows without reloading the
        /// world.
        /// </summary>
        private void onItemAdded(ItemModel itemModel)
        {
            var zoneKeyItemModel = itemModel as ZoneKeyItemModel;
            if (zoneKeyItemModel == null)
                return;

            var listElemForZoneIndex = worldMapUIView.ZoneListView.GetListElemForZoneIndex(zoneKeyItemModel.ZoneIndex);
            listElemForZoneIndex.SetLocked(false);
        }

        /// <summary>
        /// Plays the prestige effect on the selected zone's entry; it reads selectedZoneModel,
        /// which showDetailsForZone sets.
        /// </summary>
        private void onPrestigeConfirmed()
        {
            var listElemForZoneIndex = worldMapUIView.ZoneListView.GetListElemForZoneIndex(selectedZoneModel.GetZoneIndexFromID());
            listElemForZoneIndex.PlayPrestigeParticles();
        }

        /// <summary>
        /// Runs the hide command with the last travelled zone, which is null if the player has not
        /// travelled yet, and then hides the view.
        /// </summary>
        private void closeMap()
        {
            new HideWorldMapUICMD(lastTravelledZone).Execute();
            HideView();
        }

        /// <summary>
        /// Stores the destination before calling closeMap so the hide command receives it, and
        /// reveals the close button.
        /// </summary>
        private void onTravelClicked(ZoneModel zoneModel)
        {
            lastTravelledZone = zoneModel;
            worldMapUIView.CloseMapButton.gameObject.SetActive(true);
            closeMap();
        }

        /// <summary>
        /// Clamps the screen aspect to [MIN_ASPECT, MAX_ASPECT] and maps it to 0 at the widest and
        /// 1 at the narrowest. Both FOV constants are then scaled by a ratio lerped from 1 to
        /// FOV_RATIO. At the widest aspect the ratio is 1, giving 40 zoomed in and 60 zoomed out.
        /// At the narrowest it is 1.166666, giving about 46.7 and 70. Halfway between the two
        /// aspects it is about 1.083, giving about 43.3 and 65. Narrower screens therefore get a
        /// wider view.
        /// </summary>
        private void calcFOVRatios()
        {
            float aspect = (float)Screen.width / (float)Screen.height;
            if (aspect < WorldMapUIView.MIN_ASPECT)
            {
                aspect = WorldMapUIView.MIN_ASPECT;
            }
            if (aspect > WorldMapUIView.MAX_ASPECT)
            {
                aspect = WorldMapUIView.MAX_ASPECT;
            }

            float normalizedAspect = (WorldMapUIView.MAX_ASPECT - aspect) / (WorldMapUIView.MAX_ASPECT - WorldMapUIView.MIN_ASPECT);
            fovRatio = 1f + (WorldMapUIView.FOV_RATIO - 1f) * normalizedAspect;
            zoomedInFOV = WorldMapUIView.ZOOMED_IN_FOV * fovRatio;
            zoomedOutFOV = WorldMapUIView.ZOOMED_OUT_FOV * fovRatio;
            worldMapUIView.MainCamera.fieldOfView = zoomedOutFOV;
        }

        /// <summary>
        /// Reverses the camera move and returns the list to its browse state, with all banners
        /// shown and no highlight.
        /// </summary>
        private void onZoneDetailsClosed()
        {
            zoomOutCamera();
            worldMapUIView.ZoneListView.SetBannersEnabled(true);
            worldMapUIView.ZoneListView.DisableHighlights();
        }
        
        /// <summary>
        /// Steps to the zone with the next index. If that index is absent, the lookup yields null
        /// and navigation wraps to the lowest index. With zones 1 to 5 and zone 5 selected, index 6
        /// is missing, so zone 1 opens.
        /// </summary>
        private void onGotoNextZone()
        {
            var nextZoneIndex = selectedZoneModel.GetZoneIndexFromID() + 1;
            ZoneModel zoneModel = null;
            zoneModelByIndex.TryGetValue(nextZoneIndex, out zoneModel);

            if (zoneModel == null)
            {
                zoneModel = zoneModelByIndex[firstZoneIndex];
            }

            showDetailsForZone(zoneModel);
        }

        /// <summary>
        /// Mirror of onGotoNextZone: with zones 1 to 5 and zone 1 selected, index 0 is missing, so
        /// zone 5 opens.
        /// </summary>
        private void onGotoPrevZone()
        {
            var prevZoneIndex = selectedZoneModel.GetZoneIndexFromID() - 1;
            ZoneModel zoneModel = null;
            zoneModelByIndex.TryGetValue(prevZoneIndex, out zoneModel);

            if (zoneModel == null)
            {
                zoneModel = zoneModelByIndex[lastZoneIndex];
            }

            showDetailsForZone(zoneModel);
        }

        /// <summary>
        /// Passing the current world again does nothing. Otherwise the previous map asset is
        /// destroyed and the index lookup and its bounds are rebuilt. The map asset is then loaded,
        /// and the list is refilled with every entry locked before held zone keys unlock theirs.
        /// </summary>
        public void SetWorldModel(WorldModel worldModel)
        {
            if (worldModel == currentWorldModel)
                return;

            if (currentWorldModel != null)
            {
                UnityEngine.Object.Destroy(currentWorldMapModel);
            }

            zoneModelByIndex.Clear();
            // Sentinels that let the first zone set both bounds; with no zones, both keep these
            // values.
            firstZoneIndex = Int32.MaxValue;
            lastZoneIndex = Int32.MinValue;
            for (int i = 0; i < worldModel.AllZoneModels.Length; i++)
            {
                var zoneIndex = worldModel.AllZoneModels[i].GetZoneIndexFromID();
                // Dictionary.Add throws on a repeated index, so each zone in a world needs a
                // distinct index.
                zoneModelByIndex.Add(zoneIndex, worldModel.AllZoneModels[i]);
                if (zoneIndex < firstZoneIndex)
                {
                    firstZoneIndex = zoneIndex;
                }
                if (zoneIndex > lastZoneIndex)
                {
                    lastZoneIndex = zoneIndex;
                }
            }

            currentWorldMapModel = null;
            currentWorldModel = worldModel;
            // The path embeds the world index, e.g. world index 2 loads World/world_2_map; a
            // missing asset throws.
            string path = "World/" + String.Format("world_{0}_map", worldModel.Index);
            currentWorldMapModel = Resources.Load<WorldMapModel>(path);
            if (currentWorldMapModel == null)
            {
                throw new Exception("Couldn't load WorldMapModel at path: " + path);
            }

            // Every entry starts locked, and the loop below unlocks those for zone keys already in
            // the inventory; keys gained later arrive through onItemAdded.
            worldMapUIView.ZoneListView.SetData(currentWorldMapModel, currentWorldModel, intiallyLocked: true);

            var fetchAllItemsOfType = playerInventoryModel.GetAllItemsOfType<ZoneKeyItemModel>();
            for (int i = 0; i < fetchAllItemsOfType.Count; i++)
            {
                var listElemForZoneIndex = worldMapUIView.ZoneListView.GetListElemForZoneIndex((fetchAllItemsOfType[i] as ZoneKeyItemModel).ZoneIndex);
                listElemForZoneIndex.SetLocked(false);
            }
        }

        private void onZoneSelected(ZoneListElemView zoneListElemView)
        {
            // The element's index becomes a zone ID by prefixing "zone", e.g. index 3 looks up
            // "zone3".
            showDetailsForZone(currentWorldModel.GetZoneModelByID("zone" + zoneListElemView.ZoneIndex));
        }

        /// <summary>
        /// Records the selection first because the next, previous and prestige handlers read it. It
        /// then fills and opens the details panel, highlights the zone's banner and starts the
        /// camera move.
        /// </summary>
        private void showDetailsForZone(ZoneModel zoneModel)
        {
            selectedZoneModel = zoneModel;
            zoneDetailsController.SetZone(selectedZoneModel);
            zoneDetailsController.ShowView();

            var zoneIndexFromID = zoneModel.GetZoneIndexFromID();
            worldMapUIView.ZoneListView.ShowBannerAndHighlightForZoneIndex(zoneIndexFromID);
            moveCameraToZone(zoneIndexFromID);
        }

        /// <summary>
        /// Throws until SetWorldModel has run. Raises ViewShown and then RequestFocus with true,
        /// shows the close button only after a travel has happened, and closes the zone details so
        /// each opening starts on the plain map.
        /// </summary>
        public void ShowView()
        {
            if (currentWorldModel == null)
            {
                throw new Exception("Must specify WorldModel before showing.");
            }

            worldMapUIView.gameObject.SetActive(true);
            if (this.ViewShown != null)
            {
                ViewShown(this);
            }
            if (this.RequestFocus != null)
            {
                RequestFocus(this, true);
            }

            worldMapUIView.CloseMapButton.gameObject.SetActive(lastTravelledZone != null);
            zoneDetailsController.Close();
        }

        /// <summary>
        /// Deactivates the view root and raises ViewHidden.
        /// </summary>
        public void HideView(bool gamePaused = false)
        {
            worldMapUIView.gameObject.SetActive(false);
            if (this.ViewHidden != null)
            {
                ViewHidden(this);
            }
        }

        /// <summary>
        /// Projects the map center to the screen to get its depth, then unprojects the 62%/50%
        /// screen point at that same depth and stores the world-space difference. It uses the
        /// camera's pose at the time of the first zone move.
        /// </summary>
        private void calcMapCenterOffset()
        {
            mapCenterOffsetCalculated = true;
            var mapCenterInScreenSpace = worldMapUIView.MainCamera.WorldToScreenPoint(worldMapUIView.ZoneListView.transform.position);
            var mapOffsetScreenVec3 = new Vector3(Screen.width * MAP_OFFSET_NORMALIZED.x, Screen.height * MAP_OFFSET_NORMALIZED.y, mapCenterInScreenSpace.z);

            {
                var mapOffsetInWorldSpace = worldMapUIView.MainCamera.ScreenToWorldPoint(mapOffsetScreenVec3);
                mapCenterToMapOffsetDelta = mapOffsetInWorldSpace - worldMapUIView.ZoneListView.transform.position;
            }
        }

        private void moveCameraToZone(int zoneIndex)
        {
            // Any running move or zoom is killed first, so two tweens never drive the camera at
            // once.
            if (camMovementTween != null)
            {
                camMovementTween.Kill();
                camMovementTween = null;
            }
            if (camZoomTween != null)
            {
                camZoomTween.Kill();
                camZoomTween = null;
            }

            if (!mapCenterOffsetCalculated)
            {
                calcMapCenterOffset();
            }

            var listElemForZoneIndex = worldMapUIView.ZoneListView.GetListElemForZoneIndex(zoneIndex);
            // With no list entry for the index, the method stops after the old tweens are killed,
            // leaving the camera where it was.
            if (listElemForZoneIndex == null)
                return;

            // Only x and z change, so the camera keeps its starting height. Example: a zone 4
            // units right of the map center, with a delta of 1.5 on x, puts the camera 2.5 units
            // right of its start position.
            var zoneOffsetFromCenter = listElemForZoneIndex.transform.position - worldMapUIView.ZoneListView.transform.position;
            var destination = worldMapUIView.CameraStartDestination.position;
            destination.x += zoneOffsetFromCenter.x - mapCenterToMapOffsetDelta.x;
            destination.z += zoneOffsetFromCenter.z - mapCenterToMapOffsetDelta.z;
            camMovementTween = worldMapUIView.MainCamera.transform.DOMove(destination, CAM_TWEEN_TIME_SEC).
                OnComplete(() => {
                    camMovementTween = null;
                    camZoomTween = null;
                });

            camZoomTween = worldMapUIView.MainCamera.DOFieldOfView(zoomedInFOV, CAM_TWEEN_TIME_SEC - 0.01f);
        }

        /// <summary>
        /// Uses the same kill-then-tween pattern as moveCameraToZone, returning to the start
        /// position and the zoomed-out FOV.
        /// </summary>
        private void zoomOutCamera()
        {
            if (camMovementTween != null)
            {
                camMovementTween.Kill();
                camMovementTween = null;
            }
            if (camZoomTween != null)
            {
                camZoomTween.Kill();
                camZoomTween = null;
            }

            camMovementTween = worldMapUIView.MainCamera.transform.DOMove(worldMapUIView.CameraStartDestination.position, CAM_TWEEN_TIME_SEC).
                OnComplete(() => {
                    camMovementTween = null;
                    camZoomTween = null;
                });
            camZoomTween = worldMapUIView.MainCamera.DOFieldOfView(zoomedOutFOV, CAM_TWEEN_TIME_SEC - 0.01f);
        }
    }
}
