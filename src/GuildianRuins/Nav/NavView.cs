/*
 * Holds the nav panel's close button, list view and purchase view. It starts hidden; Show
 * activates it before the list grows in, and Hide deactivates it only after the list's shrink
 * tween finishes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GuildianRuins.Nav
{
    public class NavView : MonoBehaviour
    {
        public Button CloseButton = default;
        public GuildianNavListView GuildianNavListView = default;
        public StarPointsPurchaseView StarPointsPurchaseView = default;

        void Awake()
        {
            gameObject.SetActive(false);
        }

        public void Show()
        {
            gameObject.SetActive(true);
            GuildianNavListView.PlayShowTween();
        }

        public void Hide()
        {
            GuildianNavListView.PlayHideTween(() => { gameObject.SetActive(false); });
        }
    }
}
