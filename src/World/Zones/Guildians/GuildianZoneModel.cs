/*
 * Holds a guildian's zone state: its item model, walk and current turn actions, previous and next
 * destinations, and the damage it has taken. Totals for hit points, attack, defense and explore
 * come from the item model's base-and-buffs results. Health is derived from accumulated damage
 * against total hit points rather than stored directly.
 */
using TurnBased;
using Inventory.Guildians;

namespace World.Zones.Guildians
{
    public class GuildianZoneModel
    {
        public GuildianItemModel GuildianItemModel;
        public TurnBasedAction WalkTurnAction;
        /// <summary>
        /// Null while idle; otherwise usually WalkTurnAction, which the controller compares against
        /// by reference.
        /// </summary>
        public TurnBasedAction CurrentTurnAction;

        public GuildianDestination PreviousDestination;
        public GuildianDestination NextDestination;
        public bool GuildianAbilitiesDisabled;

        /// <summary>
        /// Running total of damage taken, reduced by healing and never below zero.
        /// </summary>
        private double damageApplied;
        public GuildianZoneModel(int walkTurns = 3)
        {
            WalkTurnAction = new TurnBasedAction("walk", walkTurns);
            PreviousDestination = new GuildianDestination();
            NextDestination = new GuildianDestination();
        }
        public void SetWalkingTurns(int turns)
        {
            WalkTurnAction.TotalTurnsToComplete = turns;
        }

        public double GetTotalHitpoints()
        {
            return GuildianItemModel.HitPointsBuffQueryResult.BaseAndBuffsTotal;
        }

        public double GetTotalAttack()
        {
            return GuildianItemModel.AttackBuffQueryResult.BaseAndBuffsTotal;
        }

        public double GetTotalDefense()
        {
            return GuildianItemModel.DefenseBuffQueryResult.BaseAndBuffsTotal;
        }
        public double GetTotalExplore()
        {
            return GuildianItemModel.ExploreBuffQueryResult.BaseAndBuffsTotal;
        }

        /// <summary>
        /// Every hit deals at least 1, e.g. 3 damage against 4 defense is raised from -1 to 1. With
        /// 60 hit points and 6 damage taken, the result is 1 - 6/60 = 0.9.
        /// </summary>
        public float ApplyDamageAndGetNormalizedHealth(double damage, int playerLevel, bool ignoreDefense)
        {
            double damageToApply = damage;
            if (!ignoreDefense)
                damageToApply -= GetTotalDefense();
            if (damageToApply < 1)
                damageToApply = 1;
            damageApplied += damageToApply;

            double totalHitPoints = GetTotalHitpoints();
            if (damageApplied >= totalHitPoints)
                return 0f;// dead
            // Only reachable while total hit points are above zero, since zero damage would
            // otherwise have returned above.
            if (damageApplied == 0)
                return 1f; // full health

            return (float)(1 - (damageApplied / totalHitPoints));
        }

        public float ApplyHealingAndGetNormalizedHealth(double healAmount)
        {
            // Healing at least equal to the damage taken restores full health and zeroes the
            // total, so overhealing is not banked.
            if (healAmount >= damageApplied)
            {
                damageApplied = 0;
                return 1f;
            }

            damageApplied -= healAmount;
            double totalHitPoints = GetTotalHitpoints();
            return (float)(1 - (damageApplied / totalHitPoints));
        }
        /// <summary>
        /// Returns the model to its fresh state, with every field cleared except the walk length,
        /// which SetWalkingTurns may have changed.
        /// </summary>
        public void Reset()
        {
            WalkTurnAction.Reset();
            CurrentTurnAction = null;
            PreviousDestination.Clear();
            NextDestination.Clear();
            GuildianItemModel = null;
            damageApplied = 0;
            GuildianAbilitiesDisabled = false;
        }
    }
}
