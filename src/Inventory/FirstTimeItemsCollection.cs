/*
 * Tracks the item IDs granted as first-time rewards for one original item. It keeps an InstanceIDs
 * array of the same length, initially all null, and a NumGranted counter that starts at 0. The
 * constructor counts how many of the IDs are distinct.
 */
using System.Collections.Generic;

namespace Inventory
{
    public class FirstTimeItemsCollection
    {
        public string OriginalItemID;
        public string[] FirstTimeItemIDs;
        public string[] InstanceIDs;
        public int NumGranted;
        public int NumUniqueItems;

        public FirstTimeItemsCollection(string originalItemID, string[] firstTimeItemIDs)
        {
            OriginalItemID = originalItemID;
            FirstTimeItemIDs = firstTimeItemIDs;
            InstanceIDs = new string[firstTimeItemIDs.Length];
            NumGranted = 0;
            NumUniqueItems = 0;
            // Duplicates count once, so ["a", "b", "a"] gives NumUniqueItems 2. List.Contains
            // scans linearly for each ID.
            List<string> uniqueIDChecker = new List<string>();
            for(int i = 0; i < FirstTimeItemIDs.Length; i++)
            {
                if(!uniqueIDChecker.Contains(FirstTimeItemIDs[i]))
                {
                    uniqueIDChecker.Add(FirstTimeItemIDs[i]);
                    NumUniqueItems++;
                }
            }
        }
    }
}
