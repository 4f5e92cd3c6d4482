namespace World.Zones
{
    /// <summary>
    /// These are shader constants that allow us to refer to the correct asset.
    /// </summary>
    public static class ZoneShaderConstants
    {
        /// <summary>
        /// These strings must match the shader and property names exactly, since lookups by name
        /// fail otherwise.
        /// </summary>
        public const string ZONE_TERRAIN_SHADER_NAME = "Zone Splat Blob Shadows";
        public const string ZONE_WATER_SHADER_NAME = "Zone Water";
        public const string ZONE_FOG_COLOR_PROP = "_FogColor";
    }
}
