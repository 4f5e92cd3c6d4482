/*
 * Adapts the scene-transition view to the IUIController interface. Showing activates the view and
 * starts its fade-in tween. Hiding happens on its own when the view reports that its fade-out
 * tween has finished. The view's completion events are wired in the constructor, so the controller
 * must be built around the view before any tween plays.
 */
using UnityEngine;
using DIFramework;
using UI;
namespace UI.SceneTransition
{
    public class SceneTransitionUIController : IUIController
    {
        public event System.Action<IUIController, bool> RequestFocus;
        public event System.Action<IUIController> ViewHidden;
        public event System.Action<IUIController> ViewShown;
        /// <summary>
        /// One-shot callback: it runs once when the next fade-in finishes and is then cleared, so a
        /// later fade-in without a new handler notifies no one.
        /// </summary>
        public System.Action FadeInCompletedHandler;

        public bool IsViewVisible
        {
            get
            {
                return sceneTransitionUIView.gameObject.activeSelf;
            }
        }

        public UIViewType UIViewType
        {
            get
            {
                return UIViewType.SceneTransition;
            }
        }

        public SceneTransitionUIController(SceneTransitionUIView sceneTransitionUIView)
        {
            this.sceneTransitionUIView = sceneTransitionUIView;
            sceneTransitionUIView.FadeInCompleted += onFadeInCompleted;
            sceneTransitionUIView.FadeOutCompleted += onFadeOutCompleted;
        }

        private void onFadeInCompleted()
        {
            if (FadeInCompletedHandler != null)
            {
                FadeInCompletedHandler();
                // The handler is cleared after it runs, so a handler that sets a new one for the
                // next fade-in has it overwritten with null.
                this.FadeInCompletedHandler = null;
            }
        }

        private void onFadeOutCompleted()
        {
            // Fade-out completion leads to HideView, which deactivates the view and raises
            // ViewHidden.
            HideView(false);
        }

        public void ShowViewAndFadeIn(float fadeTimeSec)
        {
            ShowView();
            sceneTransitionUIView.PlayFadeInTween(fadeTimeSec);
        }

        public void ShowView()
        {
            sceneTransitionUIView.gameObject.SetActive(true);
            if (ViewShown != null)
            {
                ViewShown(this);
            }
        }

        /// <summary>
        /// This only starts the tween; the view is hidden later by onFadeOutCompleted.
        /// </summary>
        public void FadeOutAndHideView(float fadeTimeSec)
        {
            sceneTransitionUIView.PlayFadeOutTween(fadeTimeSec);
        }

        public void HideView(bool gamePaused = false)
        {
            sceneTransitionUIView.gameObject.SetActive(false);
            if (ViewHidden != null)
            {
                ViewHidden (this);
            }
        }

        private SceneTransitionUIView sceneTransitionUIView;
    }
}
