/*
 * Holds the offline-progress popup's UI references; Awake hides the close button until
 * OfflineProgressUIController's complete() shows it.
 */
using Localization;
using UnityEngine;
using UnityEngine.UI;

namespace OfflineProgress
{
    public class OfflineProgressUIView : MonoBehaviour
    {
        public LocalizedTextBase AwayTimeText;
        public Image ProgressFillImage;
        public Image ProgressFilBGImage;
        public Button CloseViewButton;
        public UI.OfflineProgress.OfflineRewardsListView OfflineRewardsListView;

        private void Awake()
        {
            CloseViewButton.gameObject.SetActive(false);
        }
    }
}
