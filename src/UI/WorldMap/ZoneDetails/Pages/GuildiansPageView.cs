/*
 * Links the guildians page to its equipped-guildian view.
 */
using UnityEngine;
using UI.WorldMap.ZoneDetails.Pages.Guildians;

namespace UI.WorldMap.ZoneDetails.Pages
{
    public class GuildiansPageView : MonoBehaviour
    {
        public EquippedGuildiansUIView EquippedGuildiansUIView;
    }
}
