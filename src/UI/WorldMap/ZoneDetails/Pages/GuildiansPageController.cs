/*
 * Passes the selected zone to the guildians page's equipped-guildian view, which rebuilds its city
 * panels from it.
 */
using World.Zones;
using UI.WorldMap.ZoneDetails.Pages.Guildians;

namespace UI.WorldMap.ZoneDetails.Pages
{
    public class GuildiansPageController
    {
        private GuildiansPageView guildiansPageView;
        
        public GuildiansPageController(GuildiansPageView guildiansPageView)
        {
            this.guildiansPageView = guildiansPageView;
        }

        public void SetZone(ZoneModel zoneModel)
        {
            guildiansPageView.EquippedGuildiansUIView.Initialize(zoneModel);
        }
    }
}
