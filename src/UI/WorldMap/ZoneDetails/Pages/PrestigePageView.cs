/*
 * Exposes the prestige layout view to PrestigePageController through the inspector.
 */
using UI.WorldMap.ZoneDetails.Pages.Prestige;
using UnityEngine;

namespace UI.WorldMap.ZoneDetails.Pages
{
	public class PrestigePageView : MonoBehaviour
	{
        public PrestigeUIView PrestigeUIView;
	}
}
