/*
 * Lays out reward cards in a grid by cloning a template RewardView found among the children. Awake
 * hides the template along with the continue and more texts. AddRewardView configures each clone,
 * parents it under the grid and tracks it so that Clear can destroy them all.
 */
using System.Collections.Generic;
using TMPro;
using Localization;
using UnityEngine;
using UnityEngine.UI;

namespace ChestInventory
{
	public class RewardsGridView : MonoBehaviour
	{
		// Begin Editor vars
		public GridLayoutGroup RewardsGridLayout;
		public Button DismissButton;
		public TextMeshProUGUI ContinueText;
        public LocalizedTextBase LocalizedMoreText;
		// End Editor vars

		RewardView rewardViewReference;
		List<RewardView> rewardViews = new List<RewardView>();

		void Awake()
		{
			rewardViewReference = GetComponentInChildren<RewardView>();
			rewardViewReference.gameObject.SetActive(false);
			this.ContinueText.gameObject.SetActive(false);
		    this.LocalizedMoreText.gameObject.SetActive(false);
		}

		public RewardView AddRewardView(GameObject rewardGameObject, string rewardName = null, string duplicateGoldText = null, bool cardUpgradable = false, bool isNewCard = false)
		{
			// The template is inactive, so the clone is too, and its fields are set before
			// activation runs its Awake.
			RewardView rewardView = Instantiate(rewardViewReference);

			rewardView.DuplicateGoldString = duplicateGoldText; 
			rewardView.CardUpgradable = cardUpgradable;
			rewardView.IsNewCard = isNewCard;

			rewardView.gameObject.SetActive(true);
			rewardView.transform.SetParent(RewardsGridLayout.transform, false);

			rewardView.SetRewardGameObject(rewardGameObject);
			if(rewardName != null)
			{
				rewardView.SetName(rewardName);
			}
			rewardViews.Add(rewardView);

			return rewardView;
		}

		public void Clear()
		{
			for (int i = 0; i < rewardViews.Count; i++)
			{
				// Views already destroyed elsewhere compare equal to null and are skipped.
				if (rewardViews[i] != null)
				{
					Destroy(rewardViews[i].gameObject);
				}
			}

			rewardViews.Clear();
		}
	}
}
