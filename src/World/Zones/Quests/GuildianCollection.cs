/*
 * Holds the guildians registered to a quest in an array of 1024 slots filled in order, and answers
 * ability-driven questions about them. Add appends at NumGuildiansRegistered, KillAtIndex nulls a
 * slot and counts a death, and RemoveAll clears everything back to zero. This class decrements
 * neither counter anywhere else, so indices stay stable until RemoveAll. The query methods walk
 * slots 0 to NumGuildiansRegistered-1 and skip empty and often despawned or ability-disabled
 * slots. They then sum ability amounts or roll random chances against them.
 */
using Inventory.Cards.Guildians.Abilities;
using Inventory.Guildians;
using UnityEngine;
using Utils;
using World.Zones.Guildians;

namespace World.Zones.Quests
{
    public class GuildianCollection
    {
        public int NumGuildiansRegistered;
        public int NumGuildiansDead;
        public GuildianZoneController[] GuildianZoneControllers;
        /// <summary>
        /// True when every registered guildian has been killed through KillAtIndex. It is also true
        /// for an empty collection, since 0 equals 0.
        /// </summary>
        public bool AllGuildiansDead { get { return NumGuildiansDead == NumGuildiansRegistered; } }

        public GuildianCollection()
        {
            GuildianZoneControllers = new GuildianZoneController[1024];
        }

        public void Add(GuildianZoneController guildianZoneController)
        {
            // There is no bounds check: the 1025th Add throws IndexOutOfRangeException. Slots are
            // reused only after RemoveAll.
            GuildianZoneControllers[NumGuildiansRegistered] = guildianZoneController;
            ++NumGuildiansRegistered;
        }

        public GuildianZoneController Get(int index)
        {
            return GuildianZoneControllers[index];
        }

        public void KillAtIndex(int index)
        {
            // Clears any disabled-abilities flag on the guildian's model before the slot is
            // nulled. The slot must still be occupied here, or the access throws.
            if (!GuildianZoneControllers[index].IsGuildianZoneModelNull)
                GuildianZoneControllers[index].GuildianZoneModel.GuildianAbilitiesDisabled = false;

            GuildianZoneControllers[index] = null;
            // Dead slots stay inside NumGuildiansRegistered, so every loop still visits them and
            // has to skip nulls.
            ++NumGuildiansDead;
        }

        public void RemoveAll()
        {
            for (int i = 0; i < NumGuildiansRegistered; ++i)
            {
                // Applies the same flag reset as KillAtIndex to each slot that is still occupied.
                if(GuildianZoneControllers[i] != null && GuildianZoneControllers[i].GuildianZoneModel != null)
                   GuildianZoneControllers[i].GuildianZoneModel.GuildianAbilitiesDisabled = false;

                GuildianZoneControllers[i] = null;
            }

            NumGuildiansRegistered = 0;
            NumGuildiansDead = 0;
        }

        public void PlayGuildianProgressAnimation(GuildianZoneController guildianZoneController, Vector3 targetWorldPosition, QuestType questType)
        {
            // Null or viewless controllers are skipped silently.
            if (guildianZoneController == null || guildianZoneController.GuildianZoneView == null)
                return;

            // Battle, MiniBoss and Boss play the attack animation, and any type not listed only
            // logs a warning.
            switch (questType)
            {
                case QuestType.Battle:
                case QuestType.MiniBoss:
                case QuestType.Boss:
                    guildianZoneController.Attack(targetWorldPosition);
                    break;
                case QuestType.Explore:
                    guildianZoneController.Explore(targetWorldPosition);
                    break;
                case QuestType.Special:
                    guildianZoneController.Idle(targetWorldPosition);
                    break;
                default:
                    Debug.LogWarning("Unhandled QuestType in playGuildianAnimationFromQuestType");
                    break;
            }
        }

        public void PlayGuildianProgressAnimOnAll(Vector3 targetWorldPosition, QuestType questType)
        {
            for (int i = 0; i < NumGuildiansRegistered; ++i)
                PlayGuildianProgressAnimation(GuildianZoneControllers[i], targetWorldPosition, questType);
        }

        public double GetTotalHealAll()
        {
            return getTotalAbilityAmount(GuildianAbilityType.HealAll);
        }

        public double GetTotalDefendAll()
        {
            return getTotalAbilityAmount(GuildianAbilityType.DefendAll);
        }

        public double GetTotalExploreAll()
        {
            return getTotalAbilityAmount(GuildianAbilityType.ExploreAll);
        }

