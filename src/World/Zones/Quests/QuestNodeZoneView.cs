/*
 * Displays a quest node in a zone scene. Awake requires the parent Canvas to have a world camera.
 * It then creates a hidden, tilted QuestNodeDataView from a Resources prefab as a child, caches
 * the transform and clears the mesh, so MeshRenderer and MeshFilter must already be assigned when
 * Awake runs. SetViewElements applies a shared material and mesh and places the data view below
 * the mesh, and ClearMesh undoes that. The particle methods play completion and ability effects.
 */
using System;
using Inventory.Cards.Guildians.Abilities;
using Inventory.Guildians;
using System.Collections.Generic;
using TouchToMoveCam;
using UnityEngine;

namespace World.Zones.Quests {

    public class QuestNodeZoneView : MonoBehaviour {

        #region Constants
        
        /// <summary>
        /// Local z offset, extra downward y offset and x tilt used to place the data view.
        /// </summary>
        public const float QUEST_UI_Z_POSITION = -2f;
        public const float QUEST_UI_Y_POSITION = -8f;
        public const float QUEST_UI_LOCAL_ROTATION_X = -90f;
        
        #endregion

        public QuestModel[] AvailableQuests;
        public QuestNodePrerequisite[] QuestNodePrerequisites;

        public TouchToMoveCameraButton QuestNodeUIButton;

        [HideInInspector]
        public QuestNodeDataView QuestNodeDataView;

        [HideInInspector]
        public MeshRenderer MeshRenderer;
        [HideInInspector]
        public MeshFilter MeshFilter;

        [HideInInspector]
        public ParticleSystem CompletionParticles;
        [HideInInspector]
        public int CompletionParticleEmissionAmount = 5;
        
        [HideInInspector]
        public Dictionary<GuildianAbilityType, ParticleSystem> AbilityTypeToParticles;

        public string AppliedMeshRendererName { get; private set; }

        /// <summary>
        /// Position among the parent's children, for example 2 for the third child; -1 when there
        /// is no parent.
        /// </summary>
        public int ZoneBasedIndex {
            get { return transform.parent != null ? transform.GetSiblingIndex() : -1; }
        }
        
        /// <summary>
        /// Set in Awake; GetWorldPosition relies on it, so it is unusable before Awake runs.
        /// </summary>
        private Transform transformRef;

        #region Mono

        private void Awake() {
            var zoomCamera = GetComponentInParent<Canvas>().worldCamera;

            if (zoomCamera == null) {
                throw new Exception("QuestNodes parent Canvas must have an Event Camera specified.");
            }
            
            var dataViewPrefab = Resources.Load<QuestNodeDataView>("Quests/prefabs/QuestNodeDataView/QuestNodeDataView");
            // worldPositionStays false keeps the prefab's local position, rotation and scale
            // relative to this node.
            QuestNodeDataView = Instantiate(dataViewPrefab, transform, false);
            QuestNodeDataView.transform.Rotate(new Vector3(QUEST_UI_LOCAL_ROTATION_X, 0f, 0f));
            QuestNodeDataView.gameObject.SetActive(false);

            transformRef = transform;

            ClearMesh();
        }

        #endregion

        public void EmitCompletionParticles() {
            CompletionParticles.gameObject.SetActive(true);
            CompletionParticles.Emit(CompletionParticleEmissionAmount);
        }

        public void PlayAbilityEffect(GuildianAbilityType guildianAbilityType, int particleCount) {
            // The dictionary indexer throws KeyNotFoundException for an ability type with no
            // entry.
            AbilityTypeToParticles[guildianAbilityType].Emit(particleCount);
        }

        public void SetViewElements(Material sharedMaterial, Mesh sharedMesh, string appliedMeshRendererName) {
            MeshRenderer.sharedMaterial = sharedMaterial;
            MeshFilter.sharedMesh = sharedMesh;

            AppliedMeshRendererName = appliedMeshRendererName;

            if (QuestNodeDataView != null) {
                var pos = Vector3.zero;
                pos.z = QUEST_UI_Z_POSITION;
                // Uses the renderer's world-space bounds; with extents.z of 3 the view sits at
                // local (0, -11, -2).
                pos.y -= MeshRenderer.bounds.extents.z;
                pos.y += QUEST_UI_Y_POSITION;

                QuestNodeDataView.transform.localPosition = pos;
            }
        }

        /// <summary>
        /// Unity calls Reset in the editor when the component is added or reset; this one does
        /// nothing.
        /// </summary>
        public void Reset() {
        }

        public Vector3 GetWorldPosition() {
            return transformRef.position;
        }

        public void ClearMesh() {
            // Only the shared references are dropped; the material and mesh assets themselves are
            // not destroyed.
            MeshRenderer.sharedMaterial = null;
            MeshFilter.sharedMesh = null;

            AppliedMeshRendererName = null;
        }

    }

}
