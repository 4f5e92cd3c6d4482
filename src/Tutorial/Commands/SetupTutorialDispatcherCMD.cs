/*
 * Fills a tutorial dispatcher with the action models from its resource subfolder that the player
 * hasn't completed. It then registers the dispatcher with the controller and the container.
 */
using UnityEngine;
using DIFramework;
using Player;

namespace Tutorial.Commands {
    public class SetupTutorialDispatcherCMD {

        private TutorialController tutorialController;
        private TutorialProgressData tutorialProgressData;


        public SetupTutorialDispatcherCMD() {
    
            // The controller must already be registered, for example by
            // SetupTutorialControllerCMD, before this command is constructed.
            tutorialController = AppContext.Container.GetRegisteredInstance<TutorialController>();
            tutorialProgressData = AppContext.Container.GetRegisteredInstance<PlayerModel>().TutorialProgressData;
        }

        public void Execute<T>(T tutorialDispatcher ) where T : TutorialDispatcherBase {

            // The dispatcher's subfolder is appended to the base path, so a button dispatcher
            // loads from "Tutorials/Buttons/".
            TutorialActionModel[] arr = Resources.LoadAll<TutorialActionModel>("Tutorials/" + tutorialDispatcher.DataResourceSubFolder);
            
            for (int i = 0; i < arr.Length; ++i) {
                
                // Completed steps are skipped here, so the dispatcher holds only pending models
                // and never replays finished steps.
                if (tutorialProgressData.IsStepComplete(arr[i].TutorialStep) == false) {
                    tutorialDispatcher.AddTutorialActionModel(arr[i]);
                }
            }

            tutorialController.RegisterTutorialActionController(tutorialDispatcher);
            // The instance is registered under the generic type T, so it can be resolved by its
            // concrete dispatcher type.
            AppContext.Container.RegisterInstance<T>(tutorialDispatcher);
        }

    }
}
