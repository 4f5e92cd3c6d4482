/*
 * Replaces a city view's mesh and material with the shared ones from a prefab chosen by the view's
 * CityViewSize, loaded from Resources. If the prefab is missing, a warning is logged and the view
 * is left unchanged.
 */
using World.Zones.Cities;

namespace World.Commands
{
    public class SetCityMeshCMD
    {
        private CityZoneView cityZoneView;

        private const string CITY_MESH_PREFIX = "City_";

        #region Init

        public SetCityMeshCMD(CityZoneView cityZoneView)
        {
            this.cityZoneView = cityZoneView;
        }

        #endregion

        #region Public

        public void Execute()
        {
            // A size printing as S gives the path "Cities/fbx/City_S_fbx".
            string cityMeshResourcePath = "Cities/fbx/" + CITY_MESH_PREFIX + cityZoneView.CityViewSize + "_fbx";
            UnityEngine.MeshRenderer cityMeshRenderer = UnityEngine.Resources.Load<UnityEngine.MeshRenderer>(cityMeshResourcePath);
            if (cityMeshRenderer == null)
            {
                UnityEngine.Debug.LogWarning("Couldn't find city mesh at path: " + cityMeshResourcePath + ". Ignoring.");
                return;
            }

            UnityEngine.MeshFilter cityMeshFilter = cityMeshRenderer.gameObject.GetComponent<UnityEngine.MeshFilter>();
            
            // Shared assets are assigned here, so no per-view copies are made.
            cityZoneView.MeshFilter.sharedMesh = cityMeshFilter.sharedMesh;
            cityZoneView.MeshRenderer.sharedMaterial = cityMeshRenderer.sharedMaterial;
        }

        #endregion
    }
}
