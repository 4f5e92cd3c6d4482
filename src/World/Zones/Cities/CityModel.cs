using System;
using World.Zones.Guildhalls;
using World.Zones.Quests;

namespace World.Zones.Cities
{
    /// <summary>
    /// Serialized city layout data for a zone.
    /// </summary>
    [Serializable]
    public class CityModel
    {
        public const string RESOURCE_PATH = "Cities/";
        /// <summary>
        /// Asset paths are used with the AssetDatabase; the RESOURCE_PATH constants are their paths
        /// relative to Resources for Resources.Load.
        /// </summary>
        public const string DATA_ASSET_PATH = "Assets/_/Resources/Cities/data/";
        public const string MESH_ASSET_PATH = "Assets/_/Resources/Cities/fbx/";
        public const string MESH_RESOURCE_PATH = "Cities/fbx/";
        public const string TEX_ASSET_PATH = "Assets/_/Resources/Cities/tex/";
        public const string TEX_RESOURCE_PATH = "Cities/tex/";
        public const string MAT_ASSET_PATH = "Assets/_/Resources/Cities/mat/";
        public const string MAT_RESOURCE_PATH = "Cities/mat/";

        public string ID;
        /// <summary>
        /// -1 until assigned; compared against OwnerCityZoneBasedIndex to match adventurers to this
        /// city.
        /// </summary>
        public int ZoneBasedIndex = -1;
        public GuildhallModel[] GuildhallModels;
        public QuestNodeModel[] QuestNodeModels;

        /// <summary>
        /// Set at runtime.
        /// </summary>
        [NonSerialized]
        public string ParentZoneID;
    }
}
