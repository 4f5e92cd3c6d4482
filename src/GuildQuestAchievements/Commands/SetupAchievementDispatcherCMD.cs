/*
 * Loads the achievement assets for one dispatcher from Resources under Achievements/ plus the
 * dispatcher's DataResourceSubFolder, such as Achievements/Inventory/. It adds and sorts those
 * assets, registers the dispatcher with the achievement controller, and then registers it in the
 * container under type T. The controller must already be registered when this command is
 * constructed.
 */
namespace GuildQuestAchievements.Commands {
  using DIFramework;

  public class SetupAchievementDispatcherCMD {
    GuildQuestAchievementController guildQuestAchievementController;

    public SetupAchievementDispatcherCMD() {
      guildQuestAchievementController = AppContext.Container.GetRegisteredInstance<GuildQuestAchievementController>();
    }

    public void Execute<T>(T achievementDispatcher) where T : GuildQuestAchievementDispatcherBase {
      GuildQuestAchievementModel[] achievement_data = UnityEngine.Resources.LoadAll<GuildQuestAchievementModel>(ACHIEVEMENT_DATA_FOLDER_LOCATION + achievementDispatcher.DataResourceSubFolder);
      for(int i = 0; i < achievement_data.Length; i++) {
        achievementDispatcher.AddAchievementModel(achievement_data[i]);
      }

      achievementDispatcher.SortAchievementModelList();

      guildQuestAchievementController.RegisterAchievementDispatcher(achievementDispatcher);

      AppContext.Container.RegisterInstance<T>(achievementDispatcher);
    }

    static string ACHIEVEMENT_DATA_FOLDER_LOCATION = "Achievements/";

  }
}
