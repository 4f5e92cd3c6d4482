/*
 * Shows the scene-transition overlay and fades it in, creating its controller on the first call.
 * The first call loads the view prefab from Resources, puts the instance under the app context
 * object, wraps it in a controller, and registers that controller both in the container and with
 * the root UI controller. Later calls fetch the registered controller instead. Each call then
 * installs its callback and starts the fade-in.
 */
using UnityEngine;
using UI.SceneTransition;
namespace UI.SceneTransition.Commands
{
    public class ShowSceneTransitionUICMD
    {
        public ShowSceneTransitionUICMD(float fadeTimeSec, System.Action fadeInCompletedHandler)
        {
            this.fadeTimeSec = fadeTimeSec;
            this.fadeInCompletedHandler = fadeInCompletedHandler;
        }
        public void Execute()
        {
            SceneTransitionUIController sceneTransitionUIController = null;
            // Registration in the container marks that the overlay exists, so the prefab is
            // instantiated and registered with the root UI controller at most once.
            if (DIFramework.AppContext.Container.HasRegisteredInstance<SceneTransitionUIController>() == false)
            {
                SceneTransitionUIView viewPrefab = Resources.Load<SceneTransitionUIView>("UIViewPrefabs/SceneTransitionUIView");
                SceneTransitionUIView sceneTransitionUIView = GameObject.Instantiate<SceneTransitionUIView>(viewPrefab);
                sceneTransitionUIView.transform.SetParent(DIFramework.AppContext.Instance.transform, false);
                // The instance starts inactive so it stays hidden until ShowViewAndFadeIn
                // activates it.
                sceneTransitionUIView.gameObject.SetActive(false);

                sceneTransitionUIController = new SceneTransitionUIController(sceneTransitionUIView);
                DIFramework.AppContext.Container.RegisterInstance(sceneTransitionUIController);
                DIFramework.AppContext.Container.GetRegisteredInstance<RootUIController>().RegisterUIController(sceneTransitionUIController);
            }
            else
            {
                sceneTransitionUIController = DIFramework.AppContext.Container.GetRegisteredInstance<SceneTransitionUIController>();
            }

            // This replaces any callback a previous call left pending, so only the latest caller
            // is notified.
            sceneTransitionUIController.FadeInCompletedHandler = fadeInCompletedHandler;
            sceneTransitionUIController.ShowViewAndFadeIn(fadeTimeSec);
        }

        private float fadeTimeSec;
        private System.Action fadeInCompletedHandler;
    }
}
