/*
 * Shows a list of unlock conditions separated by or texts, pooling clones of two hidden templates.
 * Clear deactivates every clone. AddConditionsFromKeys reuses inactive clones before instantiating
 * new ones under the template's parent, so the pools only grow.
 */
using System;
using System.Collections.Generic;
using Localization;
using TMPro;
using UnityEngine;

namespace UI.WorldMap.ZoneDetails.Pages
{
	public class ZoneLockedPageView : MonoBehaviour
	{
		[SerializeField] private LocalizedTextBase unlockConditionTextRef;
		[SerializeField] private TextMeshProUGUI orTextRef;

        /// <summary>
        /// Counts the conditions shown since the last Clear; it decides whether an or text goes
        /// before the next condition.
        /// </summary>
        private int numVisibleConditions;

		private List<LocalizedTextBase> unlockConditions = new List<LocalizedTextBase>();
		private List<TextMeshProUGUI> orTexts = new List<TextMeshProUGUI>();

		private void Start()
		{
			// The templates stay hidden and outside the pools, so they are only ever cloned.
			this.unlockConditionTextRef.gameObject.SetActive(false);
			this.orTextRef.gameObject.SetActive(false);
		}

        public void Clear()
        {
        	for (int i = 0; i < this.unlockConditions.Count; i++)
			{
				this.unlockConditions[i].gameObject.SetActive(false);
			}

			for (int i = 0; i < this.orTexts.Count; i++)
			{
				this.orTexts[i].gameObject.SetActive(false);
			}

			this.numVisibleConditions = 0;
        }

		public void AddConditionsFromKeys(List<string> nodes, List<string> zoneNames)
		{
            // The lists are paired by index, so unequal counts throw before anything is cleared.
            if (nodes.Count != zoneNames.Count)
            {
                throw new Exception("node and zoneName mismatch.");
            }

			// Clear current layout.
			this.Clear();

            for (int i = 0; i < zoneNames.Count; i++)
            {
                // Check to see if there is another condition in the layout.
				if (this.numVisibleConditions > 0)
				{
					TextMeshProUGUI orText = null;
					for (int j = 0; j < this.orTexts.Count; j++)
					{
						if (!this.orTexts[j].gameObject.activeSelf)
						{
							orText = this.orTexts[j];
							break;
						}
					}

                    if (orText == null)
					{
						orText = Instantiate(this.orTextRef);
						orText.transform.SetParent(this.orTextRef.transform.parent, false);
						orTexts.Add(orText);
					}

					orText.gameObject.SetActive(true);
				}

				LocalizedTextBase unlockCondition = null;
				for (int j = 0; j < this.unlockConditions.Count; j++)
				{
					if (!this.unlockConditions[j].gameObject.activeSelf)
					{
						unlockCondition = this.unlockConditions[j];
						break;
					}
				}

                if (unlockCondition == null)
				{
					unlockCondition = Instantiate(this.unlockConditionTextRef);
					unlockCondition.transform.SetParent(this.unlockConditionTextRef.transform.parent, false);
					unlockConditions.Add(unlockCondition);
				}

				unlockCondition.gameObject.SetActive(true);
                // The replacements go zone name first, then node, matching the order
                // ZoneLockedPageController fills the lists.
                unlockCondition.UpdateReplacements(new[] { zoneNames[i], nodes[i] });
				this.numVisibleConditions++;
            }
		}
	}
}
