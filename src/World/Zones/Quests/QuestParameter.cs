/*
 * Quest stat parameters; None is -1, so the default zero value is Attack, not None.
 */
namespace World.Zones.Quests
{
  public enum QuestParameter
  {
    None = -1,
    Attack,
    Hitpoints,
    Adventure,
    Recharge,
    CurrencyOutput,
    LootDrop,
    Experience,
    GuildianCount,
  }
}
