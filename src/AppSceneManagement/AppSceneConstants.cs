/*
 * String constants naming the app's scenes: Boot and Transition first, then eight more. Changing a
 * value changes the name that every user of that constant passes.
 */
namespace AppSceneManagement
{
    public static class AppSceneConstants
    {
        public const string BOOT = "Boot";
        public const string TRANSITION = "Transition";

        public const string LOGINCREATE = "LoginCreate";
        public const string WORLD = "World";
        public const string CARD_CASTLE = "CardCastle";
        public const string CHEST_INVENTORY = "ChestInventory";
        public const string TRANSMUTE = "Transmute";
        public const string GUILDIAN_RUINS = "GuildianRuins";
        public const string CARD_COLLECTION = "CardCollection";
        public const string THEATRE = "Theatre";
    }
}
