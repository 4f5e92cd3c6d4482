/*
 * Displays one card slot that is locked, empty or holding a card view, and raises DetailsClicked
 * or EjectClicked with itself when a button is pressed. resetViewElems sets the empty appearance,
 * which SetLocked and SetDataAndMeshView build on; Clear destroys the held view and returns the
 * slot to that appearance. A placed card either shows the eject and details buttons at once or,
 * when given a spawn origin, only after a tween flies the card into the slot. The details button
 * shows an upgrade image instead of an info image when the card's level progress is full.
 */
using System;
using DG.Tweening;
using Inventory.BuffCards;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace CardCollection.CardSlots
{
    public class CardSlotListElemView : MonoBehaviour
    {
        /// <summary>
        /// Duration of all three equip tweens, and also the starting scale, so a card flies in from
        /// 0.3 scale.
        /// </summary>
        private const float CARD_SLOT_EQUIP_TWEEN_SEC = .3f;
        /// <summary>
        /// Runtime state set by this view's methods rather than in the inspector.
        /// </summary>
        [HideInInspector] 
        public BuffCardSlotItemModel BuffCardSlotItemModel;
        [HideInInspector]
        public BuffCardItemModel BuffCardItemModel;
        [HideInInspector]
        public ItemCardView ItemCardView;
        [HideInInspector]
        public bool IsOccupied;
        [HideInInspector]
        public bool IsLocked;
        
        [SerializeField] private Transform cardMeshContainer = null;
        [SerializeField] private Image slotBgImage = null;
        [SerializeField] private Button detailsButton = null;
        [SerializeField] private Button ejectButton = null;
        [SerializeField] private GameObject slotUnlockConditionContainer = null;
        [SerializeField] private TextMeshProUGUI slotUnlockConditionText = null;
        [SerializeField] private Image unlockedSlotImage = null;
        [SerializeField] private Image infoDetailsImage = null;
        [SerializeField] private Image upgradeDetailsImage = null;
        
        public event Action<CardSlotListElemView> DetailsClicked;
        public event Action<CardSlotListElemView> EjectClicked;

        private void Awake()
        {
            resetViewElems();
            detailsButton.onClick.AddListener( () =>
            {
                if ( DetailsClicked != null ) DetailsClicked( this );
            } );
            ejectButton.onClick.AddListener( () =>
            {
                if ( EjectClicked != null ) EjectClicked( this );
            } );
        }
        
        private void OnDestroy()
        {
            detailsButton.onClick.RemoveAllListeners();
            // Nulling the events drops subscribers that still reference this view.
            DetailsClicked = null;
            ejectButton.onClick.RemoveAllListeners();
            EjectClicked = null;
        }

        public void SetLocked( bool locked, string unlockText = null )
        {
            // Resets first, so buttons and background left from an earlier card are cleared as
            // well.
            resetViewElems();
            IsLocked = locked;
            slotUnlockConditionContainer.SetActive( locked );
            unlockedSlotImage.gameObject.SetActive( !locked );
            if ( !locked )
                return;
            
            // With no text, the previous condition text stays as it was.
            if ( !string.IsNullOrEmpty( unlockText ) )
            {
                slotUnlockConditionText.text = unlockText;
            }
        }
        
        public void SetDataAndMeshView( BuffCardItemModel buffCardItemModel, ItemCardView itemCardView, Transform viewSpawnOrigin = null )
        {
            // The previous card view is destroyed, so the slot holds one card view at a time.
            if ( ItemCardView != null )
            {
                Destroy( ItemCardView.gameObject );
            }

            ItemCardView = itemCardView;
            BuffCardItemModel = buffCardItemModel;
            // false keeps the view's local transform relative to the container.
            itemCardView.transform.SetParent( cardMeshContainer, false );
            IsOccupied = true;
            // Reads BuffCardItemModel, so the model has to be assigned before this call.
            UpdateDetailsButtonImage();
            
            if ( viewSpawnOrigin != null )
            {
                playCardTweenToSlot( viewSpawnOrigin );
            }
            else
            {
                updateSlotViewElemsVisibility();
            }
        }

        private void updateSlotViewElemsVisibility()
        {
            slotBgImage.gameObject.SetActive( false );
            ejectButton.gameObject.SetActive( true );
            detailsButton.gameObject.SetActive( true );
        }

        private void playCardTweenToSlot( Transform viewSpawnOrigin )
        {
            // Starts small, turned and at the origin's world position; the tweens below bring it
            // to scale 1, zero local rotation and the container position over 0.3 s.
            ItemCardView.transform.localScale = new Vector3( CARD_SLOT_EQUIP_TWEEN_SEC, CARD_SLOT_EQUIP_TWEEN_SEC, CARD_SLOT_EQUIP_TWEEN_SEC );
            ItemCardView.transform.localRotation = Quaternion.Euler( 45, 180, 0 );
            ItemCardView.transform.position = viewSpawnOrigin.position;

            ItemCardView.transform.DOScale( 1, CARD_SLOT_EQUIP_TWEEN_SEC )
                        .SetEase( Ease.OutCubic )
                        .OnComplete( updateSlotViewElemsVisibility );
            ItemCardView.transform.DOLocalRotate( Vector3.zero, CARD_SLOT_EQUIP_TWEEN_SEC );
            ItemCardView.transform.DOMove( 
                cardMeshContainer.transform.position, 
                CARD_SLOT_EQUIP_TWEEN_SEC,
                false
            ).SetEase( Ease.OutCubic );
        }

        public void Clear()
        {
            if ( ItemCardView != null )
            {
                Destroy( ItemCardView.gameObject );
            }

            BuffCardItemModel = null;
            IsOccupied = false;
            IsLocked = false;
            resetViewElems();
        }

        private void resetViewElems()
        {
            slotBgImage.gameObject.SetActive( true );
            slotUnlockConditionContainer.SetActive( false );
            unlockedSlotImage.gameObject.SetActive( true );
            ejectButton.gameObject.SetActive( false );
            detailsButton.gameObject.SetActive( false );
        }

        public void UpdateDetailsButtonImage()
        {
            // BuffCardItemModel must be set; after Clear it is null.
            BuffCardLevelProgressData progressData = BuffCardItemModel.GetLevelProgressData();
            // Exact comparison: 0.99 still shows the info image, and only 1f shows the upgrade
            // image.
            bool valuesOverCapped = ( progressData.NormalizedProgress == 1f );
            upgradeDetailsImage.gameObject.SetActive( valuesOverCapped );
            infoDetailsImage.gameObject.SetActive( !valuesOverCapped );
        }
    }
}
