/*
 * Checks about every 0.2 seconds, through the UpdateDispatcher's Updated event, whether world map
 * tutorial steps should fire. A step is dispatched when its required previous step is complete, it
 * is not complete itself, and the world map UI controller is registered and visible. Nothing here
 * marks the step complete, so it is dispatched again on each check until something else does. Once
 * every step is complete, the handler unsubscribes itself.
 */
using UnityEngine;
using DIFramework;
using UpdateDispatch;
using UI.WorldMap;

namespace Tutorial
{
    public class WorldMapUIControllerTutorialDispatcher : TutorialDispatcherBase
    {
        public override string DataResourceSubFolder
        {
            get
            {
                return "WorldMapUIController/";
            }
        }

        private const float CHECK_FREQUENCY_SEC = .2f; 
        private float timePassedSec;
        private WorldMapUIController worldMapUIController;
        private UpdateDispatcher updateDispatcher;


        public WorldMapUIControllerTutorialDispatcher() : base()
        {
            updateDispatcher = AppContext.Container.GetRegisteredInstance<UpdateDispatcher>();
            updateDispatcher.Updated += new System.Action(OnUpdate);
        }

        void OnUpdate()
        {
            // Frames only add deltaTime until the total reaches 0.2, and the next frame resets it
            // and runs the check. At 60 fps, roughly 12 frames each add about 0.0167 before one
            // check runs.
            if (timePassedSec < CHECK_FREQUENCY_SEC)
            {
                timePassedSec += Time.deltaTime;
                return;
            }
            else
            {
                timePassedSec = 0;
            }

            if (!AppContext.Container.HasRegisteredInstance<WorldMapUIController>())
            {
                return;
            }

            if (worldMapUIController == null)
            {
                worldMapUIController = AppContext.Container.GetRegisteredInstance<WorldMapUIController>();
            }
            bool allTutorialStepsComplete = true;
            for (int i = 0; i < TutorialActionModels.Count; i++)
            {
                bool stepComplete = playerTutorialProgressData.IsStepComplete(TutorialActionModels[i].TutorialStep);
                if (playerTutorialProgressData.IsStepComplete(TutorialActionModels[i].RequiredPreviousTutorialStep))
                {
                    if (worldMapUIController != null && worldMapUIController.IsViewVisible && !stepComplete)
                    {
                        dispatchTutorialBlock(TutorialActionModels[i]);
                    }
                }

                allTutorialStepsComplete &= stepComplete; 
            }

            if (allTutorialStepsComplete)
            {
                // A new delegate for the same method and target compares equal, so this removes
                // the one added in the constructor. With no models at all, the flag stays true and
                // this happens on the first check after the map controller is registered.
                updateDispatcher.Updated -= new System.Action(OnUpdate);
            }
        }
    }
}
