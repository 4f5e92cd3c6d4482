/*
 * Pools guildian zone models, each built with a three-turn walk and reset each time it is taken
 * from the pool.
 */
using UnityEngine;
using Utils;

namespace World.Zones.Guildians
{
    public class GuildianZoneModelPool : ObjectPool<GuildianZoneModel>
    {
        protected override void onGet(GuildianZoneModel instance)
        {
            instance.Reset();
        }
        protected override GuildianZoneModel instantiate()
        {
            return new GuildianZoneModel(3); //three turns to walk
        }
        /// <summary>
        /// Nothing is cleared on free; a freed model keeps its state until it is next taken and
        /// reset.
        /// </summary>
        protected override void onFreed(GuildianZoneModel instance)
        {
        }
    }
}
