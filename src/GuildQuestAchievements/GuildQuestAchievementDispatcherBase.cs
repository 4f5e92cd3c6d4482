/*
 * Base for achievement dispatchers that holds the loaded achievement models and a DispatchUpdate
 * event; subclasses raise that event through dispatchUpdate, which does nothing when no one has
 * subscribed.
 */
namespace GuildQuestAchievements {
  using System;
  using System.Runtime.CompilerServices;
  using System.Collections.Generic;

  public abstract class GuildQuestAchievementDispatcherBase {

    public List<GuildQuestAchievementModel> AchievementModels = new List<GuildQuestAchievementModel>();

    public abstract string DataResourceSubFolder { get; }

    public abstract void ForceCheckAchievements();

    public event Action<GuildQuestAchievementModel> DispatchUpdate;

    protected GuildQuestAchievementDispatcherBase() { }

    public void AddAchievementModel(GuildQuestAchievementModel model) {
      AchievementModels.Add(model);
    }

    public void SortAchievementModelList() {
      // Orders models by the integer value of their achievement field, ascending; List.Sort is
      // unstable, so models with equal values may end up in any order.
      AchievementModels.Sort(delegate (GuildQuestAchievementModel p1, GuildQuestAchievementModel p2) {
        return ((int)p1.achievement).CompareTo((int)p2.achievement);
      });
    }

    protected bool hasListeners() {
      return DispatchUpdate != null;
    }

    protected void dispatchUpdate(GuildQuestAchievementModel model) {
      if(hasListeners()) {
        DispatchUpdate(model);
      }
    }
  }
}
