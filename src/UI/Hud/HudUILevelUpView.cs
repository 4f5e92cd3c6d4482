/*
 * Level-up popup whose close button hides it; HudUILevelUpController fills newLevel and shows it
 * again on each level change.
 */
using TMPro;

using UnityEngine;

namespace UI.Hud
{
    public class HudUILevelUpView : MonoBehaviour
    {
        public TextMeshProUGUI newLevel;

        public UnityEngine.UI.Button closeButton;

        private void Awake()
        {
            closeButton.onClick.AddListener(closeView);
        }

        private void closeView()
        {
            gameObject.SetActive(false);
        }
    }
}
