/*
 * Builds the quick-nav list by cloning a hidden template row into one of two containers, one for
 * previous zones and one for next zones. It can also play a delayed scale-in reveal of the whole
 * panel. Awake hides and renames the template, so AddView depends on Awake having run. Clear
 * destroys every clone that AddView made but keeps the template. Disabling the panel kills any
 * running reveal and resets the scale to one, so the panel is not left shrunk.
 */
namespace UI.Zone
{
	using System.Collections.Generic;
	using DG.Tweening;
	using UnityEngine;

	public class ZoneQuickNavView : MonoBehaviour
	{
		const float REVEAL_TWEEN_SEC = 0.6f;
		const float REVEAL_DELAY_SEC = 1f;
		const string REFERENCE_NAME = "QuickNavListElemReference";

		[SerializeField] private RectTransform previousZonesContainer;
		[SerializeField] private RectTransform nextZonesContainer;
		[SerializeField] private ZoneQuickNavListElemView zoneQuickNavListElemViewRef;

		private Tween revealTween;
		private string listElemName;

		private List<ZoneQuickNavListElemView> allListElemViews = new List<ZoneQuickNavListElemView>();

		void Awake()
		{
			this.zoneQuickNavListElemViewRef.gameObject.SetActive(false);
			// The template's own name is saved so each clone gets it back, instead of the
			// reference name set on the next line.
			this.listElemName = this.zoneQuickNavListElemViewRef.name;
			this.zoneQuickNavListElemViewRef.name = REFERENCE_NAME;
		}

		void OnDisable()
		{
			if (this.revealTween != null)
			{
				this.revealTween.Kill();
				this.revealTween = null;
			}

			this.transform.localScale = Vector3.one;
		}

		public void Clear()
		{
			for (int i = 0; i < this.allListElemViews.Count; i++)
			{
				// Only clones tracked in the list are destroyed. The template was never added to
				// it, so later AddView calls still work.
				GameObject.Destroy(this.allListElemViews[i].gameObject);
			}

			this.allListElemViews.Clear();
		}

		public ZoneQuickNavListElemView AddView(int oneBasedListIndex, string zoneName, string zoneID, Vector2 direction, bool isNextZone, bool isLocked)
		{
			ZoneQuickNavListElemView listElemView = GameObject.Instantiate(this.zoneQuickNavListElemViewRef) as ZoneQuickNavListElemView;
			listElemView.name = this.listElemName;
			listElemView.gameObject.SetActive(true);

			listElemView.SetData(oneBasedListIndex, zoneName, zoneID, direction, isNextZone, isLocked);
			// worldPositionStays is false, so the row takes on the container's layout instead of
			// keeping its old world position.
			listElemView.transform.SetParent(isNextZone ? this.nextZonesContainer : this.previousZonesContainer, false);

			this.allListElemViews.Add(listElemView);

			return listElemView;
		}

		public void PlayRevealTweenAfterDelay()
		{
			// The panel starts at zero scale. The tween waits 1 second, then grows the panel to
			// full size over 0.6 seconds.
			this.transform.localScale = Vector3.zero;
			this.revealTween = this.transform.DOScale(Vector3.one, REVEAL_TWEEN_SEC).SetEase(Ease.InOutCubic).SetDelay(REVEAL_DELAY_SEC);
		}
	}
}
