/*
 * Holds the gem value of one chest for melting, keyed by chest ID.
 */
using System.Collections.Generic;

namespace ChestInventory.Melting
{
    public static class MeltChestsConstants
    {
        /// <summary>
        /// MeltChestsController multiplies the entry by the stack size; for example, 3 chests of
        /// "chest_2" give 3 * 4 = 12 gems. A meltable ID missing from this table throws
        /// KeyNotFoundException when the list is built.
        /// </summary>
        public static readonly Dictionary<string, int> CHEST_ID_TO_GEMS = new Dictionary<string, int>()
        {
            { "chest_0_0", 1 },
            { "chest_1_0", 1 },
            { "chest_1_1", 2 },
            { "chest_2_1", 2 },
            { "chest_2_2", 4 },
            { "chest_3_0", 1 },
            { "chest_3_1", 2 },
            { "chest_4_0", 1 },
            { "chest_4_1", 2 },
            { "chest_4_2", 4 },
            { "chest_5_0", 1 },
            { "chest_5_1", 2 },
            { "chest_5_2", 4 },
            { "chest_6_0", 1 },
            { "chest_6_1", 2 },
            { "chest_6_2", 4 },
            { "chest_7_1", 2 },
            { "chest_7_2", 4 },
            { "chest_0", 1 },
            { "chest_1", 2 },
            { "chest_2", 4 },
            { "chest_3", 8 },
        };
    }
}
