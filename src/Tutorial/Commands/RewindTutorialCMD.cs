/*
 * Finds the last completed critical tutorial step and rolls the player's tutorial progress back to
 * it. It keeps later steps marked TriggerSave that were already done, then passes the rewind point
 * to the completion handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DIFramework;
using Player;

namespace Tutorial.Commands {

    public class RewindTutorialCMD {

        private PlayerModel playerModel;
        private Action<TutorialActionModel> onCompleteHandler;


        public RewindTutorialCMD(Action<TutorialActionModel> onCompleteHandler) {

            this.onCompleteHandler = onCompleteHandler;
            playerModel = AppContext.Container.GetRegisteredInstance<PlayerModel>();
        }

        public void Execute() {

            TutorialActionModel[] arr = Resources.LoadAll<TutorialActionModel>("Tutorials/");
            List<TutorialActionModel> list = new List<TutorialActionModel>(arr);

            // Models are sorted by their numeric step value. The "last" critical point and "up to
            // the rewind point" below both follow this order.
            list.Sort(delegate (TutorialActionModel p1, TutorialActionModel p2) {
                return ((int)p1.TutorialStep).CompareTo((int)p2.TutorialStep);
            });

            TutorialActionModel rewindPoint = null;
            int stepCounter = 0;

            for (int i = 0; i < list.Count; ++i) {

                if (playerModel.TutorialProgressData.IsStepComplete(list[i].TutorialStep)) {

                    stepCounter += 1;

                    if (list[i].IsCritcalPoint) {
                        // Later matches overwrite earlier ones, so after the loop this holds the
                        // completed critical point with the highest step value.
                        rewindPoint = list[i];
                    }
                }
            }

            // A rewind happens only when a completed critical point exists, some progress is
            // recorded, and not every tutorial step is complete. A finished tutorial is left
            // untouched.
            if (rewindPoint != null && playerModel.TutorialProgressData.ProgressMask != 0 && stepCounter < arr.Length) {

                TutorialProgressData progressData = new TutorialProgressData();
                progressData.ProgressMask = 0;

                for (int i = 0; i < list.Count; ++i) {

                    // Every step up to and including the rewind point is marked complete, even if
                    // the player had skipped one of them.
                    progressData.CompleteStep(list[i].TutorialStep);

                    if (list[i] == rewindPoint) {
                        break;
                    }
                }

                for (int i = 0; i < list.Count; ++i) {
                    // Steps flagged TriggerSave that the player had completed stay complete, even
                    // when they come after the rewind point.
                    if (list[i].TriggerSave && playerModel.TutorialProgressData.IsStepComplete(list[i].TutorialStep)) {
                        progressData.CompleteStep(list[i].TutorialStep);
                    }
                }

                playerModel.TutorialProgressData = progressData;
            }

            // The handler runs in every case. It receives null when no completed critical point
            // was found.
            onCompleteHandler(rewindPoint);
        }
    }
}
