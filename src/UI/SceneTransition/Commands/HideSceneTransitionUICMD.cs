/*
 * Wraps the fade-out of the scene transition overlay as a command. The fade time is fixed when the
 * command is built, and Execute performs the fade.
 */
using DIFramework;
using UnityEngine.UI;

namespace UI.SceneTransition.Commands
{
    public class HideSceneTransitionUICMD
    {
        private float fadeTimeSec;

        private SceneTransitionUIController sceneTransitionUIController;

        public HideSceneTransitionUICMD(float fadeTimeSec)
        {
            this.fadeTimeSec = fadeTimeSec;
            // The controller is resolved from the app container at construction, so it must
            // already be registered before this command is created.
            this.sceneTransitionUIController = AppContext.Container.GetRegisteredInstance<SceneTransitionUIController>();
        }

        public void Execute()
        {
            sceneTransitionUIController.FadeOutAndHideView(fadeTimeSec);
        }
    }
}
