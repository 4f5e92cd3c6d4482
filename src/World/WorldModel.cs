/*
 * Keeps the world's zone models: the full set, with an ID lookup that is rebuilt whenever the set
 * is assigned, and the list of active models. Each activation is announced through ZoneModelAdded.
 */
using System;
using System.Collections.Generic;

namespace World
{
    public class WorldModel
    {
        public event Action<Zones.ZoneModel> ZoneModelAdded;

        public Zones.ZoneModel[] AllZoneModels
        {
            get
            {
                return allZoneModels;
            }
            // Assignment clears and rebuilds the ID map. Duplicate IDs throw from Dictionary.Add,
            // and a null array throws on Length after the map has been cleared.
            set
            {
                allZoneModels = value;
                zoneIdToModel.Clear();
                for (int i = 0; i < allZoneModels.Length; i++)
                {
                    zoneIdToModel.Add(allZoneModels[i].ID, allZoneModels[i]);
                }
            }
        }
        private Zones.ZoneModel[] allZoneModels;

        public bool IsApplyingOfflineProgress;
        public int Index;

        public List<Zones.ZoneModel> ActiveZoneModels = new List<Zones.ZoneModel>();
        Dictionary<string, Zones.ZoneModel> zoneIdToModel = new Dictionary<string, Zones.ZoneModel>();

        public void AddActiveZoneModel(Zones.ZoneModel zoneModel)
        {
            // Activating a model twice throws instead of raising the event a second time.
            if (ActiveZoneModels.Contains(zoneModel))
            {
                throw new Exception("WorldModel already contains active ZoneModel with ID " + zoneModel.ID);
            }
            ActiveZoneModels.Add(zoneModel);

            if (ZoneModelAdded != null)
            {
                ZoneModelAdded(zoneModel);
            }
        }

        /// <summary>
        /// Returns null for an unknown ID.
        /// </summary>
        public Zones.ZoneModel GetZoneModelByID(string zoneID)
        {
            if (zoneIdToModel.ContainsKey(zoneID))
            {
                return zoneIdToModel[zoneID];
            }
            return null;
        }

        /// <summary>
        /// Compares by reference, so a different instance with the same ID counts as inactive.
        /// </summary>
        public bool IsZoneModelActive(Zones.ZoneModel zoneModel)
        {
            for (int i = 0; i < ActiveZoneModels.Count; i++)
            {
                if (ActiveZoneModels[i] == zoneModel)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
