using System.Collections;
using UnityEngine;

namespace Tutorial
{
  public class StartTutorialView : MonoBehaviour
  {
    /// <summary>
    /// Set in the inspector to a TutorialStep value.
    /// </summary>
    [SerializeField]
    private int tutorialStepID;

    private IEnumerator Start()
    {
      //Let the tutorials and the view initialize before dispatching
      yield return null;

      DIFramework.AppContext.Container.GetRegisteredInstance<StartTutorialDispatcher>().OnStart(tutorialStepID);
    }
  }
}
