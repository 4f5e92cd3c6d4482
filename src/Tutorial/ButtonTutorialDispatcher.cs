/*
 * Dispatches tutorial blocks in response to button presses identified by an integer step id. Its
 * models come from the "Buttons/" resource subfolder.
 */
using UnityEngine;

namespace Tutorial {
    public class ButtonTutorialDispatcher : TutorialDispatcherBase {

        //==========================================
        //constructor
        //==========================================

        public ButtonTutorialDispatcher() : base() {

        }
        //==========================================
        //public get/set
        //==========================================

        public override string DataResourceSubFolder {
            get {
                return "Buttons/";
            }
        }

        //==========================================
        //public methods
        //==========================================


        public void OnButtonPressed(int tutorialStepID) {

            TutorialStep step = (TutorialStep)tutorialStepID;


            // Completion is checked once, for the pressed step, before the loop runs. Nothing is
            // dispatched when there are no listeners.
            if (playerTutorialProgressData.IsStepComplete(step) == false && hasListeners() == true) {

                for (int i = 0; i < TutorialActionModels.Count; ++i) {

                    // Every model tagged with the pressed step is dispatched, so several models
                    // for one step all fire on a single press.
                    if (TutorialActionModels[i].TutorialStep == step) {
                        dispatchTutorialBlock(TutorialActionModels[i]);
                    }
                }
            }
        }
    }
}
