/*
 * Hides its own game object when the dismiss button is clicked.
 */
namespace Transmute {

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class ServerErrorView : MonoBehaviour {
	[SerializeField]
	private Button dismissButton;
	void Awake() {
		this.dismissButton.onClick.AddListener(this.OnDismissed);
	}

	private void OnDismissed() {
		this.gameObject.SetActive(false);
	}
}
}
