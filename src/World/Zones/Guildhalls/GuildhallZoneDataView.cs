/*
 * Label shown over a guildhall: writes the guildian count as "current/max", for example 3/10, and
 * passes the spawn progress straight to the bar's fill amount.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace World.Zones.Guildhalls
{
    public class GuildhallZoneDataView : MonoBehaviour
    {
        [SerializeField] private Image progressBar;
        [SerializeField] private TextMeshProUGUI currentGuildianCount;

        public void SetCurrentGuildianCount(int current, int max)
        {
            currentGuildianCount.text = current + "/" + max;
        }

        public void SetNormalizedProgressToSpawn(float progress)
        {
            progressBar.fillAmount = progress;
        }
    }
}
