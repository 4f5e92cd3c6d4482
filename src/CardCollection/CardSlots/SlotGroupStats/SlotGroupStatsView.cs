/*
 * Lays out stat name/value rows across several stat groups, keeping them roughly balanced in size.
 * Each AddStat picks the group with the fewest rows and raises its count. It then reuses a hidden
 * row from its pool, or clones the template row when none is free. The row is moved under that
 * group's layout root and filled. Clear resets the group counts and hides the pooled rows without
 * destroying them, so later AddStat calls can reuse them.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace CardCollection.CardSlots.SlotGroupStats
{
    public class SlotGroupStatsView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI titleText = null;
        [SerializeField] private StatNameValuePairView statNameValuePairViewRef = null;
        [SerializeField] private StatsGroup[] statsGroups = null;
        /// <summary>
        /// Pool of every row cloned so far. Inactive rows are free for reuse; rows are only added
        /// here and never removed.
        /// </summary>
        private List<StatNameValuePairView> statViews = new List<StatNameValuePairView>();

        private void Awake()
        {
            // The template row stays hidden and is only used as a source for Instantiate.
            statNameValuePairViewRef.gameObject.SetActive(false);
            titleText.text = string.Empty;
        }

        public void SetTitle(string title)
        {
            titleText.text = title;
        }

        public void Clear()
        {
            for (int i = 0; i < statsGroups.Length; i++)
            {
                statsGroups[i].Clear();
            }
            // Rows are hidden rather than destroyed and stay under their old group until AddStat
            // moves them again.
            for (int i = 0; i < statViews.Count; i++)
            {
                statViews[i].gameObject.SetActive(false);
            }
            titleText.text = string.Empty;
        }

        public void AddStat(StatNameValuePair statNameValuePair)
        {
            StatsGroup statsGroup = null;
            int i;
            // cycle to find groups with fewest current stats
            for (i = 0; i < statsGroups.Length; i++)
            {
                // The strict "<" means that on a tie the earlier group in the array wins. For
                // example, with counts 2, 1 and 1, the second group is chosen.
                if (statsGroup == null || statsGroups[i].ElemsCount < statsGroup.ElemsCount)
                {
                    statsGroup = statsGroups[i];
                }
            }

            // There is no group when the array is empty. A stat can only be added when the
            // least-filled group still has room.
            if (statsGroup == null || statsGroup.ElemsCount == statsGroup.MaxElems)
            {
                throw new System.Exception("Stat limit reached.");
            }

            statsGroup.Increment();

            StatNameValuePairView statViewToUse = null;
            // The loop does not stop at the first hit, so when several rows are hidden, the last
            // one in the list is used.
            for (int v = 0; v < statViews.Count; v++)
            {
                if (!this.statViews[v].gameObject.activeSelf)
                {
                    statViewToUse = this.statViews[v];
                }
            }
            if (statViewToUse == null)
            {
                statViewToUse = Instantiate(this.statNameValuePairViewRef);
                this.statViews.Add(statViewToUse);
            }

            // Passing false keeps the row's local layout values instead of its world position, so
            // the group's layout places it.
            statViewToUse.transform.SetParent(statsGroup.LayoutRoot.transform, false);
            // Rows appear within the group in the order they were added.
            statViewToUse.transform.SetAsLastSibling();

            statViewToUse.SetData(statNameValuePair);
            statViewToUse.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Plain data handed to StatNameValuePairView.SetData; Augmented only picks which colour the
    /// value is drawn in.
    /// </summary>
    public struct StatNameValuePair
    {
        public StatNameValuePair(string name, string value, bool augmented)
        {
            StatName = name;
            StatValue = value;
            Augmented = augmented;
        }

        public string StatName;
        public string StatValue;
        public bool Augmented;
    }
}
