using System;

using UnityEngine;

namespace World.Zones.Quests
{
    /// <summary>
    /// This represents the curve parameters that dictate how a curve
    /// will appear.
    /// </summary>
    [Serializable]
    public struct QuestTypeCurveParams
    {
        public double BaseValue;
        public double GrowthRate;
        /// <summary>
        /// The Range attribute only clamps Inspector input; values set from code are not limited to
        /// 0.001 through 3.
        /// </summary>
        [Range(0.001f, 3f)]
        public float LimitToInfinity;
    }
}
