/*
 * Serializable counter of the elements placed in one layout group, with a MaxElems value set in
 * the inspector; Increment and Clear change only ElemsCount.
 */
using System;
using UnityEngine.UI;

namespace CardCollection.CardSlots.SlotGroupStats
{
    [Serializable]
    public class StatsGroup
    {
        public int MaxElems;
        public LayoutGroup LayoutRoot;

        public int ElemsCount { get; private set; }

        public void Increment()
        {
            ElemsCount++;
        }

        public void Clear()
        {
            this.ElemsCount = 0;
        }
    }
}
