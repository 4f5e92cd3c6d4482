/*
 * Lays out reward entries. The template entry, hidden in Awake, is reused as the first entry, and
 * each further entry is a clone of it placed under the same parent. Focus leaves only the chosen
 * entry visible and hides the separator. UnFocus shows every entry again and makes them clickable.
 * Clones are tracked in entries and destroyed when this view is destroyed.
 */
using Inventory.AccountBuffs;
using System.Collections.Generic;
using UnityEngine;

namespace Theatre
{
	public class RewardSelectionView : MonoBehaviour
	{
		[SerializeField] private RewardListElemView rewardListElemViewRef;
		[SerializeField] private GameObject separator;

		/// <summary>
		/// Holds the clones only. The template is never added, so Focus and UnFocus handle it
		/// separately.
		/// </summary>
		private List<RewardListElemView> entries = new List<RewardListElemView>();

		private void Awake()
		{
			rewardListElemViewRef.gameObject.SetActive(false);
			separator.gameObject.SetActive(true);
		}
		
		private void OnDestroy()
		{
			for (int i = 0; i < entries.Count; i++)
			{
				Destroy(entries[i].gameObject);
			}
			entries.Clear();
			rewardListElemViewRef.gameObject.SetActive(false);
		}

		public RewardListElemView AddEntry(AccountBuffItemModel accountBuffItemModel, Sprite sprite, int gemsCost)
		{
			RewardListElemView newListElemView = null;
			
			// An inactive template means it is still unused, so it becomes the first entry. Once
			// it is active, later calls clone it. Three calls give the template plus two clones in
			// entries.
			if (!rewardListElemViewRef.gameObject.activeSelf)
			{
				newListElemView = rewardListElemViewRef;
			}
			else
			{
				newListElemView = Instantiate(rewardListElemViewRef);
				// Passing false keeps the template's local layout values, so the clone sits beside
				// it in the same container.
				newListElemView.transform.SetParent(rewardListElemViewRef.transform.parent, false);
			
				entries.Add(newListElemView);
			}

			// The template starts inactive, so it must be activated before use. The next call then
			// sees it active and clones it.
			newListElemView.gameObject.SetActive(true);
			newListElemView.SetData(accountBuffItemModel, sprite, gemsCost);
			newListElemView.SetInteractable(true);
			newListElemView.SetApplied(false);
			return newListElemView;
		}

		public void Focus(RewardListElemView listElemView)
		{
			separator.SetActive(false);
			
			rewardListElemViewRef.gameObject.SetActive(rewardListElemViewRef == listElemView);
			for (int i = 0; i < entries.Count; i++)
			{
				entries[i].gameObject.SetActive(entries[i] == listElemView);
			}
			
			// The focused entry stays visible but no longer accepts clicks. UnFocus turns clicking
			// back on for all entries.
			listElemView.SetInteractable(false);
		}

		public void UnFocus()
		{
			separator.SetActive(true);
			rewardListElemViewRef.gameObject.SetActive(true);
			rewardListElemViewRef.SetInteractable(true);
			for (int i = 0; i < entries.Count; i++)
			{
				entries[i].gameObject.SetActive(true);
				entries[i].SetInteractable(true);
			}
		}
	}
}
