/*
 * Creates the tutorial view and its controller the first time it runs, and registers the
 * controller in the container.
 */
using DIFramework;
using UnityEngine;

namespace Tutorial.Commands {
    public class SetupTutorialControllerCMD  {

        private TutorialActionModel rewindPoint;


        public SetupTutorialControllerCMD(TutorialActionModel rewindPoint) {

            this.rewindPoint = rewindPoint;
        }

        public void Execute() {

            TutorialController tutorialController = null;

            // When a controller is already registered, nothing is created and the rewindPoint
            // passed in has no effect.
            if (AppContext.Container.HasRegisteredInstance<TutorialController>() == false) {

                TutorialView prefab = Resources.Load<TutorialView>("UIViewPrefabs/TutorialView");
                TutorialView tutorialViewRef = GameObject.Instantiate<TutorialView>(prefab);
                // Passing false means the view keeps the prefab's local transform values under the
                // AppContext object, rather than keeping its world position.
                tutorialViewRef.transform.SetParent(AppContext.Instance.transform, false);

                tutorialController = new TutorialController(tutorialViewRef, rewindPoint);
                AppContext.Container.RegisterInstance(tutorialController);
            }
        }
    }
}