        /// <summary>
        /// The summed NodeGoldReward amounts act as a ratio. For example, 0.1 plus 0.25 gives 0.35,
        /// so a base of 200 yields 70, and the result is 0 when no guildian has the ability.
        /// </summary>
        public double GetTotalBonusGold(double baseGoldAmount)
        {
            double goldRatio = getTotalAbilityAmount(GuildianAbilityType.NodeGoldReward);
            return baseGoldAmount * goldRatio;
        }

        /// <summary>
        /// Each enabled guildian of the given type rolls once, and each success adds
        /// AmountLevelScale to a multiplier that starts at 1. Chance and scale come only from the
        /// first eligible guildian of that type. For example, chance 0.3, scale 0.5 and two
        /// successes among three guildians give 2.0.
        /// </summary>
        public double GetNodeOutputMultiplierFromAbility(GuildianType guildianType, GuildianAbilityType abilityType)
        {
            // -1 marks a chance not yet looked up; a looked-up value below zero is handled the
            // same as not found.
            double chance = -1d;
            double outputMult = 1d;
            double amountLevelScale = 0d;

            for (int i = 0; i < NumGuildiansRegistered; ++i)
            {
                // Empty, despawned or disabled slots neither roll nor supply the chance.
                if(GuildianZoneControllers[i] == null || GuildianZoneControllers[i].IsDespawned || GuildianZoneControllers[i].GuildianZoneModel.GuildianAbilitiesDisabled)
                    continue;

                if (GuildianZoneControllers[i].GuildianZoneModel.GuildianItemModel.GuildianType == guildianType)
                {
                    if (chance < 0d)
                    {
                        GuildianAbilityBase[] guildianAbilities = GuildianZoneControllers[i].GuildianZoneModel.GuildianItemModel.GetActiveAbilities();

                        for (int guilAbilIndex = 0; guilAbilIndex < guildianAbilities.Length; ++guilAbilIndex)
                        {
                            if (guildianAbilities[guilAbilIndex].GuildianAbilityType == abilityType)
                            {
                                chance = guildianAbilities[guilAbilIndex].GetLeveledAmount(0);
                                amountLevelScale = guildianAbilities[guilAbilIndex].AmountLevelScale;
                                break;
                            }
                        }

                        // If the first matching guildian lacks the ability, the method returns 1
                        // without checking other guildians of that type.
                        if (chance < 0d)
                            return outputMult;
                    }

                    // The roll passes when the random value is at or below the chance.
                    if (NumberUtils.GetRandomNormalizedFloat() <= chance)
                        outputMult += amountLevelScale;
                }
            }    

            return outputMult;
        }

        public double GetTotalBonusXP(double baseXpAmount)
        {
            double xpRatio = getTotalAbilityAmount(GuildianAbilityType.XpBoost);
            return baseXpAmount * xpRatio;
        }

        /// <summary>
        /// Only an enabled Cleric with HealAllToFullOnDeath can trigger, rolling once against its
        /// first such ability. On success, double.MaxValue is passed to ApplyHealing for each live
        /// guildian, and the method returns true.
        /// </summary>
        public bool ApplyHealAllOnDeath(GuildianZoneController dyingGuildianZoneController)
        {
            if (dyingGuildianZoneController.GuildianZoneModel.GuildianAbilitiesDisabled)
                return false;

            GuildianItemModel guildianItemModel = dyingGuildianZoneController.GuildianZoneModel.GuildianItemModel;
            if (guildianItemModel.GuildianType != GuildianType.Cleric)
                return false;

            GuildianAbilityBase[] guildianAbilities = guildianItemModel.GetActiveAbilities();
            bool shouldDoAbility = false;

            for(int i = 0; i < guildianAbilities.Length; ++i)
            {
                if (guildianAbilities[i].GuildianAbilityType == GuildianAbilityType.HealAllToFullOnDeath)
                {
                    shouldDoAbility = NumberUtils.GetRandomNormalizedFloat() <= guildianAbilities[i].GetLeveledAmount(0);
                    break;
                }
            }
            
            if (!shouldDoAbility)
                return false;

            // The dying guildian is included too, unless its slot is already null or it is
            // despawned.
            for (int i = 0; i < NumGuildiansRegistered; ++i)
            {
                GuildianZoneController guildianZoneController = GuildianZoneControllers[i];
                if (guildianZoneController != null && !guildianZoneController.IsDespawned)
                    guildianZoneController.ApplyHealing(double.MaxValue);
            }

            return true;
        }

