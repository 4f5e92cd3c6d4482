/*
 * Asset holding one tutorial step's trigger parameters, prerequisites and indicator settings;
 * Param1 to Param3 mean different things depending on which dispatcher reads them.
 */
using UnityEngine;

namespace Tutorial
{
  [System.Serializable]
  [CreateAssetMenu(fileName = "TutorialName_TutorialActionModel", menuName = "GuildQuest/TutorialActionModel", order = 1)]
  public class TutorialActionModel : ScriptableObject
  {
    public TutorialActionType TutorialActionType;

    public TutorialStep TutorialStep;
    /// <summary>
    /// DEFAULT means no earlier step has to be complete before this action runs.
    /// </summary>
    public TutorialStep RequiredPreviousTutorialStep = Tutorial.TutorialStep.DEFAULT;
    /// <summary>
    /// TutorialController uses this in two ways: as the single extra step completed when
    /// alsoCompletesStep is set, and as the exclusive upper bound when SkipsTutorialStep completes
    /// earlier steps.
    /// </summary>
    public TutorialStep CompleteUntilTutorialStep = Tutorial.TutorialStep.DEFAULT;

    public string Param1;
    public int Param2;
    public double Param3;
    public string BlockToCall;

    public bool IsCritcalPoint;
    public bool TriggerSave;
    public bool SkipsTutorialStep;
    public bool alsoCompletesStep;

    [Header("Prerequisites")]
    public WorldIndicator WorldIndicator;
    public UIArrowIndicator UIArrowIndicator;
    public string uiArrowLayerNameOverride;

    [Header("Scale and Rendering")]
    public float uiArrowScale = 1;
  }
}
