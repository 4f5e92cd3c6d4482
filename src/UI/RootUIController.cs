/*
 * Coordinates which UI views are visible. The first HudUIController registered becomes the HUD,
 * and every other controller joins a list once. When a listed controller requests focus, the HUD
 * is shown or hidden as asked, every other visible listed view is hidden, and the requester is
 * shown. The controller that hid the HUD is remembered, and the HUD comes back when that
 * controller's view closes. Show and hide events from all of these are forwarded through the
 * public events.
 */
using DIFramework;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace UI
{
    public class RootUIController
    {
        public static readonly Color32 BASE_NUMBER_COLOUR = new Color32(255, 255, 255, 255);
        public static readonly Color32 UNAVAILABLE_BASE_NUMBER_COLOUR = new Color32(170, 170, 170, 255);
        public static readonly Color32 GOLDEN_TEXT_COLOUR = new Color32(255, 216, 0, 255);
        public static readonly Color32 UNAVAILABLE_GOLDEN_TEXT_COLOUR = new Color32(187, 152, 0, 255);

        public event Action<UIViewType> UIViewShown;
        public event Action<UIViewType> UIViewHidden;
        public event Action<UIViewType> HUDViewShown;
        public event Action<UIViewType> HUDViewHidden;

        private Hud.HudUIController hudUIController;
        private IUIController hudHidingController;
        private List<IUIController> registeredControllers = new List<IUIController>();

        public void RegisterUIController(IUIController controller)
        {
            // Only the first HudUIController is kept apart, and it subscribes to shown/hidden
            // only, not to focus requests. A repeat registration of a listed controller is
            // ignored, so its handlers are never attached twice.
            if (hudUIController == null && controller is Hud.HudUIController)
            {
                hudUIController = controller as Hud.HudUIController;
                hudUIController.ViewShown += this.onHudShown;
                hudUIController.ViewHidden += this.onHudHidden;
            }
            else if (registeredControllers.IndexOf(controller) == -1)
            {
                registeredControllers.Add(controller);
                controller.RequestFocus += this.OnFocusRequested;
                controller.ViewShown += this.onViewShown;
                controller.ViewHidden += this.onViewHidden;
            }
        }

        public void HideAllUIViews()
        {
            for (int i = 0; i < registeredControllers.Count; i++)
            {
                registeredControllers[i].HideView(true);
            }
            // Requires a HUD controller to have been registered, because it is called without a
            // null check.
            hudUIController.HideView(false);
        }

        private void onViewShown(IUIController uiController)
        {
            UIViewShown?.Invoke(uiController.UIViewType);
        }

        private void onViewHidden(IUIController uiController)
        {
            // take focus back if hud is still hidden or view is closed
            if (hudHidingController != null && hudHidingController == uiController)
            {
                hudUIController.ShowView();                
                hudHidingController = null;
            }
            UIViewHidden?.Invoke(uiController.UIViewType);
        }

        private void onHudShown(IUIController uiController)
        {
            HUDViewShown?.Invoke(uiController.UIViewType);
        }
        private void onHudHidden(IUIController uiController)
        {
            HUDViewHidden?.Invoke(uiController.UIViewType);
        }

        private void OnFocusRequested(IUIController controller, bool isHUDVisible)
        {
            // take focus
            if(hudUIController != null)
            {
                if (isHUDVisible)
                {
                    hudUIController.ShowView();
                }
                else
                {
                    // Remembered so that onViewHidden can show the HUD again when this
                    // controller's view closes.
                    hudHidingController = controller;
                    hudUIController.HideView(false);
                }
            }

            // Makes the requester the only visible listed view.
            for (int i = 0; i < registeredControllers.Count; i ++)
            {
                if(registeredControllers[i] != controller && registeredControllers[i].IsViewVisible)
                {
                    registeredControllers[i].HideView(false);
                }
            }

            if(!controller.IsViewVisible)
            {
                controller.ShowView();
            }
        }


        /// <summary>
        /// Returns true when every listed controller that is not of type Hud is hidden. An empty
        /// list therefore returns true. The separately held HUD controller is not checked.
        /// </summary>
        public bool OnlyHUDVisible()
        {
            bool onlyHudShowing = true;
            for (int i = 0; i < registeredControllers.Count; i ++)
            {
                if (registeredControllers[i].UIViewType != UIViewType.Hud)
                {
                    onlyHudShowing &= !registeredControllers[i].IsViewVisible;
                }
            }

            return onlyHudShowing;
        }
    }
}
