/*
 * Serialized references for the login screen; Awake hides the error text and the login-required
 * panel until the login command shows them.
 */
using Platforms;
using UnityEngine;
using UnityEngine.UI;

namespace LoginCreate
{
	public class LoginCreateView : MonoBehaviour
	{
		public RectTransform LoginRequiredContainer;
		public Image ForegroundImage;
		public Button CancelDelayButton;
		public TMPro.TextMeshProUGUI LoginErrorText;
		public Button PlatformLoginButton;
		public PlatformIcon[] PlatformIcons;

		private void Awake()
		{
			LoginErrorText.gameObject.SetActive(false);
			LoginRequiredContainer.gameObject.SetActive(false);
		}
	}
}
