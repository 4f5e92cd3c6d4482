/*
 * Builds the tutorial system in order: RewindTutorialCMD first supplies the rewind point, the
 * tutorial controller is then set up with it, and one frame later each tutorial dispatcher is
 * created and passed to SetupTutorialDispatcherCMD in a fixed order. The completion callback given
 * to the constructor runs only after all nine dispatchers are set up.
 */
using System.Collections.Generic;
using CoRoutine;
using DIFramework;
using UnityEngine;

namespace Tutorial.Commands
{
  public class SetupTutorialsCMD
  {
    private System.Action onCompleteHandler;
    private CoRoutineRunner coRoutineRunner;
    
    public SetupTutorialsCMD(System.Action onCompleteHandler)
    {
      this.onCompleteHandler = onCompleteHandler;
      this.coRoutineRunner = AppContext.Container.GetRegisteredInstance<CoRoutineRunner>();
    }
    
    public void Execute()
    {
      //Create the dispatchers based on the tutorial models
      RewindTutorialCMD rewindCMD = new RewindTutorialCMD(this.onRewindCompleted);
      rewindCMD.Execute();
    }

    /// <summary>
    /// The controller is created here, a frame before any dispatcher is set up.
    /// </summary>
    private void onRewindCompleted(TutorialActionModel rewindPoint)
    {
      new SetupTutorialControllerCMD(rewindPoint).Execute();

      coRoutineRunner.StartCoroutine(this.setupDispatchersAfterDelay());
    }

    private System.Collections.IEnumerator setupDispatchersAfterDelay()
    {
      //Delay 1 frame to allow the view to be created
      yield return null;

      // Dispatchers such as QuestTutorialDispatcher subscribe to game events in their
      // constructors, so creating each one here is what starts it listening.
      new SetupTutorialDispatcherCMD().Execute<ButtonTutorialDispatcher>(new ButtonTutorialDispatcher());
      new SetupTutorialDispatcherCMD().Execute<StartTutorialDispatcher>(new StartTutorialDispatcher());
      new SetupTutorialDispatcherCMD().Execute<QuestTutorialDispatcher>(new QuestTutorialDispatcher());
      new SetupTutorialDispatcherCMD().Execute<GuildhallTutorialDispatcher>(new GuildhallTutorialDispatcher());
      new SetupTutorialDispatcherCMD().Execute<InventoryTutorialDispatcher>(new InventoryTutorialDispatcher());
      new SetupTutorialDispatcherCMD().Execute<UIControllerTutorialDispatcher>(new UIControllerTutorialDispatcher());
      new SetupTutorialDispatcherCMD().Execute<BuyMultipleTutorialDispatcher>(new BuyMultipleTutorialDispatcher());
      new SetupTutorialDispatcherCMD().Execute<BuffChangedTutorialDispatcher>(new BuffChangedTutorialDispatcher());
      new SetupTutorialDispatcherCMD().Execute<WorldMapUIControllerTutorialDispatcher>(new WorldMapUIControllerTutorialDispatcher());

      //Tell the caller this command has completed
      onCompleteHandler.Invoke();
    }
  }
}
