/*
 * Drives one zone row in the quick-nav list: a numbered zone name, an arrow that shows whether the
 * zone comes before or after, and a lock state that greys the arrows, shows a lock icon and
 * disables the button. Awake connects the button so a click raises Clicked with the row itself,
 * and a listener reads ZoneID and Direction from it. SetData fills the row and applies the lock
 * state last.
 */
namespace UI.Zone
{
	using System;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	public class ZoneQuickNavListElemView : MonoBehaviour
	{
		public bool IsLocked { get; private set; }

		[HideInInspector] public string ZoneID;
		[HideInInspector] public Vector2 Direction;

		public event Action<ZoneQuickNavListElemView> Clicked;

		[SerializeField] private Button navigateButton;
		[SerializeField] private TextMeshProUGUI zoneNameText;
		[SerializeField] private Image leftImage;
		[SerializeField] private Image rightImage;
		[SerializeField] private Image lockImage;

		private static readonly Color LOCKED_COLOR = new Color(0.7f, 0.7f, 0.7f, 1f);
		private static readonly Color UNLOCKED_COLOR = Color.white;

		void Awake()
		{
			this.navigateButton.onClick.AddListener(this.onNavigateClicked);
		}

		public void SetInteractable(bool interactable)
		{
			// A locked row stays disabled even when the caller asks for interaction.
			// SetLocked(false) is what turns the button on again.
			this.navigateButton.interactable = interactable && !this.IsLocked;
		}
		
		void onNavigateClicked()
		{
			if (this.Clicked != null)
			{
				this.Clicked(this);
			}
		}

		public void SetData(int oneBasedListIndex, string zoneName, string zoneID, Vector2 direction, bool isNextZone, bool isLocked)
		{
			// With index 3 and name "Forest", the label reads "3. Forest".
			this.zoneNameText.text = oneBasedListIndex + ". " + zoneName;
			this.ZoneID = zoneID;

			this.Direction = direction;

			this.leftImage.gameObject.SetActive(!isNextZone);
			this.rightImage.gameObject.SetActive(isNextZone);

			this.SetLocked(isLocked);
		}

		public void SetLocked(bool locked)
		{
			this.IsLocked = locked;
			Color newColor = locked ? LOCKED_COLOR : UNLOCKED_COLOR;
			this.leftImage.color = newColor;
			this.rightImage.color = newColor;
			this.lockImage.gameObject.SetActive(locked);
			this.navigateButton.interactable = !locked;
		}
	}
}