        /// <summary>
        /// Knights roll in slot order using the chance of the first enabled Knight, and the first
        /// success returns true. If that first Knight lacks DeflectAllDamage, no other Knight is
        /// checked.
        /// </summary>
        public bool IsAllDamageDeflected()
        {
            double chance = -1d;

            for (int i = 0; i < NumGuildiansRegistered; ++i)
            {
                GuildianZoneController guildianZoneController = GuildianZoneControllers[i];
                if (guildianZoneController == null || guildianZoneController.IsDespawned || guildianZoneController.GuildianZoneModel.GuildianAbilitiesDisabled)
                    continue;

                if (guildianZoneController.GuildianZoneModel.GuildianItemModel.GuildianType == GuildianType.Knight)
                {
                    GuildianItemModel guildianItemModel = guildianZoneController.GuildianZoneModel.GuildianItemModel;
                    if (chance < 0d)
                    {
                        GuildianAbilityBase[] guildianAbilities = guildianItemModel.GetActiveAbilities();

                        for (int guilAbilIndex = 0; guilAbilIndex < guildianAbilities.Length; ++guilAbilIndex)
                        {
                            if (guildianAbilities[guilAbilIndex].GuildianAbilityType == GuildianAbilityType.DeflectAllDamage)
                            {
                                chance = guildianAbilities[guilAbilIndex].GetLeveledAmount(0);
                                break;
                            }
                        }

                        if (chance < 0d)
                            return false;
                    }

                    if (NumberUtils.GetRandomNormalizedFloat() <= chance)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// No random roll here: any enabled DarkKnight with the AttackOnDeath ability qualifies.
        /// </summary>
        public bool IsApplyingAttackOnDeath(GuildianZoneController guildianZoneController)
        {
            if (guildianZoneController.GuildianZoneModel.GuildianAbilitiesDisabled)
                return false;

            if (guildianZoneController.GuildianZoneModel.GuildianItemModel.GuildianType != GuildianType.DarkKnight)
                return false;

            GuildianAbilityBase[] guildianAbilities = guildianZoneController.GuildianZoneModel.GuildianItemModel.GetActiveAbilities();

            for(int i = 0; i < guildianAbilities.Length; ++i)
            {
                if (guildianAbilities[i].GuildianAbilityType == GuildianAbilityType.AttackOnDeath)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A successful roll makes the multiplier grow with enemy count. For example, scale 0.1 and
        /// 4 enemies give 1.4. A failed roll moves on to any later ability of that type, and if
        /// none passes the result is 1.
        /// </summary>
        public float GetEnemyCountDamageMultiplier(GuildianZoneController guildianZoneController, int numEnemies)
        {
            if (guildianZoneController.GuildianZoneModel.GuildianAbilitiesDisabled)
                return 1f;

            GuildianAbilityBase[] guildianAbilities = guildianZoneController.GuildianZoneModel.GuildianItemModel.GetActiveAbilities();

            for (int i = 0; i < guildianAbilities.Length; ++i)
            {
                if (guildianAbilities[i].GuildianAbilityType == GuildianAbilityType.EnemyCountDamageMult)
                {
                    if (NumberUtils.GetRandomNormalizedFloat() <= guildianAbilities[i].GetLeveledAmount(0))
                        return 1f + (numEnemies * guildianAbilities[i].AmountLevelScale);
                }
            }

            return 1f;
        }

        /// <summary>
        /// Sums BuffedAndLeveledAmount over matching abilities of each live, enabled guildian, so
        /// one guildian with two matching abilities contributes twice.
        /// </summary>
        private double getTotalAbilityAmount(GuildianAbilityType guildianAbilityType)
        {
            double rv = 0d;
            for (int i = 0; i < NumGuildiansRegistered; ++i)
            {
                GuildianZoneController guildianZoneController = GuildianZoneControllers[i];
                if (guildianZoneController == null || guildianZoneController.IsDespawned)
                        continue;

                if (guildianZoneController.GuildianZoneModel.GuildianAbilitiesDisabled)
                    continue;

                GuildianAbilityBase[] abilities = guildianZoneController.GuildianZoneModel.GuildianItemModel.GetActiveAbilities();
                foreach (GuildianAbilityBase guildianAbilityBase in abilities)
                {
                    if (guildianAbilityBase != null && guildianAbilityBase.GuildianAbilityType == guildianAbilityType)
                        rv += guildianAbilityBase.BuffedAndLeveledAmount;
                }
            }

            return rv;
        }
    }
}
