/*
 * Dispatches tutorial blocks when the buy-multiple controller changes its multiplier. The models
 * are loaded from "BuyMultiplierSet/".
 */
using UnityEngine;
using BuyMultiple;
using DIFramework;

namespace Tutorial {
    public class BuyMultipleTutorialDispatcher : TutorialDispatcherBase {

        //==========================================
        //constructor
        //==========================================

        public BuyMultipleTutorialDispatcher() : base() {

            // BuyMultipleController must already be registered in the container when this
            // dispatcher is constructed.
            BuyMultipleController controller = AppContext.Container.GetRegisteredInstance<BuyMultipleController>();
            controller.MultiplierChanged += OnMultiplierChanged;
        }


        //==========================================
        //public get/set
        //==========================================

        public override string DataResourceSubFolder {
            get {
                return "BuyMultiplierSet/";
            }
        }


        //==========================================
        //public methods
        //==========================================

        public void OnMultiplierChanged(int newMultiplier) {

            if (hasListeners() == true) {

                for (int i = 0; i < TutorialActionModels.Count; ++i) {

                    // A model fires only if three things hold: its step is incomplete, its Param2
                    // equals the new multiplier, and it is a MultiplierChanged action. For
                    // example, a change to 10 dispatches only the pending models whose Param2 is
                    // 10.
                    if (playerTutorialProgressData.IsStepComplete(TutorialActionModels[i].TutorialStep) == false
                        && TutorialActionModels[i].Param2 == newMultiplier
                        && TutorialActionModels[i].TutorialActionType == TutorialActionType.MultiplierChanged) {
                        
                        dispatchTutorialBlock(TutorialActionModels[i]);
                    }
                }
            }
        }
    }
}
