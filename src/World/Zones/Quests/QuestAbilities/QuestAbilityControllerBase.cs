/*
 * Abstract base for quest abilities. The four public fields are never assigned here, so whoever
 * creates a controller must fill in QuestModel, GuildianCollection and QuestAbilityParams before
 * progress, recharge or completion is queried. Subclasses set the turn type in their constructors.
 */
using UnityEngine;
using World.Zones.Guildians;

namespace World.Zones.Quests.QuestAbilities {
    public abstract class QuestAbilityControllerBase {
        public QuestModel QuestModel;
        public GuildianCollection GuildianCollection;
        public QuestAbilityParams QuestAbilityParams;
        /// <summary>
        /// Each subclass sets this in its constructor; RallyPointController uses Pre.
        /// </summary>
        public QuestAbilityTurnType QuestAbilityTurnType;

        public abstract string Name { get; }
        public abstract string Description { get; }
        public abstract Color Color { get; }

        public abstract bool DoAbilityProgress (GuildianZoneController guildianZoneController);

        public abstract void DoAbilityRecharge (GuildianZoneController guildianZoneController);

        public abstract bool IsAbilityCompleted ();
    }
}
