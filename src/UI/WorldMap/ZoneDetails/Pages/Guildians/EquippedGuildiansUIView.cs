/*
 * Lays out one panel per city of a zone, pooling panels the same way the city view pools guildhall
 * slots. All panels are hidden first. The first N panels are then reused or cloned from the hidden
 * template, and each is initialized with its city before being shown.
 */
using UnityEngine;
using UI.WorldMap.ZoneDetails.Pages.Guildians;
using System.Collections.Generic;
using World.Zones;

namespace UI.WorldMap.ZoneDetails.Pages.Guildians
{
    public class EquippedGuildiansUIView : MonoBehaviour
    {
        private const float CITY_PANEL_LIST_OFFSET_X = 786f;

        [SerializeField]
        private CityEquippedGuildiansUIView initialEquippedCity;

        private ZoneModel currentZoneModel;

        [HideInInspector]
        public List<CityEquippedGuildiansUIView> CityEquippedGuildiansUIViews;

        public void Awake()
        {
            initialEquippedCity.gameObject.SetActive(false);
        }

        public void Initialize(ZoneModel zoneModel)
        {
            currentZoneModel = zoneModel;

            // Hiding every panel first keeps leftovers from a zone with more cities switched off.
            for (int x = 0; x < CityEquippedGuildiansUIViews.Count; x++)
            {
                CityEquippedGuildiansUIViews[x].gameObject.SetActive(false);
            }

            for (int i = 0; i < currentZoneModel.CityModels.Length; i++)
            {
                CityEquippedGuildiansUIView cityEquippedGuildians = null;
                if (CityEquippedGuildiansUIViews.Count <= i)
                {
                    cityEquippedGuildians = Instantiate(initialEquippedCity);
                    cityEquippedGuildians.transform.SetParent(initialEquippedCity.transform.parent, false);
                    CityEquippedGuildiansUIViews.Add(cityEquippedGuildians);
                }
                else
                {
                    cityEquippedGuildians = CityEquippedGuildiansUIViews[i];
                }

                // Each panel is filled before it is activated, so it appears with the current
                // zone's guildhall slots.
                cityEquippedGuildians.Initialize(currentZoneModel.CityModels[i]);
                cityEquippedGuildians.gameObject.SetActive(true);
            }
        }
    }
}
