/*
 * Six quest ability kinds, covering regeneration, poison, disabling, healing and RallyPoint,
 * numbered zero to five.
 */
namespace World.Zones.Quests.QuestAbilities
{
    public enum QuestAbilityType
    {
        NoGuildianRegenPercentageAbility,
        AlwaysRegenPercentageAbility,
        PoisonGuildianAbilityController,
        DisableGuildianAbilities,
        HealAllGuildians,
        RallyPoint,
    }
}
