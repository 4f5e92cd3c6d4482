/*
 * Pairs a duplicate gold amount with its display text, as used per rarity in RarityConstants.
 */
namespace Rarity
{
    public struct DuplicateGoldData
    {
        public double DuplicateGold;
        public string DuplicateGoldText;

        public DuplicateGoldData(double duplicateGold, string duplicateGoldText)
        {
            DuplicateGold = duplicateGold;
            DuplicateGoldText = duplicateGoldText;
        }
    }
}
