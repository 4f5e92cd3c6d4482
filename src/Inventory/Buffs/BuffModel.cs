/*
 * Turns a buff's raw JSON into a typed BuffModel and answers questions about it. FromRaw parses
 * each string field of BuffModelRaw with fixed defaults and rejects JSON that sets none of the
 * core fields. BuffAmount derives the level-scaled value from the stored base amount, level and
 * step. IsActive and GetRemainingTime compare ExpiryTimeSec with the local clock in whole seconds.
 * Clone gives an independent copy, including a fresh sub-type and zone ID array.
 */
using Player;
using System;
using UnityEngine;
using Utils;

namespace Inventory.Buffs
{
    [Serializable]
    public class BuffModelRaw
    {
        public string BuffDurationSec;
        public string BuffTargetType;
        public string BuffEffectType;
        public string BuffTargetSubType;
        public string BuffAmount;
        public string BuffApplicationType;
        public string BuffLevelStep;
    }

    public class BuffModel
    {
        public uint BuffDurationSec;
        public BuffTargetType BuffTargetType;
        public BuffEffectType BuffEffectType;
        public Unlocks.ConditionSubType BuffTargetSubType;
        public BuffApplicationType BuffApplicationType;
        /// <summary>
        /// Both times must be whole seconds on the same scale as DateTime.Now.Ticks divided by
        /// 10,000,000, which counts local-time seconds since year 1 rather than Unix time.
        /// </summary>
        public long ActivatedTimeSec;
        public long ExpiryTimeSec;
        public bool IsEquipped;
        public string[] TargetZoneIDs;

        public double BuffLevelStep;
        /// <summary>
        /// Zero-based, so level 0 applies the base amount unchanged, apart from flooring in the
        /// multiplicative formula.
        /// </summary>
        public int Level_ZeroBased;
        /// <summary>
        /// FromRaw never sets this, so parsed buffs use the additive formula until it is assigned.
        /// </summary>
        public bool IsLevelStepMultiplicative;

        /// <summary>
        /// The base amount before level scaling; in this class only FromRaw and Clone set it, and
        /// BuffAmount is its only reader.
        /// </summary>
        double buffAmount;

        public BuffModel()
        {
        }

        public static int GetNumRequiredCardsForZeroBasedLevel(int zeroBasedLevel)
        {
            // Cumulative cards needed: level 0 needs 0, level 1 needs 2, level 2 needs 4 + 1 = 5,
            // and level 3 needs 6 + 3 = 9.
            return (2 * zeroBasedLevel) + (zeroBasedLevel * (zeroBasedLevel - 1) / 2);
        }

        public double BuffAmount
        {
            get
            {
                // Multiplicative: base 10, step 1.5, level 2 gives floor(10 × 2.25) = 22.
                // Additive: base 10, step 1.5, level 2 gives 10 + 3 = 13, with no flooring.
                if(IsLevelStepMultiplicative)
                {
                    return Math.Floor(buffAmount * Math.Pow(BuffLevelStep, Level_ZeroBased));
                }
                else
                {
                    return buffAmount + (Level_ZeroBased * BuffLevelStep);
                }
            }
        }

        public void Activate(long activatedTimeSec, long expiryTimeSec)
        {
            ActivatedTimeSec = activatedTimeSec;
            ExpiryTimeSec = expiryTimeSec;
        }

        public bool IsActive()
        {
            // Calling IsActive on a buff never passed to Activate, so with ActivatedTimeSec 0,
            // throws.
            if(ActivatedTimeSec == 0)
            {
                throw new Exception("Buff ActivatedTimeSec can't be 0");
            }

            // An ExpiryTimeSec of 0 means the buff never expires.
            if(ExpiryTimeSec == 0)
            {
                return true;
            }

            //ticks are in 100s of nanoSeconds
            long timeNowSec = System.DateTime.Now.Ticks / 10000000;
            return ExpiryTimeSec > timeNowSec;
        }

        public TimeSpan GetRemainingTime()
        {
            //ticks are in 100s of nanoSeconds
            long timeNowSec = System.DateTime.Now.Ticks / 10000000;
            // The span is negative once the expiry has passed. For ExpiryTimeSec 0 it is a large
            // negative value, not a no-expiry marker.
            TimeSpan timeLeft = System.TimeSpan.FromSeconds(ExpiryTimeSec - timeNowSec);
            return timeLeft;
        }

