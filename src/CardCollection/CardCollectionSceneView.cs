/*
 * Scene-level view that holds serialized references to the card collection's cameras, sub-views
 * and close button. It also hides the details panel on Awake, so the panel stays hidden until a
 * card's details are requested.
 */
using UnityEngine;
using UnityEngine.UI;
using Currency;
using CardCollection.CategorySelection;
using CardCollection.CardSelection;
using CardCollection.CardSlots;
using CardCollection.CardDetails;

namespace CardCollection
{
    public class CardCollectionSceneView : MonoBehaviour
    {
        /// <summary>
        /// Layer name passed when the details panel spawns the 3D card view.
        /// </summary>
        public const string RENDER_LAYER_NAME = "AdditiveScene";

        public Camera MainCamera;
        public CategorySelectionView CategorySelectionView;
        public CardSelectionView CardSelectionView;
        public CardSlotsView CardSlotsView;
        public CardDetailsView CardDetailsView;
        public Button CloseCardCollectionButton;

        private void Awake()
        {
            CardDetailsView.gameObject.SetActive(false);
        }
    }
}
