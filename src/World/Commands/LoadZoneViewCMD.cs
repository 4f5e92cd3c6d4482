/*
 * Loads a zone's scene additively and, once the scene arrives, binds its views to the zone's
 * existing controllers. Execute refuses to run while a zone is visible, subscribes to
 * AdditiveSceneLoaded and starts the async load using the zone ID. onZoneSceneLoaded then
 * unsubscribes, finds the ZoneView, and attaches city, guildhall and quest node views by index. It
 * also builds ability particles per quest node, marks the zone visible, shows the zone and HUD UI,
 * may move the camera for a tutorial step, and starts the zone music. The guildian list and the
 * ability materials live in static fields, so they are built once and reused by later loads.
 */
using AppSceneManagement;
using DIFramework;
using System.Collections.Generic;
using Tutorial;
using UI.Commands;
using UnityEngine;
using World.Zones;
using World.Zones.Cities;
using World.Zones.Quests;
using Player;
using Sounds;

namespace World.Commands
{
    public class LoadZoneViewCMD
    {
        /// <summary>
        /// The zone ID is used both as the scene to load and as the key for finding its
        /// ZoneController.
        /// </summary>
        private ZoneModel zoneModel;

        private AppSceneController appSceneController;
        private WorldController worldController;
        private Inventory.CatalogModel catalogModel;
        private CityController cityController;
        private ZoneController zoneController;

        /// <summary>
        /// Passed as the screen-space offset to the tutorial camera focus; (0.5, 0.5) is the screen
        /// center in normalized coordinates.
        /// </summary>
        private readonly Vector2 SCREEN_SPACE_OFFSET_NORMALIZED = new Vector2(0.5f, 0.5f);
        private const float CAMERA_TUTORIAL_HEIGHT = 120f;
        /// <summary>
        /// A very short duration passed to the focus command, so the tutorial framing happens
        /// almost at once.
        /// </summary>
        private const float CAMERA_TUTORIAL_MOVE_TIME = .01f;
        
        #region Ability Resource/Data

        private const string ABILITY_PARTICLE_RESOURCE = "AbilityParticles";
        /// <summary>
        /// Combined with the name above, this gives the prefab path
        /// "Particles/Abilities/AbilityParticles"; the same folder holds one texture per ability
        /// type, named after the enum value.
        /// </summary>
        private const string ABILITY_PARTICLES_RESOURCE_PATH = "Particles/Abilities/";
        /// <summary>
        /// Held per instance and loaded on the first quest node that needs it.
        /// </summary>
        private ParticleSystem abilityParticles;
        
        /// <summary>
        /// Static, so the catalog query runs only on the first quest node of the first load.
        /// </summary>
        private static List<Inventory.ItemModel> ALL_GUILDIANS;
        /// <summary>
        /// Maps each guildian's last ability type to a material carrying that ability's texture;
        /// the map is shared by all instances and all loads.
        /// </summary>
        private static Dictionary<Inventory.Guildians.GuildianAbilityType, Material> ABILITY_MATERIALS;

        #endregion

        #region Init

        public LoadZoneViewCMD(ZoneModel zoneModel)
        {
            this.zoneModel = zoneModel;
            appSceneController = AppContext.Container.GetRegisteredInstance<AppSceneController>();
            worldController = AppContext.Container.GetRegisteredInstance<WorldController>();
            catalogModel = AppContext.Container.GetRegisteredInstance<Inventory.CatalogModel>();
        }

        #endregion

        #region Public
        
        public void Execute()
        {
            // Only one zone can be bound at a time; UnloadZoneViewCMD clears VisibleZoneController
            // so another load can run.
            if (worldController.VisibleZoneController != null)
            {
                throw new System.Exception("A zone is already visible (" + worldController.VisibleZoneController.ID
                    + ").  Must unload first.");
            }
			
            // Subscribing before the load starts ensures the completion event cannot be missed.
            appSceneController.AdditiveSceneLoaded += onZoneSceneLoaded;
            appSceneController.LoadSceneAdditiveAsync(zoneModel.ID);
        }

        #endregion
        
        #region Private
		
