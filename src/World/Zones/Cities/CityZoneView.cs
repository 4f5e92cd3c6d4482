/*
 * Scene view of a city. It holds the guildhall and quest node views, a size setting and the city
 * button. It lazily finds, or creates, direct children named "MeshView" and "Guildhalls" to serve
 * as the mesh and guildhall containers, and it caches the mesh filter and renderer from the mesh
 * container on first access. Awake requires the parent Canvas to have an event camera and caches
 * the transform for GetWorldPosition.
 */
using System;
using UnityEngine;
using World.Zones.Guildhalls;
using World.Zones.Quests;
using UI.Commands;
using UnityEngine.UI;

namespace World.Zones.Cities
{
    public class CityZoneView : MonoBehaviour
    {
        public const string GUILD_HALLS_CONTAINER_NAME = "Guildhalls";
        public const string MESH_TRANSFORM_NAME = "MeshView";

        [HideInInspector]
        public GuildhallZoneView[] GuildhallZoneViews = new GuildhallZoneView[0];

        [Header("Quests")]
        public QuestNodeZoneView[] QuestNodeZoneViews = new QuestNodeZoneView[0];
        public CityViewSize CityViewSize;

        [Header("")]
        public Button CityUIButton;

        public GameObject MeshContainerGameObject
        {
            get
            {
                // Searches direct children by exact name and caches the first match. A child
                // created here is parented without keeping world position, so it sits at the
                // view's local origin.
                if (meshContainerGameObject == null)
                {
                    for (int i = 0; i < transform.childCount; i++)
                    {
                        if (transform.GetChild(i).name == MESH_TRANSFORM_NAME)
                        {
                            meshContainerGameObject = transform.GetChild(i).gameObject;
                            return meshContainerGameObject;
                        }
                    }

                    // If not found, create one.
                    meshContainerGameObject = new GameObject(MESH_TRANSFORM_NAME);
                    meshContainerGameObject.transform.SetParent(transform, false);
                }

                return meshContainerGameObject;
            }
        }

        public MeshFilter MeshFilter
        {
            get
            {
                // GetComponent returns null when the mesh container has no MeshFilter, as with a
                // freshly created container. The null check then repeats the lookup on every later
                // access until the component exists.
                if (meshFilter == null)
                {
                    meshFilter = MeshContainerGameObject.GetComponent<MeshFilter>();
                }

                return meshFilter;
            }
        }

        public MeshRenderer MeshRenderer
        {
            get
            {
                if (meshRenderer == null)
                {
                    meshRenderer = MeshContainerGameObject.GetComponent<MeshRenderer>();
                }

                return meshRenderer;
            }
        }

        public Transform GuildHallsContainer
        {
            get
            {
                if (guildHallsContainer == null)
                {
                    // Same find-or-create pattern as the mesh container, keyed by "Guildhalls".
                    for (int i = 0; i < transform.childCount; i++)
                    {
                        if (transform.GetChild(i).name == GUILD_HALLS_CONTAINER_NAME)
                        {
                            guildHallsContainer = transform.GetChild(i);
                            return guildHallsContainer;
                        }
                    }

                    // If not found, create one.
                    GameObject guildHallsContainerGameObject = new GameObject(GUILD_HALLS_CONTAINER_NAME);
                    guildHallsContainerGameObject.transform.SetParent(transform, false);

                    guildHallsContainer = guildHallsContainerGameObject.transform;
                }

                return guildHallsContainer;
            }
        }

        private GameObject meshContainerGameObject;
        private MeshFilter meshFilter;
        private MeshRenderer meshRenderer;
        private Transform guildHallsContainer;
        private Transform transformRef;

        private void Awake()
        {
            // Throws during Awake when the enclosing Canvas has no event camera, so a
            // misconfigured view fails immediately.
            if (GetComponentInParent<Canvas>().worldCamera == null)
            {
                throw new Exception("CityZoneView parent Canvas must have an Event Camera specified.");
            }

            // GetWorldPosition reads this cached transform, so it works only after Awake has run.
            transformRef = transform;
        }

        public Vector3 GetWorldPosition()
        {
            return transformRef.position;
        }
    }
}
