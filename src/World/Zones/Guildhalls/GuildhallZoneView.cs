/*
 * Scene component for a guildhall mesh that exposes inspector settings with the same names as
 * those on GuildhallModel and owns the floating data label. Awake clamps StartingCapacity to
 * MaxCapacity and spawns the label prefab from Resources as a hidden child. SetMeshComplete later
 * pushes that label beyond the mesh along local z. SetShine toggles a shader property, and
 * GetWorldPosition reads the transform cached in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using Inventory.Guildians;

namespace World.Zones.Guildhalls
{
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    public class GuildhallZoneView : MonoBehaviour
    {
        public const float GUILDHALL_UI_Y_POSITION = 3f;
        public const float GUILDHALL_UI_X_SCALE = -1f;
        public const float GUILDHALL_UI_X_ROTATION = -90f;
        private const string SHADER_SHINE_PROP = "_Shine";

        public MeshRenderer MeshRenderer
        {
            get
            {
                if (meshRenderer == null)
                {
                    meshRenderer = GetComponent<MeshRenderer>();
                }
                return meshRenderer;
            }
        }

        public MeshFilter MeshFilter
        {
            get
            {
                if (meshFilter == null)
                {
                    meshFilter = GetComponent<MeshFilter>();
                }
                return meshFilter;
            }
        }

        [HideInInspector] public GuildhallZoneDataView GuildhallZoneDataView;
        [Header("")]
        public Button GuildhallUIButton;

        [Range(1, 100)] public int MaxCapacity = 100;
        [Range(1, 100)] public int StartingCapacity = 1;
        public double CapacityInitialCost = 1;
        public double CapacityIncreaseCostPerLevel = 1;
        [Range(1, 100)] public int MinSpawnTurns = 2;
        [Range(1, 100)] public int InitialSpawnTurns = 2;
        public double SpawnTimeInitialCost = 1;
        public double SpawnTimeIncreaseCostPerLevel = 1;
        public int GildingUnlockCost = 1000;
        [Range(0.1f, 1)] public float GildedMaxCapacityRatio = 0.5f;
        public GuildianType[] RestrictedGuildianTypes = new GuildianType[0];

        [HideInInspector] public GuildianType GuildianType = GuildianType.All;

        private MeshRenderer meshRenderer;
        private MeshFilter meshFilter;
        private Transform transformRef;

        private void Awake()
        {
            transformRef = transform;

            if (StartingCapacity > MaxCapacity)
                StartingCapacity = MaxCapacity;

            GuildhallZoneDataView prefab = Resources.Load<GuildhallZoneDataView>(GuildhallModel.RESOURCE_PATH + "prefabs/GuildhallNodeDataView");
            // The label is instantiated under this transform, and the next assignments set its
            // local pose: -90 degrees about X, mirrored on X, and raised 3 units on Y.
            GuildhallZoneDataView = Instantiate(prefab, transform, false);
            GuildhallZoneDataView.transform.localRotation = Quaternion.Euler(GUILDHALL_UI_X_ROTATION, 0, 0);
            GuildhallZoneDataView.transform.localScale = new Vector3(GUILDHALL_UI_X_SCALE, 1, 1);
            GuildhallZoneDataView.transform.localPosition = new Vector3(0, GUILDHALL_UI_Y_POSITION, 0);
            // The label starts hidden and stays inactive until something else activates it.
            GuildhallZoneDataView.gameObject.SetActive(false);
        }

        public void SetMeshComplete()
        {
            if (GuildhallZoneDataView != null)
            {
                // Only z is recomputed, and x and y keep their Awake values: with bounds extents.z
                // 2 and a label height of 1.5, z becomes 3.5.
                Vector3 temp = GuildhallZoneDataView.transform.localPosition;
                temp.z = 0;

                // Renderer bounds reflect the mesh that is currently assigned, so call this after
                // the mesh is set.
                temp.z += MeshRenderer.bounds.extents.z;
                temp.z += GuildhallZoneDataView.transform.GetComponent<RectTransform>().sizeDelta.y;

                GuildhallZoneDataView.transform.localPosition = temp;
            }
        }

        public void SetShine(bool shining)
        {
            // Reading material gives this renderer its own material instance, so the shine change
            // affects only this guildhall; shining sets the property to 1 and otherwise to 0.
            if (MeshRenderer.material == null)
                return;
            
            MeshRenderer.material.SetFloat(SHADER_SHINE_PROP, !shining ? 0 : 1);
        }

        public Vector3 GetWorldPosition()
        {
            // transformRef is assigned in Awake, so this works only after Awake has run.
            return transformRef.position;
        }
    }
}
