/*
 * Creates and registers the achievement controller, then loads and registers four dispatchers
 * through SetupAchievementDispatcherCMD; running it a second time throws.
 */
namespace GuildQuestAchievements {
  using DIFramework;
  using global::GuildQuestAchievements.Commands;
  using global::GuildQuestAchievements.Dispatchers;

  public class SetupGuildQuestAchievementsCMD {

    public SetupGuildQuestAchievementsCMD() {
    }

    public void Execute() {
      if(!AppContext.Container.HasRegisteredInstance<GuildQuestAchievementController>()) {
        // The controller is registered before any dispatcher command is constructed, because that
        // command's constructor looks it up.
        AppContext.Container.RegisterInstance<GuildQuestAchievementController>(new GuildQuestAchievementController());
        // Each dispatcher is constructed before its command's Execute runs, so its constructor
        // sees an empty model list.
        new SetupAchievementDispatcherCMD().Execute<global::GuildQuestAchievements.Dispatchers.ZoneAchievementDispatcher>(new ZoneAchievementDispatcher());
        new SetupAchievementDispatcherCMD().Execute<global::GuildQuestAchievements.Dispatchers.PlayerInventoryAchievementDispatcher>(new PlayerInventoryAchievementDispatcher());
        new SetupAchievementDispatcherCMD().Execute<global::GuildQuestAchievements.Dispatchers.PlayerLevelAchievementDispatcher>(new PlayerLevelAchievementDispatcher());
        new SetupAchievementDispatcherCMD().Execute<global::GuildQuestAchievements.Dispatchers.TransmuteAchievementDispatcher>(new TransmuteAchievementDispatcher());

      } else {
        throw new System.Exception("Attempting to create the achievement controller a second time.");
      }
    }
  }
}
