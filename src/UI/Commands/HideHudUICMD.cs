/*
 * A command that hides the HUD through the registered HudUIController by calling HideView(false).
 */
using DIFramework;
using UnityEngine;
using UI.Hud;

namespace UI.Commands
{
    public class HideHudUICMD
    {
        public HideHudUICMD()
        {
        }

        public void Execute()
        {
            HudUIController hudUIController = AppContext.Container.GetRegisteredInstance<HudUIController>();
            hudUIController.HideView(false);
        }
    }
}
