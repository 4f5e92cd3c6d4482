/*
 * Updates a quest node view to match its model. It sizes the coin particle burst from the current
 * quest's currency output and picks the mesh and material to show. A node without a current quest
 * shows an empty, locked or boss-locked mesh; a node with a quest shows one of the quest's meshes,
 * chosen by Level relative to MaxLevel. A mesh is loaded only when its name differs from the
 * view's AppliedMeshRendererName, and the coin particle prefab is cached in a static field after
 * its first load.
 */
using UnityEngine;
using World.Zones.Quests;

namespace World.Commands
{
    public static class SetQuestNodeMeshAndParticlesSCMD
    {
        private const string COIN_PARICLES_RESOURCE_PATH = "Particles/ZoneCoinParticles";
        /// <summary>
        /// This is the upper bound on CompletionParticleEmissionAmount.
        /// </summary>
        private const int COIN_EMISSION_MAX = 50;
        private static readonly Quaternion PARTICLES_ROTATION = Quaternion.Euler(-180, 0, 0);
        private static ParticleSystem COIN_PARTICLES;
        
        private const string EMPTY_MESH_NAME = "empty";
        private const string LOCKED_MESH_NAME = "locked";
        private const string BOSS_LOCKED_MESH = "locked_boss";
        
        /// <summary>
        /// A ratio of 0.2 gives one particle per five currency; for example, 100 currency gives 20
        /// particles.
        /// </summary>
        private const float CURRENCY_TO_PARTICLE_RATIO = 0.20f;     // Magic percentage
        
        /////////////
        /// Public
        ///
        
        public static void Execute(QuestNodeZoneView questNodeZoneView, QuestNodeModel questNodeModel)
        {
            // This runs before the mesh choice and returns on its own when there is no current
            // quest.
            updateCoinParticles(questNodeZoneView, questNodeModel);

            if (questNodeModel.CurrentQuestModel == null)
            {
                applyEmptyMesh(questNodeZoneView, questNodeModel);
                return;
            }

            applyQuestMesh(questNodeZoneView, questNodeModel.CurrentQuestModel);
        }
        
        ///
        /// Public
        /////////////
        
        private static void updateCoinParticles(QuestNodeZoneView questNodeZoneView, QuestNodeModel questNodeModel)
        {
            if (questNodeModel.CurrentQuestModel == null)
            {
                return;
            }
            
            if (COIN_PARTICLES == null)
            {
                COIN_PARTICLES = Resources.Load<ParticleSystem>(COIN_PARICLES_RESOURCE_PATH);
            }
            // Create particles.
            ParticleSystem particleSystem;
            if (questNodeZoneView.CompletionParticles == null)
            {
                // Created once per view: parented with its local pose, turned by
                // PARTICLES_ROTATION and left inactive. Later calls reuse it.
                particleSystem = GameObject.Instantiate(COIN_PARTICLES);
                questNodeZoneView.CompletionParticles = particleSystem;
                particleSystem.transform.SetParent(questNodeZoneView.transform, false);
                particleSystem.transform.localRotation = PARTICLES_ROTATION;
                
                particleSystem.gameObject.SetActive(false);
            }
            
            // Calculate particle amount.
            int particleAmount = (int)(questNodeModel.CurrentQuestModel.CurrencyOutput * CURRENCY_TO_PARTICLE_RATIO);
            if (particleAmount == 0)
            {
                particleAmount = 1;
            }
            questNodeZoneView.CompletionParticleEmissionAmount = particleAmount > COIN_EMISSION_MAX ? COIN_EMISSION_MAX : particleAmount;
        }

        /// <summary>
        /// Uses "empty" for an unlocked node; otherwise it uses "locked", or "locked_boss" if the
        /// first available quest is a boss. A locked node therefore needs at least one available
        /// quest.
        /// </summary>
        private static void applyEmptyMesh(QuestNodeZoneView questNodeZoneView, QuestNodeModel questNodeModel)
        {
            // Apply QuestNode (Empty Node)
            string emptyQuestNodeMeshResourceName = EMPTY_MESH_NAME;
            if (!questNodeModel.Unlocked)
            {
                emptyQuestNodeMeshResourceName = questNodeModel.AvailableQuestModels[0].QuestType != QuestType.Boss ? LOCKED_MESH_NAME : BOSS_LOCKED_MESH;
            }
            
            // Skips loading when the same mesh is already applied.
            if (questNodeZoneView.AppliedMeshRendererName == emptyQuestNodeMeshResourceName)
            {
                return;
            }
            
            // Empty-node resources carry the "_fbx" suffix, while quest meshes below use their
            // names as given.
            string meshResourcePath = "Quests/fbx/" + emptyQuestNodeMeshResourceName+"_fbx";
            
            GameObject questNodeGameObject = Resources.Load<GameObject>(meshResourcePath);
            Material material = questNodeGameObject.GetComponent<MeshRenderer>().sharedMaterial;
            Mesh mesh = questNodeGameObject.GetComponent<MeshFilter>().sharedMesh;
            questNodeZoneView.SetViewElements(material, mesh, emptyQuestNodeMeshResourceName);
        }
        
        /// <summary>
        /// Picks the mesh at index (count - 1) * Level / MaxLevel, truncated, and applies it unless
        /// its entry is null or its name is already applied.
        /// </summary>
        private static void applyQuestMesh(QuestNodeZoneView questNodeZoneView, QuestModel questModel)
        {
            if (questModel.MeshRendererNames.Length == 0)
            {
                Debug.LogWarning("QuestModel " + questModel.name + " doesn't have any MeshRenderers.");
                return;
            }
            
            // Calculate Mesh
            float currentLevelNormalized = (float)questModel.Level / (float)questModel.MaxLevel;
            // For example, with 4 names, Level 5 of MaxLevel 10 gives 3 * 0.5 = 1.5, so index 1;
            // Level 10 gives index 3; Level 0 gives index 0.
            int relativeMeshLevelIndex = (int)((questModel.MeshRendererNames.Length - 1) * currentLevelNormalized);
            // A null entry leaves whatever mesh the view already has.
            if (questModel.MeshRendererNames[relativeMeshLevelIndex] == null)
            {
                // Ignore nameless mesh, they are just placeholders
                return;
            }
            string meshName = questModel.MeshRendererNames[relativeMeshLevelIndex];
            if (questNodeZoneView.AppliedMeshRendererName == meshName)
            {
                return;
            }
            string meshResourcePath = "Quests/fbx/" + meshName;

            Material material = null;
            Mesh mesh = null;
            // If the load fails, the view still receives a null material and mesh, recorded under
            // the name "missing".
            string meshResourceName = "missing";
            GameObject meshGameObject = Resources.Load<GameObject>(meshResourcePath);
            if (meshGameObject == null)
            {
                Debug.LogWarning("Couldn't load Quest Mesh resource: " + meshResourcePath + ".  Ignoring.");
            }
            else
            {
                material = meshGameObject.GetComponent<MeshRenderer>().sharedMaterial;
                mesh = meshGameObject.GetComponent<MeshFilter>().sharedMesh;
                // The name stored on the view is the loaded asset's own name.
                meshResourceName = meshGameObject.name;
            }
            
            questNodeZoneView.SetViewElements(material, mesh, meshResourceName);
        }
    }
}
