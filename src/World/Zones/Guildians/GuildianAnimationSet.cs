/*
 * Editor-creatable asset listing four guildian animations (idle, walk, attack and explore), each
 * given as a starting row and a frame count.
 */
using System;

namespace World.Zones.Guildians
{
    [UnityEngine.CreateAssetMenu(fileName = "_GUILDIAN_PREFIX_HERE_AnimSet", menuName = "GuildQuest/Guildian Animation", order = 1)]
    public class GuildianAnimationSet : UnityEngine.ScriptableObject
    {
        [Serializable]
        public struct AnimSetData
        {
            public int StartRow;
            public int FrameCount;
        }

        public AnimSetData IdleAnimationData;
        public AnimSetData WalkAnimationData;
        public AnimSetData AttackAnimationData;
        public AnimSetData ExploreAnimationData;
    }
}
