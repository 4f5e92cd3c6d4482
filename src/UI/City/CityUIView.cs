/*
 * Holds the city screen's scene references and switches its panels. ShowView activates the screen
 * with the collection panel showing and the upgrade panel hidden, then returns the slot views that
 * GuildhallCollectionView.SetupViews builds for the city.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Tutorial;
using World.Zones.Cities;


namespace UI.City
{
    public class CityUIView : MonoBehaviour
    {
        public const string VIEW_PREFAB_NAME = "CityUIView";
        /// <summary>
        /// Also passed as the render layer name when guildian card views are spawned for this
        /// screen.
        /// </summary>
        public const string RENDER_LAYER = "CityUIView";

        [SerializeField]
        public Button CloseCityUIViewButton;

        public Camera CityUICamera;
        public GuildhallCollectionView GuildhallCollectionView;
        public GuildhallUIUpgradeView GuildhallUIUpgradeView;


        private CanvasScaler canvasScaler;
        public CanvasScaler CanvasScaler
        {
            get
            {
                // Looked up on first access and cached. If no child has a CanvasScaler, the field
                // stays null and the search repeats on every access.
                if (this.canvasScaler == null)
                {
                    this.canvasScaler = this.GetComponentInChildren<CanvasScaler>();
                }
                return this.canvasScaler;
            }
        }

        void OnDisable()
        {
            // Disabling hides both panels, and ShowView sets them again, so each show starts from
            // the collection panel.
            GuildhallCollectionView.gameObject.SetActive(false);
            GuildhallUIUpgradeView.gameObject.SetActive(false);
        }

        public List<GuildhallCardSlotView> ShowView(CityModel cityModel)
        {
            this.gameObject.SetActive(true);
            GuildhallUIUpgradeView.gameObject.SetActive(false);
            GuildhallCollectionView.gameObject.SetActive(true);

            return GuildhallCollectionView.SetupViews(cityModel);
        }

    }
}
