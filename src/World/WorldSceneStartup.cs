/*
 * Starts the world scene by chaining setup commands, where each asynchronous step continues in the
 * next callback. The sequence is: world and skill-point setup, then the saved-game load, then the
 * missing-key check and analytics, then event zones, then the offline-progress UI. After that come
 * tutorials, item unlocks, achievements, the HUD, the tutorial start and the starting view. Awake
 * sends the player back to the Boot scene when the container holds no CoRoutineRunner.
 */
using AppSceneManagement;
using CoRoutine;
using DIFramework;
using EventZones.Commands;
using Tutorial.Commands;
using Unlocks.Commands;
using UnityEngine;
using UnityEngine.SceneManagement;
using UI.Commands;
using World.Commands;

namespace World
{
    public class WorldSceneStartup : MonoBehaviour, IAppSceneStartupItem
    {
        public void Awake()
        {
            // With no CoRoutineRunner registered, the scene does not set itself up and loads Boot
            // instead.
            if (!AppContext.Instance.DependencyContainer.HasRegisteredInstance<CoRoutineRunner>())
            {
                SceneManager.LoadScene("Boot");
            }
        }

        public void Run()
        {
            new SetupWorldCMD().Execute();
            new SkillPoints.Commands.SetupSkillPointsCMD().Execute();

            // Everything after this point runs in callbacks, once the saved game has loaded.
            SaveGame.Commands.LoadSavedGameCMD loadSaveGameCMD = new SaveGame.Commands.LoadSavedGameCMD(onSavedGameLoaded);
            loadSaveGameCMD.Execute();
        }

        private void onSavedGameLoaded()
        {
            // Runs after the save is loaded, so the zone-key check sees the restored inventory.
            SaveGame.Commands.CheckMissingZoneKeysCMD checkMissingZoneKeysCMD = new SaveGame.Commands.CheckMissingZoneKeysCMD();
            checkMissingZoneKeysCMD.Execute();

            GuildQuestAnalytics.AnalyticsController analyticsController = AppContext.Container.GetRegisteredInstance<GuildQuestAnalytics.AnalyticsController>();
            analyticsController.ListenToPlayerEvents();

            SetupEventZonesCMD setupEventZonesCMD = new SetupEventZonesCMD(onEventZonesSetupCompleted);
            setupEventZonesCMD.Execute();
        }

        private void onEventZonesSetupCompleted()
        {
            ShowOfflineProgressUICMD showOfflineProgressUICMD = new ShowOfflineProgressUICMD(onOfflineProgressCompleted);
            showOfflineProgressUICMD.Execute();
        }

        private void onOfflineProgressCompleted()
        {
            // The offline progress controller is registered only after the offline progress UI has
            // finished.
            AppContext.Container.RegisterInstance(new OfflineProgress.MobileOfflineProgressController());

            SetupTutorialsCMD setupTutorialsCMD = new SetupTutorialsCMD(onTutorialSetupCompleted);
            setupTutorialsCMD.Execute();
        }

        private void onTutorialSetupCompleted()
        {
            SetupItemUnlockControllersCMD setupItemUnlockControllersCMD = new SetupItemUnlockControllersCMD();
            setupItemUnlockControllersCMD.Execute();

            GuildQuestAchievements.SetupGuildQuestAchievementsCMD setupGuildQuestAchievementsCMD = new GuildQuestAchievements.SetupGuildQuestAchievementsCMD();
            setupGuildQuestAchievementsCMD.Execute();

            // The HUD is shown before the tutorial controller starts and before the starting view
            // is chosen, which comes last.
            ShowHudUICMD showHudUICMD = new ShowHudUICMD();
            showHudUICMD.Execute();

            Tutorial.TutorialController tutorialController = AppContext.Container.GetRegisteredInstance<Tutorial.TutorialController>();
            tutorialController.Start();

            DetermineStartingViewCMD determineStartingViewCMD = new DetermineStartingViewCMD();
            determineStartingViewCMD.Execute();
        }
    }
}
