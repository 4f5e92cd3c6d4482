/*
 * Holds the scene references and layout constants that the world map controller reads: the aspect
 * range and FOV values feed its camera framing, and the fields link the zone list, details panel,
 * camera, start point and close button.
 */
using UnityEngine;
using UI.WorldMap.ZoneDetails;
using UnityEngine.UI;

namespace UI.WorldMap
{
    public class WorldMapUIView : MonoBehaviour
    {
        public const string VIEW_PREFAB_NAME = "WorldMapUIView2";
        public const float MIN_ASPECT = 1.3333334f;
        public const float MAX_ASPECT = 1.7777778f;
        public const float FOV_RATIO = 1.166666f;
        public const float ZOOMED_OUT_FOV = 60f;
        public const float ZOOMED_IN_FOV = 40f;

        public ZoneListView ZoneListView;
        public ZoneDetailsView ZoneDetailsView;
        public Transform CameraStartDestination;
        public Camera MainCamera;
        public Button CloseMapButton;
    }
}
