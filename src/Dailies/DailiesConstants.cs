/*
 * Scales dailies currency rewards by two percent per player level, so level 10 gives 1.2 times the
 * amount.
 */
namespace Dailies
{
    public static class DailiesConstants
    {
        public static double ScaleDailiesCurrencyReward(double initialAmount, int playerLevel)
        {
            double scale = (playerLevel * 0.02f) + 1;
            return initialAmount * scale;
        }
    }
}
