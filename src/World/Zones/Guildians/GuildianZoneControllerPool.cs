/*
 * Pools guildian zone controllers. Freeing one clears its model, view, events and dispatcher and
 * marks it despawned, and getting it marks it live again.
 */
using UnityEngine;
using Utils;
using World.Zones.Guildians;

namespace World.Zones.Guildians
{
    public class GuildianZoneControllerPool : ObjectPool<GuildianZoneController>
    {
        protected override GuildianZoneController instantiate()
        {
            return new GuildianZoneController();
        }
        protected override void onFreed(GuildianZoneController instance)
        {
            instance.ResetAndRemoveListeners();
        }
        protected override void onGet(GuildianZoneController instance)
        {
            instance.IsDespawned = false;
        }
    }
}
