/*
 * Places tutorial indicators for one TutorialActionModel: a UI arrow parented under a named object
 * inside a Canvas, and a world arrow and/or ring positioned at a named scene object. Execute
 * destroys the indicators from the previous call, stops any still-running search coroutines and
 * starts two new ones on the shared CoRoutineRunner, one for UI and one for world indicators. Each
 * routine polls GameObject.Find every half second until its target exists, then instantiates
 * prefabs that are loaded from Resources once and cached in static fields. Created objects are
 * appended to the caller's list so the next Execute can destroy them.
 */
using System.Collections;
using System.Collections.Generic;
using CoRoutine;
using DIFramework;
using UnityEngine;
using UnityEngine.UI;

namespace Tutorial.Commands
{
  public static class SetupTutorialPrereqViewsSCMD
  {
    private const string TUTORIAL_WORLD_INDICATOR_RESOURCE_PATH = "Tutorials/Indicators/World/";
    private const string TUTORIAL_WORLD_ARROW_RESOURCE = "TutorialWorldArrow";
    private const string TUTORIAL_WORLD_RING_RESOURCE = "TutorialWorldRing";

    private const string TUTORIAL_UI_INDICATOR_RESOURCE_PATH = "Tutorials/Indicators/UI/";
    private const string TUTORIAL_UI_ARROW_RESOURCE = "TutorialUIArrow";
    /// <summary>
    /// Tilt given to every world arrow; it is set as a world rotation, so the target's own
    /// orientation has no effect on it.
    /// </summary>
    private static readonly Quaternion ARROW_ROTATION = Quaternion.Euler(70, 0, 0);
    /// <summary>
    /// Used as an absolute world height, not added to the target's height: the target's y is
    /// replaced, so a target at (10, 2, 5) gives an arrow at (10, 15, 5).
    /// </summary>
    private const float ARROW_Y_OFFSET = 15;
    private const string UI_ARROW_SHADER_DIRECTION = "_Direction";
    private const string UI_ARROW_MATERIAL_OFFSET_NAME = "_Offset";

    /// <summary>
    /// Prefab caches shared by every call; each is filled on first use by its placement method and
    /// not cleared in this class.
    /// </summary>
    private static GameObject WorldArrowResource = null;
    private static GameObject WorldRingResource = null;
    private static Image UIArrowResource = null;

    /// <summary>
    /// Handles of the search routines still running, kept so a later Execute can stop them; each
    /// routine sets its own handle back to null once it finishes.
    /// </summary>
    private static Coroutine activeUICoroutines = null;
    private static Coroutine activeWorldCoroutines = null;

    public static void Execute(TutorialActionModel tutorialActionModel, List<GameObject> indicatorViews)
    {
      // The previous step's indicators are destroyed first, and the list is cleared so the
      // coroutines below append only this step's objects.
      for (int i = 0; i < indicatorViews.Count; i++)
      {
        UnityEngine.Object.Destroy(indicatorViews[i]);
      }
      indicatorViews.Clear();

      CoRoutineRunner coroutineRunner = AppContext.Container.GetRegisteredInstance<CoRoutineRunner>();
      // Stopping the old searches matters: a routine still waiting for an earlier target would
      // otherwise add that step's indicator after this call's cleanup.
      if (activeUICoroutines != null)
      {
        coroutineRunner.StopCoroutine(activeUICoroutines);
      }
      if (activeWorldCoroutines != null)
      {
        coroutineRunner.StopCoroutine(activeWorldCoroutines);
      }

      // Both routines run side by side and append to the same indicatorViews, so the order of
      // entries depends on which target appears first.
      activeUICoroutines = coroutineRunner.StartCoroutine(setupUIIndicatorsRoutine(tutorialActionModel, indicatorViews));
      activeWorldCoroutines = coroutineRunner.StartCoroutine(setupWorldIndicatorsRoutine(tutorialActionModel, indicatorViews));
    }

    private static IEnumerator setupUIIndicatorsRoutine(TutorialActionModel tutorialActionModel, List<GameObject> indicatorViews)
    {
      // A null or empty name means this step has no UI arrow; the routine then only clears its
      // handle.
      string uiTargetGoName = tutorialActionModel.UIArrowIndicator.GameObjectName;
      if (!string.IsNullOrEmpty(uiTargetGoName))
      {
        GameObject uiTargetGO = null;
        // Polling has no time limit: if the object never appears, the routine keeps waiting until
        // a later Execute stops it.
        while (uiTargetGO == null)
        {
          uiTargetGO = GameObject.Find(uiTargetGoName);
          if (uiTargetGO != null)
          {
            break;
          }
          yield return new WaitForSeconds(0.5f);
        }

        setupUIIndicators(tutorialActionModel, indicatorViews, uiTargetGO);
      }

      activeUICoroutines = null;
    }

