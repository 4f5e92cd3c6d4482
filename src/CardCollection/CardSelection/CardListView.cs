/*
 * Builds the scrolling list of card elements by cloning one template child, and shows or hides
 * each element's visual container depending on whether it is on screen. Start measures the parent
 * canvas in screen space once. After that, scroll events, a pending pass in Update and each layout
 * refresh all run the same visibility pass, limited to one run per 0.1 unscaled seconds. Add keys
 * each clone by card ID, and clicks on a clone are passed on as EquipCardClicked or
 * CardDetailsClicked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Inventory.BuffCards;
using UnityEngine;
using UnityEngine.UI;

namespace CardCollection.CardSelection
{
    public class CardListView : MonoBehaviour
    {
        /// <summary>
        /// Minimum unscaled time between two visibility passes; an earlier scroll event only marks
        /// a pass as pending.
        /// </summary>
        private const float ELEM_VISIBILITY_UPDATE_FREQ_SEC = .1f;
        /// <summary>
        /// Height factor for the canvas rect, so elements just above or below the visible area
        /// still count as visible.
        /// </summary>
        private const float ELEM_HEIGHT_VISIBILITY_BUFFER_RATIO = 1.2f;
        /// <summary>
        /// Template element, hidden in Awake; each Add clones it under the same parent.
        /// </summary>
        [SerializeField] private CardListElemView cardListElemViewRef = null;
        [SerializeField] private ContentSizeFitter contentSizeFitter = null;
        [SerializeField] private LayoutGroup contentLayoutGroup = null;
        [SerializeField] private ScrollRect scrollRect = null;
        [SerializeField] private Camera MainCamera = null;

        /// <summary>
        /// Cards in the order they were added, which differs from their on-screen order once
        /// siblings are reordered.
        /// </summary>
        public List<CardListElemView> AllCards = new List<CardListElemView>();

        private Dictionary<string, CardListElemView> cardIDToListElemView = new Dictionary<string, CardListElemView>();
        /// <summary>
        /// Holds the canvas in screen pixels, because Start projects its corners through
        /// MainCamera.
        /// </summary>
        private Rect parentCanvasWorldRect;
        /// <summary>
        /// float.MinValue makes the elapsed-time check pass on the very first visibility pass.
        /// </summary>
        private float lastVisibilityUpdateTime = float.MinValue;
        private bool visibilityUpdatePending = false;

        /// <summary>
        /// Reused for every element so no array is allocated per card per pass.
        /// </summary>
        private Vector3[] fourCornersArray = new Vector3[4];


        private void Awake()
        {
            // Instantiate copies the active state, so clones of this hidden template also start
            // inactive.
            cardListElemViewRef.gameObject.SetActive(false);
        }

        private void Start()
        {
            Canvas parentCanvas = GetComponentInParent<Canvas>();
            RectTransform parentCanvasRectTransform = parentCanvas.GetComponent<RectTransform>();
            Vector3[] corners = new Vector3[4];
            parentCanvasRectTransform.GetWorldCorners( corners );
            // GetWorldCorners returns bottom-left, top-left, top-right, bottom-right, so after
            // projection index 0 is the min corner and index 2 the max.
            corners[0] = MainCamera.WorldToScreenPoint( corners[0] );
            corners[1] = MainCamera.WorldToScreenPoint( corners[1] );
            corners[2] = MainCamera.WorldToScreenPoint( corners[2] );
            corners[3] = MainCamera.WorldToScreenPoint( corners[3] );

            parentCanvasWorldRect = new Rect(
                x: corners[0].x,
                y: corners[0].y,
                width: corners[2].x - corners[0].x,
                height: corners[2].y - corners[0].y
            );
            // Grows the height but keeps it centered: a 1000 px canvas becomes 1200 px and y moves
            // down 100 px, adding 100 px above and below.
            float prevHeight = parentCanvasWorldRect.height;
            parentCanvasWorldRect.height *= ELEM_HEIGHT_VISIBILITY_BUFFER_RATIO;
            parentCanvasWorldRect.y -= ( parentCanvasWorldRect.height - prevHeight ) * .5f;

            RefreshLayout();
            scrollRect.onValueChanged.AddListener( onScrollRectPositionChanged );
        }

        private void Update()
        {
            // Runs the pass that was held back by the throttle once the interval has elapsed.
            if ( visibilityUpdatePending && Time.unscaledTime - lastVisibilityUpdateTime >= ELEM_VISIBILITY_UPDATE_FREQ_SEC )
            {
                onScrollRectPositionChanged( Vector2.zero );
            }
        }

        private void OnDestroy()
        {
            // Only clones are in this dictionary, so the template is not destroyed here.
            foreach ( KeyValuePair<string, CardListElemView> idToListElem in cardIDToListElemView )
            {
                Destroy( idToListElem.Value.gameObject );
            }
            cardIDToListElemView.Clear();
            AllCards.Clear();
            scrollRect.onValueChanged.RemoveAllListeners();
        }

        private void onScrollRectPositionChanged( Vector2 position )
        {
            float currentTime = Time.unscaledTime;
            // Throttle: scroll events at 0.00, 0.03 and 0.07 s give one pass at 0.00 s and one
            // pass in the first Update from 0.10 s.
            if ( currentTime - lastVisibilityUpdateTime < ELEM_VISIBILITY_UPDATE_FREQ_SEC )
            {
                visibilityUpdatePending = true;
                return;
            }
            lastVisibilityUpdateTime = currentTime;
            visibilityUpdatePending = false;

            for ( int index = 0; index < AllCards.Count; index++ )
            {
                AllCards[index].RectTransform.GetWorldCorners( fourCornersArray );
                fourCornersArray[0] = MainCamera.WorldToScreenPoint( fourCornersArray[0] );
                fourCornersArray[1] = MainCamera.WorldToScreenPoint( fourCornersArray[1] );
                fourCornersArray[2] = MainCamera.WorldToScreenPoint( fourCornersArray[2] );
                fourCornersArray[3] = MainCamera.WorldToScreenPoint( fourCornersArray[3] );

                // Only VisibilityContainer is toggled, so a hidden element keeps its place in the
                // layout.
                if ( // Any corner within world camera rect
                     parentCanvasWorldRect.Contains( fourCornersArray[0] ) ||
                     parentCanvasWorldRect.Contains( fourCornersArray[1] ) ||
                     parentCanvasWorldRect.Contains( fourCornersArray[2] ) ||
                     parentCanvasWorldRect.Contains( fourCornersArray[3] )
                )
                {
                    AllCards[index].VisibilityContainer.SetActive( true );
                }
                else
                {
                    AllCards[index].VisibilityContainer.SetActive( false );
                }
            }
        }

        public void Add( BuffCardItemModel buffCardItemModel )
        {
            // IDs must be unique; a repeated ID throws before anything is created.
            if ( cardIDToListElemView.ContainsKey( buffCardItemModel.ID ) )
            {
                throw new Exception( "Card list elem has already been added for ID: " + buffCardItemModel.ID );
            }

            var cardListElemView = Instantiate( cardListElemViewRef );
            cardListElemView.transform.SetParent( cardListElemViewRef.transform.parent, false );
            cardIDToListElemView.Add( buffCardItemModel.ID, cardListElemView );
            cardListElemView.SetData( buffCardItemModel );
            AllCards.Add( cardListElemView );

            cardListElemView.DetailsClicked += onCardDetailsClicked;
            cardListElemView.EquipClicked += onEquipClicked;
        }

        private void onEquipClicked( CardListElemView cardListElemView )
        {
            if ( EquipCardClicked != null ) EquipCardClicked( cardListElemView.BuffCardItemModel, cardListElemView.transform );
        }

        private void onCardDetailsClicked( CardListElemView cardListElemView )
        {
            if ( CardDetailsClicked != null ) CardDetailsClicked( cardListElemView.BuffCardItemModel );
        }

        public CardListElemView GetCardListElemViewByID( string ID )
        {
            // The indexer throws KeyNotFoundException for an ID that was never added.
            return cardIDToListElemView[ID];
        }

        public void RefreshLayout()
        {
            // The fitter and layout group stay on only until the next frame, which is long enough
            // for a rebuild; after that the children keep the positions they were given.
            contentSizeFitter.enabled = true;
            contentLayoutGroup.enabled = true;
            StartCoroutine( finishRefresh() );
        }

        private IEnumerator finishRefresh()
        {
            yield return null;
            contentSizeFitter.enabled = false;
            contentLayoutGroup.enabled = false;
            // Positions have changed, so visibility is recomputed; if a pass ran less than 0.1 s
            // ago, this only sets the pending flag.
            onScrollRectPositionChanged( Vector2.zero );
        }

        public event Action<BuffCardItemModel, Transform> EquipCardClicked;
        public event Action<BuffCardItemModel> CardDetailsClicked;
    }
}
