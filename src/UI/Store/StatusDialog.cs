/*
 * A status message dialog whose cancel button appears only after eight seconds of being shown.
 * Enabling it starts the delay coroutine, and Close hides the dialog and stops a delay that is
 * still pending.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Store
{
	public class StatusDialog : MonoBehaviour
	{
		private const float CANCEL_BUTTON_DELAY_SEC = 8f;

		public Button CancelButton;

		[SerializeField]
		private TextMeshProUGUI messageText;

		private IEnumerator cancelButtonEnumerator;

		public void ShowMessage(string message)
		{
			messageText.text = message;
			// Activating runs OnEnable, which starts the delay; if the dialog was already active,
			// no new delay starts.
			base.gameObject.SetActive(value: true);
			CancelButton.gameObject.SetActive(value: false);
		}

		private void OnEnable()
		{
			cancelButtonEnumerator = showCancelAfterDelay();
			StartCoroutine(cancelButtonEnumerator);
		}

		private IEnumerator showCancelAfterDelay()
		{
			yield return new WaitForSeconds(8f);
			// Cleared here so Close does not try to stop a coroutine that has already finished.
			cancelButtonEnumerator = null;
			CancelButton.gameObject.SetActive(value: true);
		}

		public void Close()
		{
			base.gameObject.SetActive(value: false);
			if (cancelButtonEnumerator != null)
			{
				StopCoroutine(cancelButtonEnumerator);
			}
		}
	}
}