    private static void setupUIIndicators(TutorialActionModel tutorialActionModel, List<GameObject> indicatorViews, GameObject uiTargetGO)
    {
      // GetComponentInParent also checks the target itself, so a target that carries a Canvas
      // passes; the check runs before any arrow is created.
      Canvas targetParentCanvas = uiTargetGO.GetComponentInParent<Canvas>();
      if (targetParentCanvas == null)
      {
        throw new System.Exception("GameObject " + uiTargetGO.name + " must have a Canvas parent. TutorialActionModel: " + tutorialActionModel.name);
      }

      if (UIArrowResource == null)
      {
        UIArrowResource = Resources.Load<Image>(TUTORIAL_UI_INDICATOR_RESOURCE_PATH + TUTORIAL_UI_ARROW_RESOURCE);
      }
      Image uiArrowInstance = GameObject.Instantiate(UIArrowResource);

      //Create an instance of the material so it doesn't change the resource's material asset and break it in the editor
      uiArrowInstance.material = new Material(uiArrowInstance.material);

      // worldPositionStays false keeps the prefab's local position, rotation and scale relative to
      // the target instead of preserving its world placement.
      uiArrowInstance.transform.SetParent(uiTargetGO.transform, false);

      if (!string.IsNullOrEmpty(tutorialActionModel.uiArrowLayerNameOverride))
      {
        int layer = LayerMask.NameToLayer(tutorialActionModel.uiArrowLayerNameOverride);
        uiArrowInstance.gameObject.layer = layer;
      }

      // The default scale of 1 leaves both the transform and the material offset untouched.
      if (tutorialActionModel.uiArrowScale != 1)
      {
        float scale = tutorialActionModel.uiArrowScale;
        //These are done manually because the UI Arrow instantiates under a RectTransform,
        //and we don't want to mess with the UI layout behavior of the RectTransform.
        uiArrowInstance.transform.localScale = new Vector3(scale, scale, scale);
        // The shader offset is scaled by the same factor, e.g. scale 2 and an _Offset of 0.1 give
        // 0.2; this changes only the per-instance material made above.
        float offset = uiArrowInstance.material.GetFloat(UI_ARROW_MATERIAL_OFFSET_NAME);
        uiArrowInstance.material.SetFloat(UI_ARROW_MATERIAL_OFFSET_NAME, offset * scale);
      }

      // Each orientation pairs a z rotation with a matching unit direction for the shader, e.g. Up
      // rotates 90 degrees and sets (0, 1); any other value keeps the prefab's rotation and
      // material direction.
      switch (tutorialActionModel.UIArrowIndicator.UIArrowOrientation)
      {
        case UIArrowOrientation.Right:
          uiArrowInstance.transform.localRotation = Quaternion.Euler(0, 0, 0);
          uiArrowInstance.material.SetVector(UI_ARROW_SHADER_DIRECTION, new Vector4(1, 0, 0, 0));
          break;
        case UIArrowOrientation.Left:
          uiArrowInstance.transform.localRotation = Quaternion.Euler(0, 0, 180);
          uiArrowInstance.material.SetVector(UI_ARROW_SHADER_DIRECTION, new Vector4(-1, 0, 0, 0));
          break;
        case UIArrowOrientation.Up:
          uiArrowInstance.transform.localRotation = Quaternion.Euler(0, 0, 90);
          uiArrowInstance.material.SetVector(UI_ARROW_SHADER_DIRECTION, new Vector4(0, 1, 0, 0));
          break;
        case UIArrowOrientation.Down:
          uiArrowInstance.transform.localRotation = Quaternion.Euler(0, 0, -90);
          uiArrowInstance.material.SetVector(UI_ARROW_SHADER_DIRECTION, new Vector4(0, -1, 0, 0));
          break;

      }

      indicatorViews.Add(uiArrowInstance.gameObject);
    }

    private static IEnumerator setupWorldIndicatorsRoutine(TutorialActionModel tutorialActionModel, List<GameObject> indicatorViews)
    {
      // Same polling as the UI routine; a null or empty name skips world indicators entirely.
      string worldTargetGOName = tutorialActionModel.WorldIndicator.GameObjectName;
      if (!string.IsNullOrEmpty(worldTargetGOName))
      {
        GameObject worldTargetGO = null;
        while (worldTargetGO == null)
        {
          worldTargetGO = GameObject.Find(worldTargetGOName);
          if (worldTargetGO != null)
          {
            break;
          }
          yield return new WaitForSeconds(0.5f);
        }

        // Arrow and ring are independent flags, so a step can get neither, either or both, all
        // placed at the same target.
        if (tutorialActionModel.WorldIndicator.Arrow)
        {
          indicatorViews.Add(loadAndPlaceWorldArrow(worldTargetGO));
        }
        if (tutorialActionModel.WorldIndicator.Ring)
        {
          indicatorViews.Add(loadAndPlaceWorldRing(worldTargetGO));
        }
      }

      activeWorldCoroutines = null;
    }

    private static GameObject loadAndPlaceWorldArrow(GameObject targetGO)
    {
      if (WorldArrowResource == null)
      {
        // The arrow asset is loaded as a MeshRenderer and its GameObject cached, so the asset's
        // root must carry a MeshRenderer for this line to succeed.
        WorldArrowResource = Resources.Load<MeshRenderer>(TUTORIAL_WORLD_INDICATOR_RESOURCE_PATH + TUTORIAL_WORLD_ARROW_RESOURCE).gameObject;
      }
      GameObject worldArrowInstance = GameObject.Instantiate(WorldArrowResource);

      Vector3 position = targetGO.transform.position;
      position.y = ARROW_Y_OFFSET;
      worldArrowInstance.transform.position = position;
      worldArrowInstance.transform.rotation = ARROW_ROTATION;

      return worldArrowInstance;
    }

    private static GameObject loadAndPlaceWorldRing(GameObject targetGO)
    {
      if (WorldRingResource == null)
      {
        // Unlike the arrow, the ring keeps its prefab rotation and sits exactly at the target's
        // position, with no height change.
        WorldRingResource = Resources.Load<GameObject>(TUTORIAL_WORLD_INDICATOR_RESOURCE_PATH + TUTORIAL_WORLD_RING_RESOURCE);
      }
      GameObject worldRingInstance = GameObject.Instantiate(WorldRingResource);
      worldRingInstance.transform.position = targetGO.transform.position;
      return worldRingInstance;
    }
  }
}
