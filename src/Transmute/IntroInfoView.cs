/*
 * Shows a forge intro panel unless the player earlier ticked "don't show", a choice stored in
 * PlayerPrefs. Dismissed is raised when the panel is closed, or during Awake when the panel starts
 * hidden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Transmute 
{
	public class IntroInfoView : MonoBehaviour 
	{
		#region constants

		/// <summary>
		/// PlayerPrefs key: a value of 1 skips the intro, and a missing key or 0 shows it.
		/// </summary>
		private const string DONT_SHOW_PLAYER_PREFS_PROP = "DontShowForgeIntro";

		#endregion constants

		#region fields

		[SerializeField]
		private Button introDismissedButton;
		[SerializeField]
		private Toggle dontShowToggle;

		public event System.Action Dismissed;

		public bool IsVisible;

		#endregion fields

		#region functions

		private void Awake()
		{
			IsVisible = PlayerPrefs.GetInt(DONT_SHOW_PLAYER_PREFS_PROP, 0) != 1;

			if (IsVisible)
			{
				dontShowToggle.isOn = false;
				gameObject.SetActive(true);

				introDismissedButton.onClick.AddListener(onDismissClicked);
				dontShowToggle.onValueChanged.AddListener(onDontShowToggleChanged);
			}
			else
			{
				gameObject.SetActive(false);
				// Raised inside Awake, so only handlers added before this Awake receive it. Code
				// that subscribes later can read IsVisible instead.
				if (Dismissed != null)
				{
					Dismissed();
				}
			}
		}

		private void onDontShowToggleChanged(bool isOn)
		{
			// Saved as soon as the toggle changes, even if the panel is never dismissed.
			PlayerPrefs.SetInt(DONT_SHOW_PLAYER_PREFS_PROP, isOn ? 1 : 0);
		}

		private void onDismissClicked()
		{
			IsVisible = false;
			gameObject.SetActive(false);

			// Listeners are removed and Awake does not run again, so the panel no longer responds
			// if it is reactivated.
			introDismissedButton.onClick.RemoveAllListeners();
			dontShowToggle.onValueChanged.RemoveAllListeners();

			if (Dismissed != null)
			{
				Dismissed();
			}
		}

		#endregion functions
	}
}