        public BuffModel Clone()
        {
            BuffModel clone = new BuffModel();
            clone.BuffDurationSec = BuffDurationSec;
            clone.BuffTargetType = BuffTargetType;
            clone.BuffEffectType = BuffEffectType;
            // A new ConditionSubType is built from the raw value so the clone doesn't share the
            // instance.
            clone.BuffTargetSubType = BuffTargetSubType == null ? null : new Unlocks.ConditionSubType(BuffTargetSubType.RawVal);
            clone.BuffApplicationType = BuffApplicationType;
            clone.ActivatedTimeSec = ActivatedTimeSec;
            clone.ExpiryTimeSec = ExpiryTimeSec;
            clone.IsEquipped = IsEquipped;
            if(TargetZoneIDs == null)
            {
                clone.TargetZoneIDs = null;
            }
            else
            {
                clone.TargetZoneIDs = new string[TargetZoneIDs.Length];
                Array.Copy(TargetZoneIDs, clone.TargetZoneIDs, TargetZoneIDs.Length);
            }

            clone.BuffLevelStep = BuffLevelStep;
            clone.Level_ZeroBased = Level_ZeroBased;
            clone.IsLevelStepMultiplicative = IsLevelStepMultiplicative;

            clone.buffAmount = buffAmount;

            return clone;
        }

        public static BuffModel FromRaw(string rawJSON)
        {
            // Null JSON, or JSON that JsonUtility reads as null, yields a null model.
            if(rawJSON == null)
            {
                return null;
            }

            BuffModelRaw buffModelRaw = JsonUtility.FromJson<BuffModelRaw>(rawJSON);
            if(buffModelRaw == null)
            {
                return null;
            }

            BuffModel result = new BuffModel();
            bool rawValuesAssigned = false;
            if(!String.IsNullOrEmpty(buffModelRaw.BuffDurationSec))
            {
                // A parse failure throws rather than falling back to the default.
                result.BuffDurationSec = uint.Parse(buffModelRaw.BuffDurationSec);
                rawValuesAssigned = true;
            }
            else
            {
                result.BuffDurationSec = 0;
            }

            if(!String.IsNullOrEmpty(buffModelRaw.BuffTargetType))
            {
                result.BuffTargetType = (BuffTargetType)int.Parse(buffModelRaw.BuffTargetType);
                rawValuesAssigned = true;
            }
            else
            {
                result.BuffTargetType = BuffTargetType.Default;
            }

            if(!String.IsNullOrEmpty(buffModelRaw.BuffEffectType))
            {
                result.BuffEffectType = (BuffEffectType)int.Parse(buffModelRaw.BuffEffectType);
                rawValuesAssigned = true;
            }
            else
            {
                result.BuffEffectType = BuffEffectType.Default;
            }

            if(!String.IsNullOrEmpty(buffModelRaw.BuffTargetSubType))
            {
                result.BuffTargetSubType = new Unlocks.ConditionSubType(buffModelRaw.BuffTargetSubType);
                rawValuesAssigned = true;
            }
            else
            {
                result.BuffTargetSubType = null;
            }

            if(!String.IsNullOrEmpty(buffModelRaw.BuffAmount))
            {
                // Read as a float with the invariant culture, so "2.5" parses the same on every
                // locale, then widened to double.
                result.buffAmount = float.Parse(buffModelRaw.BuffAmount, System.Globalization.CultureInfo.InvariantCulture);
                rawValuesAssigned = true;
            }
            else
            {
                result.buffAmount = 0;
            }

            if(!String.IsNullOrEmpty(buffModelRaw.BuffApplicationType))
            {
                result.BuffApplicationType = (BuffApplicationType)int.Parse(buffModelRaw.BuffApplicationType);
                //didn't set rawValuesAssigned = true because even if the player overrides this it doesn't impact the data model
                //i.e. we treat this like an override parameter
            }
            else
            {
                result.BuffApplicationType = BuffApplicationType.Multiplicative;
            }

            // Like BuffApplicationType, this field never makes the result valid on its own, so
            // JSON holding only these two fields returns null.
            if(!String.IsNullOrEmpty(buffModelRaw.BuffLevelStep))
            {
                result.BuffLevelStep = double.Parse(buffModelRaw.BuffLevelStep, System.Globalization.CultureInfo.InvariantCulture);
                //didn't set rawValuesAssigned = true because even if the player overrides this it doesn't impact the data model
                //i.e. we treat this like an override parameter
            }
            else
            {
                result.BuffLevelStep = 0;
            }

            //a result is only valid if it inherits at least one value from the buff raw otherwise it'll end up with all the buff model defaults
            return rawValuesAssigned ? result : null;
        }
    }
}
