/*
 * Builds star-stat rows by cloning a template that is hidden on Awake. Each clone goes under the
 * template's parent, is made active, and is filled with its stat data.
 */
namespace GuildianRuins.Monolith.StarPoints
{
    using UnityEngine;

    public class StarStatListView : MonoBehaviour
    {
        [SerializeField]
        private StarStatListElemView starStatListElemViewRef;

        void Awake()
        {
            starStatListElemViewRef.gameObject.SetActive(false); // hide the original copy
        }

        public StarStatListElemView AddListEntry(Inventory.Guildians.GuildianStat guildianStat,
                                                 int numUpgrades, int numStarPointsSpent, int nextStarPointCost)
        {
            StarStatListElemView listEntry = Instantiate(starStatListElemViewRef);
            // Passing false keeps the clone's local layout instead of its world position.
            listEntry.transform.SetParent(starStatListElemViewRef.transform.parent, false);
            listEntry.gameObject.SetActive(true);

            listEntry.SetStatData(guildianStat, numUpgrades, numStarPointsSpent, nextStarPointCost);

            return listEntry;
        }
    }
}
