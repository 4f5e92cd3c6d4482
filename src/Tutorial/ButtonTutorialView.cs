using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using CoRoutine;
using DIFramework;

namespace Tutorial {
    /// <summary>
    /// A tutorial hook on a button. A click reports tutorialStepID to ButtonTutorialDispatcher.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ButtonTutorialView : MonoBehaviour {

        [SerializeField] private int tutorialStepID;
        [SerializeField] private string uniqueNameOnly;

        private ButtonTutorialDispatcher buttonTutorialDispatcher;
        private CoRoutineRunner coRoutineRunner;


        private void OnEnable() {

            coRoutineRunner = AppContext.Container.GetRegisteredInstance<CoRoutineRunner>();
            // Started on the shared runner rather than this component, so the coroutine survives
            // this object being disabled.
            coRoutineRunner.StartCoroutine(OneFrameDelay());
        }


        //==========================================
        // private and protected methods
        //==========================================        

        private IEnumerator OneFrameDelay() {

            //One frame delay adds button if the page does not have a rendered container at first.
            yield return null;
            // The wait is two frames, not one, before the dispatcher is looked up and the listener
            // is added.
            yield return null;

            // With uniqueNameOnly set, only the object with exactly that name registers. Empty
            // means any.
            if (String.IsNullOrEmpty(uniqueNameOnly) || gameObject.name == uniqueNameOnly) {
                buttonTutorialDispatcher = AppContext.Container.GetRegisteredInstance<ButtonTutorialDispatcher>();
                // The listener is added on every OnEnable after removing any earlier one, so
                // re-enabling the button keeps one dispatch per click.
                GetComponent<Button>().onClick.RemoveListener(OnButtonClicked);
                GetComponent<Button>().onClick.AddListener(OnButtonClicked);
            }
        }

        private void OnButtonClicked() {

            // The dispatch is deferred one frame, so the button's other click handlers run first.
            coRoutineRunner.StartCoroutine(dispatchOnNextFrame());
        }
        
        private IEnumerator dispatchOnNextFrame() {

            yield return null;
            buttonTutorialDispatcher.OnButtonPressed(tutorialStepID);
        }


        /// <summary>
        /// Takes effect on the next click, because the step ID is read at dispatch time.
        /// </summary>
        public void SetTutorialStepID(int stepID) {

            tutorialStepID = stepID;
        }
    }
}