        private void onZoneSceneLoaded(AdditiveAppSceneRoot additiveAppSceneRoot)
        {
            // Unsubscribing first means the handler runs once per Execute and is not re-entered by
            // later additive loads of other scenes.
            appSceneController.AdditiveSceneLoaded -= onZoneSceneLoaded;
			
            // Set up zoneView
            ZoneView zoneView = GameObject.FindObjectOfType<ZoneView>();
            if (zoneView == null)
            {
                throw new System.Exception("Zone Scene " + zoneModel.ID + " must contain GameObject with ZoneView Component.");
            }

            zoneView.SetMaterialsByPrestigeDifficulty(zoneModel.PrestigeDifficultyType);

            // Set references.
            zoneController = worldController.GetZoneControllerByID(zoneModel.ID);
            zoneController.zoneView = zoneView;
            // Views are paired with controllers by index, so the scene must list city views,
            // guildhall views and quest node views in the same order as the controllers.
            for (int i = 0; i < zoneController.CityControllers.Count; i++)
            {
                CityController cityController = zoneController.CityControllers[i];

                for (int j = 0; j < cityController.NumGuildhallControllers; j++)
                {
                    // Guildhall views come from the city view looked up by city ID, while the city
                    // view assigned below is taken by position i; both must resolve to the same
                    // view.
                    cityController.GetGuildhallController(j).GuildhallZoneView = zoneView.GetCityZoneViewByID(cityController.ID).GuildhallZoneViews[j];
                }

                cityController.CityZoneView = zoneView.CityZoneViews[i];
                for (int j = 0; j < cityController.NumQuestNodeControllers; j++)
                {
                    QuestNodeController questNodeController = cityController.GetQuestNodeController(j);
                    questNodeController.QuestNodeZoneView = cityController.CityZoneView.QuestNodeZoneViews[j];
                    // Particles are attached before Reset runs on the view.
                    buildAbilityParticlesForQuestNodeZoneView(questNodeController.QuestNodeZoneView);
                    questNodeController.QuestNodeZoneView.Reset();
                }
            }
            
            // Set Visible Zone
            worldController.VisibleZoneController = zoneController;
            
            // Show UI
            new ShowZoneUIViewCMD(zoneController).Execute();

            new ShowHudUICMD().Execute();
            
            // Focus on appropriate city in tutorial
            FocusOnCityForTutorial(zoneController.CityControllers[0]);
            
            // Load the zone music
            SoundController.PlayZoneMusic(this.zoneModel.PrestigeDifficultyType);
        }

