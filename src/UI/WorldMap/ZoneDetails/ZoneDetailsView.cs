/*
 * Unity component that holds the zone details panel's pages, tab buttons and texts, and exposes
 * the setters the controller calls. ShowPage activates just the requested page object and marks
 * the matching tab as selected. Each time the object is enabled, it waits until the end of the
 * frame and then calls ReStack on the close button's back-button component. If the object is
 * disabled before then, that pending call is stopped.
 */
using System.Collections;
using TMPro;
using UI.WorldMap.ZoneDetails.Navigation;
using UI.WorldMap.ZoneDetails.Pages;
using UnityEngine;
using UnityEngine.UI;

namespace UI.WorldMap.ZoneDetails
{
	public class ZoneDetailsView : MonoBehaviour
	{
		public OverviewPageView OverviewPageView;
		public GuildiansPageView GuildiansPageView;
		public PrestigePageView PrestigePageView;
		public ZoneLockedPageView ZoneLockedPageView;

		[SerializeField] private TextMeshProUGUI zoneNameText;
		[SerializeField] private TextMeshProUGUI pageNameText;

		public TabButton NextZoneButton;
		public TabButton PrevZoneButton;
		public TabButton OverviewZoneTabButton;
		public TabButton GuildiansTabButton;
		public TabButton PrestigeTabButton;
		public Button TravelButton;
		public Button CloseButton = null;

		private Coroutine restackCoRoutine = null;

		private void OnEnable()
		{
			// The ReStack call is deferred to the end of the frame rather than made here. The
			// handle is cleared when the coroutine finishes or is stopped.
			restackCoRoutine = StartCoroutine(restackCloseButtonOnNextFrame());
		}

		private void OnDisable()
		{
			if(restackCoRoutine != null)
			{
				StopCoroutine(restackCoRoutine);
				restackCoRoutine = null;
			}
		}

		private IEnumerator restackCloseButtonOnNextFrame()
		{
			yield return new WaitForEndOfFrame();
			// The handle is cleared before ReStack, so a later OnDisable does not try to stop a
			// coroutine that has already finished.
			restackCoRoutine = null;
			CloseButton.GetComponent<BackButtonManager.InputKeyBackButton>().ReStack();
		}

		public void ShowPage(ZoneDetailPages zoneDetailPage)
		{
			OverviewPageView.gameObject.SetActive(zoneDetailPage == ZoneDetailPages.Overview);
			OverviewZoneTabButton.SetSelected(zoneDetailPage == ZoneDetailPages.Overview);

			GuildiansPageView.gameObject.SetActive(zoneDetailPage == ZoneDetailPages.Guildians);
			GuildiansTabButton.SetSelected(zoneDetailPage == ZoneDetailPages.Guildians);

			PrestigePageView.gameObject.SetActive(zoneDetailPage == ZoneDetailPages.Prestige);
			PrestigeTabButton.SetSelected(zoneDetailPage == ZoneDetailPages.Prestige);

			// The Locked page has no tab button to mark as selected.
			ZoneLockedPageView.gameObject.SetActive(zoneDetailPage == ZoneDetailPages.Locked);
		}

		public void SetZoneName(string zoneName)
		{
			zoneNameText.text = zoneName;
		}

		public void SetPageName(string pageName)
		{
			pageNameText.text = pageName;
		}

		public void SetDetailTabsInteractable(bool interactable)
		{
			OverviewZoneTabButton.SetInteractable(interactable);
			GuildiansTabButton.SetInteractable(interactable);
			PrestigeTabButton.SetInteractable(interactable);

			// While the tabs are off, the Travel button is hidden, not just made non-interactable.
			TravelButton.gameObject.SetActive(interactable);
		}
	}
}
