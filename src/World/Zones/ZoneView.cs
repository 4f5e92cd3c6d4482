/*
 * Unity component for a world zone. It swaps the zone's terrain and water materials by prestige
 * difficulty, tints the map camera background from the terrain material's fog color, and finds
 * child city views by name. SetMaterialsByPrestigeDifficulty picks a material pair, steps back one
 * difficulty at a time while either material is missing, and then calls setZoneMaterials and
 * setZoneFog in that order. Awake collects child cameras and creates an EventSystem with a
 * StandaloneInputModule when the scene has none. City views are gathered lazily from all children,
 * inactive ones included, and then cached.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using World.Zones.Cities;
using Prestige;

namespace World.Zones
{
    public class ZoneView : MonoBehaviour
    {
        public string zoneTitle;

        /// <summary>
        /// Hidden from the Inspector because Awake overwrites it with the child cameras it finds;
        /// inactive children are left out.
        /// </summary>
        [HideInInspector]
        public Camera[] zoneCameras;

        public bool IsAutoBuilt;

        CityZoneView[] _cityZoneViews = null;
        public CityZoneView[] CityZoneViews
        {
            get
            {
                // The cache is rebuilt whenever it is null or empty, so a zone with no city views
                // searches its children again on every access.
                if (_cityZoneViews == null || _cityZoneViews.Length == 0)
                {
                    _cityZoneViews = GetComponentsInChildren<CityZoneView>(true);
                }
                return _cityZoneViews;
            }
        }

        [HideInInspector]
        public string ID;

        public int ZeroBasedListingIndex = -1;

        [Header("Prestige PrestigeMultipliersModel")]
        public PrestigeMultipliersModel PrestigeMultipliersModel;

        [Header("Prestige Difficulty Materials")]
        [SerializeField]private Material NormalTerrainMaterial;
        [SerializeField]private Material NormalWaterMaterial;

        [SerializeField]private Material StalwartTerrainMaterial;
        [SerializeField]private Material StalwartWaterMaterial;

        [SerializeField]private Material HardyTerrainMaterial;
        [SerializeField]private Material HardyWaterMaterial;

        [SerializeField]private Material BrawnyTerrainMaterial;
        [SerializeField]private Material BrawnyWaterMaterial;

        [SerializeField]private Material Mighty1TerrainMaterial;
        [SerializeField]private Material Mighty1WaterMaterial;

        [SerializeField]private Material Mighty2TerrainMaterial;
        [SerializeField]private Material Mighty2WaterMaterial;

        public void SetMaterialsByPrestigeDifficulty(PrestigeDifficultyType prestigeDifficultyType)
        {
            Material terrainMaterial = null;
            Material waterMaterial = null;

            // Mighty maps to the Mighty1 pair and Supreme to the Mighty2 pair. A value with no
            // case leaves both materials null, which sends it down the fallback path.
            switch(prestigeDifficultyType)
            {
                case PrestigeDifficultyType.Normal:
                    terrainMaterial = NormalTerrainMaterial;
                    waterMaterial = NormalWaterMaterial;       
                    break;
                case PrestigeDifficultyType.Stalwart:
                    terrainMaterial = StalwartTerrainMaterial;
                    waterMaterial = StalwartWaterMaterial;          
                    break;
                case PrestigeDifficultyType.Hardy:
                    terrainMaterial = HardyTerrainMaterial;
                    waterMaterial = HardyWaterMaterial;          
                    break;
                case PrestigeDifficultyType.Brawny:
                    terrainMaterial = BrawnyTerrainMaterial;
                    waterMaterial = BrawnyWaterMaterial;       
                    break;
                case PrestigeDifficultyType.Mighty:
                    terrainMaterial = Mighty1TerrainMaterial;
                    waterMaterial = Mighty1WaterMaterial;       
                    break;
                case PrestigeDifficultyType.Supreme:
                    terrainMaterial = Mighty2TerrainMaterial;
                    waterMaterial = Mighty2WaterMaterial;           
                    break;
            }

            if(terrainMaterial == null)
            {
                Debug.LogWarning("Zone doesn't have terrain material for difficulty: "+prestigeDifficultyType.ToString()+".");
            }

            if(waterMaterial == null)
            {
                Debug.LogWarning("Zone doesn't have water material for difficulty: "+prestigeDifficultyType.ToString()+".");
            }

            // Example: Hardy with no water material logs, retries Stalwart (the previous
            // underlying enum value), and then Normal if needed. Normal ends the chain with no
            // materials or fog changed.
            if(terrainMaterial == null || waterMaterial == null)
            {
                if(prestigeDifficultyType != PrestigeDifficultyType.Normal)
                {
                    Debug.LogWarning("Attempting to fallback to materials for difficulty: "+(prestigeDifficultyType-1).ToString());
                    SetMaterialsByPrestigeDifficulty(prestigeDifficultyType-1);
                }
                return;
            }
            setZoneMaterials(terrainMaterial,waterMaterial);
            setZoneFog(terrainMaterial);
        }

        /// <summary>
        /// Assigning sharedMaterial sets the material asset itself rather than creating a
        /// per-renderer instance. Inactive children are included, and renderers with no material
        /// are skipped.
        /// </summary>
        void setZoneMaterials(Material terrainMaterial, Material waterMaterial)
        {
            MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>(true);
            foreach(MeshRenderer meshRenderer in meshRenderers)
            {
                if(meshRenderer.sharedMaterial == null)
                {
                    continue;
                }
                // Renderers are chosen by their current shader name. The new materials must keep
                // these shaders, or a later call will no longer find those renderers.
                switch(meshRenderer.sharedMaterial.shader.name)
                {
                    case "Zone Splat Blob Shadows":
                        meshRenderer.sharedMaterial = terrainMaterial;
                        break;
                    case "Zone Water":
                        meshRenderer.sharedMaterial = waterMaterial;
                        break;
                }
            }
        }

        void setZoneFog(Material terrainMaterial)
        {
            // Requires a TouchToMoveCamera in the scene, since its Camera is used directly.
            TouchToMoveCam.TouchToMoveCamera touchToMoveCamera = FindObjectOfType<TouchToMoveCam.TouchToMoveCamera>();
            Camera mapCamera = touchToMoveCamera.Camera;
            mapCamera.clearFlags = CameraClearFlags.SolidColor;
            // The terrain material must define _FogColor; the map camera then clears to that solid
            // color.
            mapCamera.backgroundColor = terrainMaterial.GetColor("_FogColor");
        }

        /// <summary>
        /// Matches on GameObject name, not the ID field. Returns the first match, or logs a warning
        /// and returns null.
        /// </summary>
        public CityZoneView GetCityZoneViewByID(string ID)
        {
            for (int i = 0; i < CityZoneViews.Length; i++)
            {
                if(CityZoneViews[i].name == ID)
                {
                    return CityZoneViews[i];
                }
            }
            Debug.LogWarning("Zone doesn't contain a city named (ID) "+ID);
            return null;
        }

        public bool IsEventZone;
        public int EventEndDay;
        public int EventEndMonth;
        public int EventEndYear;

        public void Awake()
        {
            // Unlike CityZoneViews, this search leaves out inactive child cameras.
            zoneCameras = GetComponentsInChildren<Camera>();

            EventSystem eventSystem = FindObjectOfType<EventSystem>();
            // Without an EventSystem in the scene, UI input events are not dispatched, so one is
            // created on demand.
            if(eventSystem == null)
            {
                GameObject eventSystemGO = new GameObject("EventSystem");
                eventSystemGO.AddComponent<EventSystem>();
                eventSystemGO.AddComponent<StandaloneInputModule>();
            }
        }
    }
}
