/*
 * Tracks the player's level and the experience earned toward the next level, using the curve in
 * GetExperienceNeeded. AddExperience adds to the in-level amount, and CheckOnLevelUp spends it on
 * as many level-ups as it covers. Each level-up goes through SetLevel, which clamps the level,
 * refreshes the cached reciprocal used by GetNormalizedExperienceForLevel, rebuilds the cumulative
 * total and raises LevelUpdated.
 */
using System;
using Tutorial;
using Inventory;
using World;
using UnityEngine;

namespace Player
{
    public class PlayerLevelModel
    {
        //A + x^B where:
        //A = LEVEL_ONE_EXPERIENCE_BASE
        //B = LEVEL_EXPONENT_BASE + x * LEVEL_EXPONENT_MULTIPLIER
        private const double LEVEL_ONE_EXPERIENCE_BASE = 10d;
        private const double LEVEL_EXPONENT_BASE = 4.1d;
        private const double LEVEL_EXPONENT_MULTIPLIER = 0.00136;

        public event Action<double> ExperienceAmountUpdated;
        public event Action<double> LevelUpdated;

        private const int MAXIMUM_LEVEL = 700;

        /// <summary>
        /// Cached 1 / GetExperienceNeeded(level) as a float. It must be refreshed whenever the
        /// level changes, which the constructor and SetLevel do.
        /// </summary>
        private float experienceNeededToLevelRecip;
        /// <summary>
        /// Experience within the current level only; each level-up subtracts that level's
        /// requirement from it.
        /// </summary>
        private double experienceAmount;
        public double ExperienceAmount { get { return experienceAmount; } }

        // The total experience needed to get to the first level of the current zone
        public double ExperienceToCurrentLevelStart;

        private int level;


        public int ZeroBasedMaximumPlayerLevel
        {
            get
            {
                // MAXIMUM_LEVEL of 700 gives a highest zero-based level of 699, and SetLevel
                // clamps to this value.
                return (MAXIMUM_LEVEL - 1);
            }
        }

        public int Level
        {
            get
            {
                return level;
            }
        }

        public PlayerLevelModel()
        {
            CalculateExperienceToLevelNeededRecip();
        }

        public void SetLevel(int newLevel)
        {
            // Any requested level of 699 or more is stored as 699.
            if (newLevel < ZeroBasedMaximumPlayerLevel)
            {
                this.level = newLevel;
            }
            else
            {
                this.level = ZeroBasedMaximumPlayerLevel;
            }

            CalculateExperienceToLevelNeededRecip();

            ExperienceToCurrentLevelStart = 0;
            // Sums the requirement of every level below the current one, so for level 2 it is 10 +
            // 11 = 21. The cost grows with the level on every call.
            for (int i = 0; i < this.level; i++)
            {
                ExperienceToCurrentLevelStart += GetExperienceNeeded(i);
            }

            if (LevelUpdated != null)
            {
                LevelUpdated(level);
            }
        }

        public void AddExperience(double experience)
        {
            if (experience < 0)
            {
                Debug.LogWarning("Warning: Attempted to add -ve experience. Aborting PlayerLevelModel.AddExperience");
                return;
            }

            // At the highest level, experience is no longer accumulated.
            if (Level < ZeroBasedMaximumPlayerLevel)
            {
                this.experienceAmount += experience;

                // Raised once, with the total taken before any level-up subtracts from it.
                if (ExperienceAmountUpdated != null)
                {
                    ExperienceAmountUpdated(experienceAmount);
                }

                CheckOnLevelUp();
            }
        }

        /// <summary>
        /// Returns a 0-1 normalized ratio of where the experience amount is in the current level's experience requirement.
        /// </summary>
        public float GetNormalizedExperienceForLevel()
        {
            // Example: at level 1 the requirement is 11, so 5.5 experience gives 0.5.
            return (float)(ExperienceAmount * experienceNeededToLevelRecip);
        }

        private void CheckOnLevelUp()
        {
            double experienceNeededToLevel = GetExperienceNeeded(level);
            // Loops so that one large grant can cross several levels. Reaching the cap zeroes the
            // amount, which ends the loop because the requirement there is positive.
            while (experienceAmount >= experienceNeededToLevel)
            {
                int newLevel = this.level + 1;

                if (newLevel < ZeroBasedMaximumPlayerLevel)
                {
                    experienceAmount -= experienceNeededToLevel;

                    if (experienceAmount < 0)
                    {
                        // This shouldnt happen
                        experienceAmount = 0;
                        Debug.LogWarning("Warning: Player experience set to -ve value during PlayerLevelModel.CheckOnLevelUp");
                    }
                }
                else
                {
                    // Clear all experience as we are at max level
                    experienceAmount = 0;
                }

                // Change level
                SetLevel(newLevel);

                // Recalculate for the next level check
                experienceNeededToLevel = GetExperienceNeeded(level);
            }
        }

        private void CalculateExperienceToLevelNeededRecip()
        {
            this.experienceNeededToLevelRecip = (float)(1d / GetExperienceNeeded(this.level));
        }

        public double GetExperienceNeeded(int level)
        {
            // Requirement for leaving a level is 10 + level^(4.1 + 0.00136 × level). Level 0 needs
            // 10, level 1 needs 11, and level 2 about 27.2. The parameter hides the level field,
            // so any level can be queried.
            return LEVEL_ONE_EXPERIENCE_BASE + Math.Pow(level, LEVEL_EXPONENT_BASE + level * LEVEL_EXPONENT_MULTIPLIER);
        }
    }
}