        /// <summary>
        /// Loads the shared resources on first use, then gives the quest node view one stopped
        /// particle system per guildian ability type. Each guildian's type is the last entry of its
        /// GuildianAbilities, and guildians whose last entry is null are skipped. A view that
        /// already has AbilityTypeToParticles is left as it is. Throws if the particle prefab or
        /// any ability texture is missing.
        /// </summary>
        private void buildAbilityParticlesForQuestNodeZoneView(QuestNodeZoneView questNodeZoneView)
        {
            if (ALL_GUILDIANS == null)
            {
                // Cache data we need for particle creation.
                ALL_GUILDIANS = catalogModel.GetAllItemsOfType<Inventory.Guildians.GuildianItemModel>();
            }
            
            if (abilityParticles == null)
            {
                // Load particles.
                abilityParticles = Resources.Load<ParticleSystem>(ABILITY_PARTICLES_RESOURCE_PATH+ABILITY_PARTICLE_RESOURCE);
            }
            if (abilityParticles == null)
            {
                // Throwing here also stops the rest of onZoneSceneLoaded, so the zone is not
                // marked visible.
                throw new System.Exception("Couldn't find abilities particle system resource at path: " + ABILITY_PARTICLES_RESOURCE_PATH + ABILITY_PARTICLE_RESOURCE);
            }

            // The map is built once; because Dictionary.Add throws on a repeated key, two
            // guildians with the same last ability type would make this throw.
            if (ABILITY_MATERIALS == null)
            {
                // Compute materials lazily since they are cached.
                ABILITY_MATERIALS = new Dictionary<Inventory.Guildians.GuildianAbilityType, Material>();
                for (int i = 0; i < ALL_GUILDIANS.Count; i++)
                {
                    Inventory.Cards.Guildians.Abilities.GuildianAbilityBase[] guildianAbilityBases = (ALL_GUILDIANS[i] as Inventory.Guildians.GuildianItemModel).GuildianAbilities;
                    // Only the final ability decides the particle; an empty GuildianAbilities
                    // array would index -1 and throw.
                    if (guildianAbilityBases[guildianAbilityBases.Length - 1] == null)
                    {
                        continue;
                    }
                    Inventory.Guildians.GuildianAbilityType guildianAbilityTypeForParticle = guildianAbilityBases[guildianAbilityBases.Length - 1].GuildianAbilityType;
                    Texture2D particleTexture = Resources.Load<Texture2D>(ABILITY_PARTICLES_RESOURCE_PATH + guildianAbilityTypeForParticle.ToString());
                    if (particleTexture == null)
                    {
                        throw new System.Exception("Missing ability particle texture at path: " + ABILITY_PARTICLES_RESOURCE_PATH + guildianAbilityTypeForParticle.ToString());
                    }

                    // The new material keeps the prefab's shader and takes the ability's texture;
                    // one is created per ability type.
                    Material material = new Material(abilityParticles.GetComponent<Renderer>().sharedMaterial.shader);
                    material.mainTexture = particleTexture;
                    
                    ABILITY_MATERIALS.Add(guildianAbilityTypeForParticle, material);
                }
            }

            // A view that was already processed returns here, so calling this again on the same
            // view adds no duplicate particles.
            if (questNodeZoneView.AbilityTypeToParticles != null)
            {
                return;
            }
            questNodeZoneView.AbilityTypeToParticles = new Dictionary<Inventory.Guildians.GuildianAbilityType, ParticleSystem>();
            
            // Create particles for each quest
            for (int i = 0; i < ALL_GUILDIANS.Count; i++)
            {
                Inventory.Cards.Guildians.Abilities.GuildianAbilityBase[] guildianAbilityBases = (ALL_GUILDIANS[i] as Inventory.Guildians.GuildianItemModel).GuildianAbilities;
                if (guildianAbilityBases[guildianAbilityBases.Length - 1] == null)
                {
                    continue;
                }
                Inventory.Guildians.GuildianAbilityType guildianAbilityType = guildianAbilityBases[guildianAbilityBases.Length - 1].GuildianAbilityType;
                ParticleSystem particleSystemWithMaterial = Object.Instantiate(abilityParticles);
                // Stopping and clearing leaves the clone showing nothing until something plays it.
                particleSystemWithMaterial.Stop();
                particleSystemWithMaterial.Clear();
                // Passing false keeps the prefab's local position, rotation and scale relative to
                // the node instead of its world pose.
                particleSystemWithMaterial.transform.SetParent(questNodeZoneView.transform, false);
                particleSystemWithMaterial.GetComponent<Renderer>().material = ABILITY_MATERIALS[guildianAbilityType];
                
                questNodeZoneView.AbilityTypeToParticles.Add(guildianAbilityType, particleSystemWithMaterial);
            }
        }

        /// <summary>
        /// Moves the main camera to the given city only when SELECT_ISLAND_12 is complete and
        /// TRAVEL_TO_ISLAND_13 is not; in every other case it does nothing.
        /// </summary>
        private void FocusOnCityForTutorial(CityController cityController)
        {
            // Get player's tutorial progress
            TutorialProgressData tutorialProgressData = AppContext.Container.GetRegisteredInstance<PlayerModel>().TutorialProgressData;
            
            // Focus camera on city
            if (tutorialProgressData.IsStepComplete(TutorialStep.SELECT_ISLAND_12) && !tutorialProgressData.IsStepComplete(TutorialStep.TRAVEL_TO_ISLAND_13))
            {
                // Requires a TouchToMoveCamera in the loaded scenes; FindObjectOfType returns null
                // otherwise.
                Camera mainCamera = GameObject.FindObjectOfType<TouchToMoveCam.TouchToMoveCamera>().Camera;

                // The Bounds carries only the city's world position as its center; no size is set.
                Bounds cityBounds = new Bounds();
                cityBounds.center = cityController.CityZoneView.transform.position;
                
                new FocusCameraOnZoneTransform(mainCamera, cityBounds.center, SCREEN_SPACE_OFFSET_NORMALIZED, CAMERA_TUTORIAL_HEIGHT, CAMERA_TUTORIAL_MOVE_TIME, OnCameraFocusComplete).Execute();
            }
        }
        
        /// <summary>
        /// Nothing runs after the tutorial focus finishes.
        /// </summary>
        private void OnCameraFocusComplete()
        {
        }
        
        #endregion
    }
}
