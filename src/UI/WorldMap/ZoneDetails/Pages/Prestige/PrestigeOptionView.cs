/*
 * Holds the widgets of one prestige option row and reports its button clicks through
 * OnPrestigeLevelSelected, passing itself so one handler can serve every row.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using Localization;

namespace UI.WorldMap.ZoneDetails.Pages.Prestige
{
	public class PrestigeOptionView : MonoBehaviour
	{
		public Image PrestigeProgressImage;
		public Image PrestigeLockedImage;
		public Image PrestigeLevelSelectedBackground;
		public Image ActiveDifficultyImage;
		public TMProLocalizedText PrestigeName;
		public Button SelectPrestigeLevelButton;
		[HideInInspector] public global::Prestige.PrestigeDifficultyType PrestigeDifficultyType;

		public event Action<PrestigeOptionView> OnPrestigeLevelSelected;

		private void Awake()
		{
			SelectPrestigeLevelButton.onClick.AddListener(PrestigeLevelSelected);
		}

		private void PrestigeLevelSelected()
		{
			OnPrestigeLevelSelected?.Invoke(this);
		}

		/// <summary>
		/// normalizedPRogress is the boss progress for this difficulty from 0 to 1, used directly
		/// as the fill of the progress image; isLocked shows or hides the lock icon.
		/// </summary>
		public void SetData(float normalizedPRogress, bool isLocked)
		{
			PrestigeProgressImage.fillAmount = normalizedPRogress;
			SetLockedState(isLocked);
		}

		public void SetLockedState(bool isLocked)
		{
			PrestigeLockedImage.gameObject.SetActive(isLocked);
		}
		
		public void SetActiveImageState(bool active)
		{
			ActiveDifficultyImage.gameObject.SetActive(active);
		}
	}
}
