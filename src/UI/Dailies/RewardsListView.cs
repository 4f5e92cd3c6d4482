/*
 * Builds and owns the daily reward entries. Clones of a hidden template entry are added under the
 * template's parent and kept in allListElems for lookup by day. Disabling the list destroys every
 * clone and shows the loading image again, so each showing rebuilds from scratch.
 */
using CoRoutine;
using DIFramework;
using Inventory;
using Inventory.BuffCards;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using UI.Commands;

namespace UI.Dailies
{
	public class RewardsListView : MonoBehaviour
	{
		[SerializeField] private RewardListElemView rewardListElemViewRef;
		[SerializeField] private GameObject rewardsContainer;
		[SerializeField] private Image loadingImage;
		public ScrollRect ScrollRect;

		private List<RewardListElemView> allListElems = new List<RewardListElemView>();


		private void OnEnable()
		{
			// The template stays hidden; only its clones are shown.
			rewardListElemViewRef.gameObject.SetActive(false);
			rewardsContainer.gameObject.SetActive(false);
		}

		private void OnDisable()
		{
			foreach (RewardListElemView listElem in allListElems)
			{
				Destroy(listElem.gameObject);
			}

			allListElems.Clear();
			loadingImage.gameObject.SetActive(true);
			rewardsContainer.gameObject.SetActive(false);
		}

		public RewardListElemView AddEntry(string bundleItemID, double count, int day, bool highlightCurrent, bool isClaimable, bool claimed)
		{
			// A claimable entry that is also marked claimed throws instead of being built.
			if (isClaimable)
			{
				if (claimed)
					throw new Exception("Previously claimed reward shouldn't be claimable.");
			}

			RewardListElemView rewardListElemView = Instantiate(rewardListElemViewRef);
			rewardListElemView.gameObject.SetActive(true);
			// The clone is placed beside the template with its local layout values kept.
			rewardListElemView.transform.SetParent(rewardListElemViewRef.transform.parent, false);
			rewardListElemView.SetData(bundleItemID, count, day, highlightCurrent, isClaimable, claimed);

			allListElems.Add(rewardListElemView);

			return rewardListElemView;
		}

		public void ShowRewards()
		{
			loadingImage.gameObject.SetActive(false);
			rewardsContainer.gameObject.SetActive(true);
		}

		/// <summary>
		/// Returns the first entry for that day, or null, such as for the day after the last one.
		/// </summary>
		public RewardListElemView GetListEntryByRewardDay(int day)
		{
			for (int i = 0; i < allListElems.Count; i++)
			{
				if (allListElems[i].Day == day)
					return allListElems[i];
			}

			return null;
		}
	}
}
