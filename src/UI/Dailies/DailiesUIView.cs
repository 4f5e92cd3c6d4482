/*
 * Holds the dailies screen's references and switches layouts. Full screen enables the modal
 * backdrop and close button; half screen shows the spacer instead.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Dailies
{
	public class DailiesUIView : MonoBehaviour
	{
		public const string VIEW_PREFAB_NAME = "DailiesUIView";
		public const string RENDER_LAYER = "DailiesUIView";

		[SerializeField] private Image modalImage;
		[SerializeField] private Transform halfScreenSpacer;
		public RewardsListView RewardsListView;
		public Button CloseButton;


		public void SetFullScreen(bool fullScreen)
		{
			halfScreenSpacer.gameObject.SetActive(!fullScreen);
			modalImage.enabled = fullScreen;
			CloseButton.gameObject.SetActive(fullScreen);
		}
	}
}
