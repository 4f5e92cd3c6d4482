/*
 * Dispatches tutorial actions when a scene's StartTutorialView reports its step ID on start,
 * rather than in response to a game event.
 */
namespace Tutorial
{
  public class StartTutorialDispatcher : TutorialDispatcherBase
  {

    public StartTutorialDispatcher()
    {
    }
    
    public override string DataResourceSubFolder { get { return "Start/"; } }

    /// <summary>
    /// The int is cast to TutorialStep; if that step is already complete nothing fires, otherwise
    /// every registered action with that step is dispatched.
    /// </summary>
    public void OnStart(int tutorialStepID)
    {
      TutorialStep tutorialStep = (TutorialStep)tutorialStepID;
      
      if (!playerTutorialProgressData.IsStepComplete(tutorialStep))
      {
        if (hasListeners())
        {
          for (int i = 0; i < TutorialActionModels.Count; i++)
          {
            if (TutorialActionModels[i].TutorialStep == tutorialStep)
            {
              dispatchTutorialBlock(TutorialActionModels[i]);
            }
          }
        }
      }
    }
  }
}
