/*
 * Builds the offline reward list from one template row. The first AddListEntry reuses the
 * template, which Awake hid, and each later call clones it under the same parent.
 */
using Currency;
using UnityEngine;

namespace UI.OfflineProgress
{
    public class OfflineRewardsListView : MonoBehaviour
    {
        [SerializeField] private OfflineRewardListElemView offlineRewardListElemViewRef;

        private void Awake()
        {
            // Hidden so that activeSelf can show whether the template row is still unused.
            offlineRewardListElemViewRef.gameObject.SetActive(false);
        }

        public OfflineRewardListElemView AddListEntry(CurrencyData currencyData, bool useLevelBasedTotals)
        {
            OfflineRewardListElemView offlineRewardListElemView = null;
            // Example: the first call (gold) activates the template and the second (XP)
            // instantiates a copy. SetParent with false keeps the copy's local layout.
            if (!offlineRewardListElemViewRef.gameObject.activeSelf)
            {
                offlineRewardListElemView = offlineRewardListElemViewRef;
                offlineRewardListElemView.gameObject.SetActive(true);
            }
            else
            {
                offlineRewardListElemView = Instantiate(offlineRewardListElemViewRef);
                offlineRewardListElemView.transform.SetParent(offlineRewardListElemViewRef.transform.parent, false);
            }
            offlineRewardListElemView.SetRewardGlyphAndName(currencyData.GetFormattedGlyph(), currencyData.CurrencyName, useLevelBasedTotals);

            return offlineRewardListElemView;
        }
    }
}
