/*
 * Builds one selectable option per prestige difficulty by cloning a hidden template under the
 * template's own parent, and stores the clones in an array indexed by each difficulty's integer
 * value.
 */
using System;
using UnityEngine;

namespace UI.WorldMap.ZoneDetails.Pages.Prestige
{
	public class PrestigeListView : MonoBehaviour
	{
		private const string DIFFICULTY_OPTION_SUFFIX = "_DiffiultyOption";
		
		[SerializeField] private PrestigeOptionView prestigeOptionBase;
		[HideInInspector] public PrestigeOptionView[] AllPrestigeOptions;

		public void Awake()
		{
			prestigeOptionBase.gameObject.SetActive(false);
		}

		public void SetupAllPrestigeOptions()
		{
			// Sized by the enum's name count and indexed by casting each value to int, which
			// relies on the values running 0, 1, 2 and so on with no gaps.
			AllPrestigeOptions = new PrestigeOptionView[Enum.GetNames(typeof(global::Prestige.PrestigeDifficultyType)).Length];

			foreach (global::Prestige.PrestigeDifficultyType difficultyType in Enum.GetValues(typeof(global::Prestige.PrestigeDifficultyType)))
			{
				var view = Instantiate(prestigeOptionBase);
				view.transform.SetParent(prestigeOptionBase.transform.parent, false);
				view.gameObject.SetActive(true);
				view.PrestigeLevelSelectedBackground.enabled = false;
				view.PrestigeName.SetToken( global::Prestige.PrestigeConstants.GetLocalizationTokenForDifficulty( difficultyType ) );
				view.SelectPrestigeLevelButton.gameObject.name = difficultyType + "_" + view.SelectPrestigeLevelButton.gameObject.name;
				view.gameObject.SetActive(true);

				AllPrestigeOptions[(int) difficultyType] = view;
				// Names each clone like Stalwart_DiffiultyOption; PrestigeUIController finds the
				// tutorial option by searching this name.
				AllPrestigeOptions[(int) difficultyType].name = difficultyType + DIFFICULTY_OPTION_SUFFIX;
				AllPrestigeOptions[(int) difficultyType].PrestigeDifficultyType = difficultyType;
			}
		}
	}
}
