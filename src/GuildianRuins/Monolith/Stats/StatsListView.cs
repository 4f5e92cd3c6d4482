/*
 * Holds the stat rows, the star-points button and the star-points used badge. The first row reuses
 * the template itself, and later rows are clones placed under the same parent. A count of zero
 * hides the badge; any other count shows it and replays its particles.
 */
namespace GuildianRuins.Monolith.Stats
{
    using UnityEngine;
    using System.Collections.Generic;
    using System;
    using UnityEngine.UI;
    using Object = UnityEngine.Object;
    using TMPro;

    public class StatsListView : MonoBehaviour
    {
        public Button ShowStarPointsButton;

        [SerializeField]
        private StatsListElemView statsListElemViewRef;
        [SerializeField]
        private TextMeshProUGUI numStarPointsUsedText;
        [SerializeField]
        private Image numStarPointsUsedContainer;
        [SerializeField]
        private ParticleSystem numStarPointsChangedParticles;

        private List<StatsListElemView> allListEntries = new List<StatsListElemView>();

        void Awake()
        {
            numStarPointsChangedParticles.gameObject.SetActive(false);
        }

        public void SetStarPointsUsed(int numStarPointsUsed)
        {
            // A count of zero hides the badge and leaves its particles as they are.
            if (numStarPointsUsed == 0)
            {
                numStarPointsUsedContainer.gameObject.SetActive(false);
            }
            else
            {
                numStarPointsUsedText.text = numStarPointsUsed.ToString();
                numStarPointsUsedContainer.gameObject.SetActive(true);
                numStarPointsChangedParticles.gameObject.SetActive(true);
                // Stop and Clear before Play restart the burst from scratch on each nonzero
                // update.
                numStarPointsChangedParticles.Stop();
                numStarPointsChangedParticles.Clear();
                numStarPointsChangedParticles.Play();
            }
        }

        public StatsListElemView AddListEntry(string statName)
        {
            StatsListElemView listEntry = null;
            // Unlike StarStatListView, the template becomes the first row instead of staying
            // hidden.
            if (allListEntries.Count == 0)
            {
                listEntry = statsListElemViewRef;
            }
            else
            {
                listEntry = Object.Instantiate(statsListElemViewRef);
                listEntry.transform.SetParent(statsListElemViewRef.transform.parent, false);
            }

            allListEntries.Add(listEntry);
            listEntry.SetName(statName);

            return listEntry;
        }
    }
}
