/*
 * Base for dispatchers that turn game events into tutorial actions. Subclasses filter
 * TutorialActionModels against their events and call dispatchTutorialBlock. TutorialController
 * subscribes to ShowTutorialBlock when a dispatcher is registered, and nothing is dispatched
 * before that.
 */
using System.Collections.Generic;
using Player;

namespace Tutorial
{
  public abstract class TutorialDispatcherBase
  {
    public event System.Action<TutorialActionModel> ShowTutorialBlock;
    public List<TutorialActionModel> TutorialActionModels = new List<TutorialActionModel>();
    protected TutorialProgressData playerTutorialProgressData;

    public TutorialDispatcherBase()
    {
      // The player's progress data is read once at construction and kept for every later
      // completion check.
      playerTutorialProgressData = DIFramework.AppContext.Container.GetRegisteredInstance<PlayerModel>().TutorialProgressData;
    }
    
    public void AddTutorialActionModel(TutorialActionModel tutorialActionModel)
    {
      TutorialActionModels.Add(tutorialActionModel);
    }

    protected bool hasListeners()
    {
      return ShowTutorialBlock != null;
    }

    protected void dispatchTutorialBlock(TutorialActionModel tutorialActionModel)
    {
      // Subclasses also check hasListeners before looping; this guard stops a direct call from
      // invoking a null event.
      if (hasListeners())
      {
        ShowTutorialBlock(tutorialActionModel);
      }
    }
    
    public abstract string DataResourceSubFolder { get; }
  }
}
