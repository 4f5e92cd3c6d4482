/*
 * Holds one world's map as a Unity asset: world index, map texture, normalized map dimensions and
 * zone placements.
 */
using UnityEngine;

namespace UI.WorldMap
{
    public class WorldMapModel : ScriptableObject
    {
        public const string RESOURCE_PATH = "World/";
        public const string NAME_FORMAT = "world_{0}_map";

        public int WorldIndex;
        public Texture2D MapTexture;
        public Vector2 NormalizedMapDimensions;
        public ZoneMapPlacementData[] ZonePlacements;
    }
}
