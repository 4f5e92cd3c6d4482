/*
 * Holds the scene references of the zone HUD panel. ZoneUIController writes the zone title, the
 * difficulty label and the rate texts into them.
 */
namespace UI.Zone
{
	using Localization;
	using TMPro;
	using UnityEngine;

	public class ZoneUIView : MonoBehaviour
	{
		public const string VIEW_PREFAB_NAME = "ZoneUIView";

		public GameObject TitleObject;
		public TextMeshProUGUI ZoneNameText;
		public GameObject PrestigeDifficultyContainer;
		public TMProLocalizedText PrestigeDifficultyText;
		public LocalizedTextBase GoldGenRateText;
		public LocalizedTextBase XPGenRateText;
	}
}
