using System;

using Inventory.Guildians;

namespace World.Zones.Quests.QuestAbilities
{
    [Serializable]
    public struct QuestAbilityParams
    {
        /// <summary>
        /// This is the type of guildian that we will be applying this ability to.
        /// </summary>
        public GuildianType GuildianType;
        /// <summary>
        /// The value used by the ability for the guildian type above.
        /// </summary>
        public float AbilityAmount;
    }

}
