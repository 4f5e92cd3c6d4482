/*
 * Moves the main camera between scene anchor transforms with DOTween and shows or hides the
 * transmute UI around those moves. Awake hides the panels, and Start puts the camera at the entry
 * anchor and records where the ingredients list rests on screen and where it sits when hidden. The
 * entry and return tweens end at currentForgingDestination and then call ShowUI. The attempt tween
 * calls HideUI first and raises AttemptTransmuteTweenCompleted when it lands. The book-shift
 * methods change currentForgingDestination, so later entry and return tweens go to whichever
 * anchor was chosen last.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using TMPro;

namespace Transmute {
    public class TransmuteSceneView : MonoBehaviour {

        public const string RENDER_LAYER = "AdditiveScene";
        public const float ENTRY_TWEEN_DELAY_SEC = 0.5f;
        public const float ENTRY_TWEEN_TIME_SEC = 1f;
        public const float ATTEMPT_TRANMUTE_TWEEN_TIME_SEC = 1f;
        public const float RETURN_TO_FORGING_TWEEN_TIME_SEC = 0.5f;
        public const float TRANMUTE_SUCCESS_TWEEN_TIME_SEC = 0.5f;
        public const float FORGE_BOOK_SHIFT_TWEEN_TIME_SEC = 0.5f;
        /// <summary>
        /// Each DOLookAt aims at a point this far along the anchor's forward axis, so the camera
        /// ends up facing the same way as the anchor instead of looking at the anchor itself.
        /// </summary>
        private const float FORWARD_EXTENSION = 99999f;
        private const float INGREDIENTS_VIEW_TWEEN_TIME_SEC = 0.5f;
        /// <summary>
        /// This is added to the list's resting local x to get its off-screen position, so a resting
        /// x of 120 gives a hidden x of -380.
        /// </summary>
        private const float INGREDIENTS_LIST_VIEW_TWEEN_OFFSET_X = -500f;

        public Button ClosrTranmuteSceneButton;
        public RectTransform TransmuteButtonsContainer;
        public RecipeBookView RecipeBookView;
        public Camera MainCamera;
        public IngredientsListView IngredientsListView;
        public ForgeView ForgeView;
        public Button ClearButton;
        public Button ForgeButton;
        public Image ForgeButtonGlow;

        public Transform EnterAndExitDestination;
        public Transform ForgeNoBookDestination;
        public Transform ForgeWithBookDestination;
        public Transform TransmuteSuccessDestination;
        /// <summary>
        /// One anchor is picked at random for each transmute attempt, so the array needs at least
        /// one entry.
        /// </summary>
        public Transform[] AttemptTransmuteDestinations;

        public Button DismissTranmuteSuccessButton;
        private Vector3 ingredientsListVisibleLocalPos;
        private Vector3 ingredientsListHiddenLocalPos;

        /// <summary>
        /// This is the resting anchor that the entry and return tweens go to. It starts as the
        /// no-book anchor and is switched only by the two book-shift methods.
        /// </summary>
        private Transform currentForgingDestination;
        public IntroInfoView IntroInfoView;
        public TextMeshProUGUI ForgeCostText;

        public GameObject ServerErrorView;

        private void Awake() {
            ForgeCostText.gameObject.SetActive(false);
            currentForgingDestination = ForgeNoBookDestination;

            TransmuteButtonsContainer.gameObject.SetActive(false);
            RecipeBookView.gameObject.SetActive(false);
            IngredientsListView.gameObject.SetActive(false);
            DismissTranmuteSuccessButton.gameObject.SetActive(false);
            ServerErrorView.SetActive(false);
        }

        private IEnumerator Start() {
            MainCamera.transform.position = EnterAndExitDestination.position;
            MainCamera.transform.rotation = EnterAndExitDestination.rotation;

            // The ingredients list's resting position is read one frame later, after layout has
            // placed it.
            yield return null;

            ingredientsListVisibleLocalPos = IngredientsListView.transform.localPosition;
            ingredientsListHiddenLocalPos = ingredientsListVisibleLocalPos;
            ingredientsListHiddenLocalPos.x += INGREDIENTS_LIST_VIEW_TWEEN_OFFSET_X;
            // The list starts at its hidden position so that ShowUI can slide it in.
            IngredientsListView.transform.localPosition = ingredientsListHiddenLocalPos;
        }

        public void PlayEntryTweens() {

            // The move and the look-at share the same delay and duration, so position and facing
            // arrive together. Only the move tween calls ShowUI.
            MainCamera.transform.DOMove(currentForgingDestination.position, ENTRY_TWEEN_TIME_SEC)
            .SetEase(Ease.InOutQuad)
            .OnComplete(ShowUI)
            .SetDelay(ENTRY_TWEEN_DELAY_SEC);

            MainCamera.transform.DOLookAt(currentForgingDestination.position + (currentForgingDestination.forward * FORWARD_EXTENSION), ENTRY_TWEEN_TIME_SEC)
            .SetEase(Ease.InOutQuad)
            .SetDelay(ENTRY_TWEEN_DELAY_SEC);
        }

        public void PlayAttemptTransmuteTweens() {
            HideUI();
            // The int overload of Random.Range excludes its upper bound, so the index stays
            // between 0 and Length-1.
            Transform transmuteDest = AttemptTransmuteDestinations[UnityEngine.Random.Range(0, AttemptTransmuteDestinations.Length)];

            MainCamera.transform.DOMove(transmuteDest.position, ATTEMPT_TRANMUTE_TWEEN_TIME_SEC)
            .SetEase(Ease.InOutQuad)
            .OnComplete(onAttemptTransTweenCompleted);

            MainCamera.transform.DOLookAt(transmuteDest.position + (transmuteDest.forward * FORWARD_EXTENSION), ATTEMPT_TRANMUTE_TWEEN_TIME_SEC)
            .SetEase(Ease.InOutQuad);
        }

        private System.Action attemptTransmuteTweenCompleted;
        public event System.Action AttemptTransmuteTweenCompleted {
            add {
                System.Action func;
                System.Action curr = attemptTransmuteTweenCompleted;
                do {
                    func = curr;
                    // The loop retries until no other thread changed the field between the read
                    // and the swap, so a handler added at the same moment is not lost. The remove
                    // accessor works the same way.
                    curr = System.Threading.Interlocked.CompareExchange(ref attemptTransmuteTweenCompleted, func + value, curr);
                } while (curr != func);
            }
            remove {
                System.Action func;
                System.Action curr = attemptTransmuteTweenCompleted;
                do {
                    func = curr;
                    curr = System.Threading.Interlocked.CompareExchange(ref attemptTransmuteTweenCompleted, func - value, curr);
                } while (curr != func);
            }
        }

        private void onAttemptTransTweenCompleted() {
            // The field is null when nothing is subscribed, so it is invoked only after this
            // check.
            if (attemptTransmuteTweenCompleted != null) {
                attemptTransmuteTweenCompleted();
            }
        }

        public void PlayReturnToForgingTweens() {

            MainCamera.transform.DOMove(currentForgingDestination.position, RETURN_TO_FORGING_TWEEN_TIME_SEC)
            .SetEase(Ease.InOutQuad)
            .OnComplete(ShowUI);

            MainCamera.transform.DOLookAt(currentForgingDestination.position + (currentForgingDestination.forward * FORWARD_EXTENSION), RETURN_TO_FORGING_TWEEN_TIME_SEC)
            .SetEase(Ease.InOutQuad);
        }

        public void PlayTranmuteSuccessTweens() {

            MainCamera.transform.DOMove(TransmuteSuccessDestination.position, TRANMUTE_SUCCESS_TWEEN_TIME_SEC)
            .SetEase(Ease.InCubic)
            .OnComplete(onSuccessTweenCompleted);

            MainCamera.transform.DOLookAt(TransmuteSuccessDestination.position + (TransmuteSuccessDestination.forward * FORWARD_EXTENSION), TRANMUTE_SUCCESS_TWEEN_TIME_SEC)
            .SetEase(Ease.InCubic);
        }

        private void onSuccessTweenCompleted() {
            DismissTranmuteSuccessButton.gameObject.SetActive(true);
        }

        public void PlayVisibleBookShiftTween() {

            // The anchor is updated before the tween starts, so a later PlayReturnToForgingTweens
            // goes to the book-visible position even if this move is interrupted.
            currentForgingDestination = ForgeWithBookDestination;

            MainCamera.transform.DOMove(ForgeWithBookDestination.position, FORGE_BOOK_SHIFT_TWEEN_TIME_SEC)
            .SetEase(Ease.InOutCubic);

            MainCamera.transform.DOLookAt(ForgeWithBookDestination.position + (ForgeWithBookDestination.forward * FORWARD_EXTENSION), FORGE_BOOK_SHIFT_TWEEN_TIME_SEC)
            .SetEase(Ease.InOutCubic);
        }

        public void PlayHiddenBookShiftTween() {

            currentForgingDestination = ForgeNoBookDestination;

            MainCamera.transform.DOMove(ForgeNoBookDestination.position, FORGE_BOOK_SHIFT_TWEEN_TIME_SEC)
            .SetEase(Ease.InOutCubic);

            MainCamera.transform.DOLookAt(ForgeNoBookDestination.position + (ForgeNoBookDestination.forward * FORWARD_EXTENSION), FORGE_BOOK_SHIFT_TWEEN_TIME_SEC)
            .SetEase(Ease.InOutCubic);
        }

        // hack? just managing visibility of UI throught it's lifecycle
        // does not feel particularly clean, but necessary
        public void ShowUI() {

            IngredientsListView.HideListElements();
            IngredientsListView.gameObject.SetActive(true);
            // The list is snapped to its hidden spot before sliding in, so the slide always starts
            // off-screen even if a HideUI slide was still running. This uses the positions
            // recorded in Start.
            IngredientsListView.transform.localPosition = ingredientsListHiddenLocalPos;

            IngredientsListView.transform.DOLocalMove(ingredientsListVisibleLocalPos, INGREDIENTS_VIEW_TWEEN_TIME_SEC)
            .SetEase(Ease.OutCubic)
            .OnComplete(()=> {IngredientsListView.ShowListElements();} );

            TransmuteButtonsContainer.gameObject.SetActive(true);
            RecipeBookView.gameObject.SetActive(true);
        }

        // hack? just managing visibility of UI throught it's lifecycle
        // does not feel particularly clean, but necessary
        public void HideUI() {

            IngredientsListView.HideListElements();
            // This is the mirror of ShowUI. The list jumps to its resting spot, slides out, and is
            // deactivated only when the slide completes. The buttons and recipe book, by contrast,
            // turn off at once.
            IngredientsListView.transform.localPosition = ingredientsListVisibleLocalPos;

            IngredientsListView.transform.DOLocalMove(ingredientsListHiddenLocalPos, INGREDIENTS_VIEW_TWEEN_TIME_SEC)
            .SetEase(Ease.InCubic)
            .OnComplete(()=>{IngredientsListView.gameObject.SetActive(false);});

            TransmuteButtonsContainer.gameObject.SetActive(false);
            RecipeBookView.gameObject.SetActive(false);
        }
    }
}
