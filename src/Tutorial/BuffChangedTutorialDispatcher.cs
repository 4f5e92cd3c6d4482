/*
 * Dispatches tutorial blocks when the player's active item buffs receive a buff. Its action models
 * are loaded from the "BuffChanged/" resource subfolder.
 */
using UnityEngine;
using DIFramework;
using Inventory.Buffs;

namespace Tutorial {
    public class BuffChangedTutorialDispatcher : TutorialDispatcherBase {

        //==========================================
        //constructor
        //==========================================

        public BuffChangedTutorialDispatcher() : base() {

            // Subscribing in the constructor means PlayerModel must already be registered in the
            // container before this dispatcher is created.
            AppContext.Container.GetRegisteredInstance<Player.PlayerModel>()
            .ActiveItemBuffsCollection.BuffApplied += OnBuffApplied;
        }
        //==========================================
        //public get/set
        //==========================================

        public override string DataResourceSubFolder {
            get {
                return "BuffChanged/";
            }
        }

        //==========================================
        //private and protected methods
        //==========================================

        private void OnBuffApplied(BuffModel buffModel) {

            if (hasListeners() == true) {

                // The applied buffModel is not consulted. Any buff dispatches every model whose
                // step is still incomplete.
                for (int i = 0; i < TutorialActionModels.Count; ++i) {
                    if (playerTutorialProgressData.IsStepComplete(TutorialActionModels[i].TutorialStep) == false) {
                        dispatchTutorialBlock(TutorialActionModels[i]);
                    }
                }
            }
        }
    }
}
