/*
 * Explicit values Small 0, Medium 1, Large 2 keep serialized sizes stable if reordered.
 */
using System;

namespace World.Zones.Cities
{
    [Serializable]
    public enum CityViewSize
    {
        Small = 0,
        Medium = 1,
        Large = 2
    }

}
