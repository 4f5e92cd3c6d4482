/*
 * Pools the slot element views for the card-slot list. AddSlot reuses a hidden cached view or
 * instantiates a copy of the template beside it, and wires that copy's eject and details clicks to
 * this list's events once, at creation. Clear hides every cached view and forgets the active ones,
 * while the cache only grows. Free-slot lookups scan the active views in add order for the first
 * one that is neither locked nor occupied.
 */
using UnityEngine;

using Inventory.BuffCards;
using System;
using System.Collections.Generic;

namespace CardCollection.CardSlots
{
    public class CardSlotsListView : MonoBehaviour
    {
        /// <summary>
        /// Passes on a details click with the card of the clicked view.
        /// </summary>
        public event Action<BuffCardItemModel> CardDetailsClicked;
        /// <summary>
        /// Passes on an eject click with the view, its card and its slot, read at click time.
        /// </summary>
        public event Action<CardSlotListElemView, BuffCardItemModel, BuffCardSlotItemModel> CardEjected;

        [SerializeField]
        private CardSlotListElemView cardSlotListElemViewRef;
        [SerializeField]
        private GameObject[] placeHolderSlots;

        /// <summary>
        /// Every view ever instantiated, never shrunk. A hidden entry is free for reuse, and
        /// GetListElemViewBySlotID also searches the hidden ones.
        /// </summary>
        private List<CardSlotListElemView> cachedCardSlotListElemViews = new List<CardSlotListElemView>();
        /// <summary>
        /// Views shown for the current group in add order; this order decides which slot is "first"
        /// free.
        /// </summary>
        private List<CardSlotListElemView> activeSlotListElemViews = new List<CardSlotListElemView>();

        /// <summary>
        /// Hides the template so only its copies are visible, and hides the placeholders until
        /// AddSlot shows them.
        /// </summary>
        private void Awake()
        {
            this.cardSlotListElemViewRef.gameObject.SetActive(false);

            for (int i = 0; i < this.placeHolderSlots.Length; i++)
            {
                this.placeHolderSlots[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Clears and destroys the pooled copies, then drops all subscribers.
        /// </summary>
        private void OnDestroy()
        {
            for (int i = 0; i < this.cachedCardSlotListElemViews.Count; i++)
            {
                this.cachedCardSlotListElemViews[i].Clear();
                Destroy(this.cachedCardSlotListElemViews[i].gameObject);
            }

            this.CardDetailsClicked = null;
            this.CardEjected = null;
        }

        /// <summary>
        /// Views are hidden but kept, with their event wiring, so AddSlot can reuse them.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < this.cachedCardSlotListElemViews.Count; i++)
            {
                this.cachedCardSlotListElemViews[i].Clear();
                this.cachedCardSlotListElemViews[i].gameObject.SetActive(false);
            }

            this.activeSlotListElemViews.Clear();
        }

        public CardSlotListElemView AddSlot(BuffCardSlotItemModel buffCardSlotItemModel)
        {
            CardSlotListElemView cardSlotListElemView = null;

            // See if any of the cached CardSlotListElemView are deactivated. These are the ones we can reuse
            for (int i = 0; i < this.cachedCardSlotListElemViews.Count; i++)
            {
                if (!this.cachedCardSlotListElemViews[i].gameObject.activeSelf)
                {
                    cardSlotListElemView = this.cachedCardSlotListElemViews[i];
                    break;
                }
            }

            // We didn't have anything we can reuse, so instantiate another one.
            // Add the view to the cached views and subscribe to its events
            if (cardSlotListElemView == null)
            {
                cardSlotListElemView = Instantiate(this.cardSlotListElemViewRef);
                // Passing false keeps the copy's local layout values under the template's parent
                // instead of its world position.
                cardSlotListElemView.transform.SetParent(this.cardSlotListElemViewRef.transform.parent, false);
                this.cachedCardSlotListElemViews.Add(cardSlotListElemView);

                // Subscribed once per view. The handlers read elemView's models at click time, so
                // a reused view reports the slot it now shows.
                cardSlotListElemView.EjectClicked += (CardSlotListElemView elemView) => 
                {
                    if (this.CardEjected != null)
                    {
                        this.CardEjected(elemView, elemView.BuffCardItemModel, elemView.BuffCardSlotItemModel);
                    }
                };
                cardSlotListElemView.DetailsClicked += (CardSlotListElemView elemView) => 
                {
                    if (this.CardDetailsClicked != null)
                    {
                        this.CardDetailsClicked(elemView.BuffCardItemModel);
                    }
                };

                // Move the place holders to the last position
                for (int i = 0; i < this.placeHolderSlots.Length; i++)
                {
                    // After each new copy, the placeholders are moved back to the end of the
                    // sibling order so they stay after the real slots.
                    this.placeHolderSlots[i].transform.SetAsLastSibling();
                }
            }

            this.activeSlotListElemViews.Add(cardSlotListElemView);
            cardSlotListElemView.gameObject.SetActive(true);
            cardSlotListElemView.BuffCardSlotItemModel = buffCardSlotItemModel;

            // Placeholders become visible once any slot is added; only Awake hides them again.
            for (int i = 0; i < this.placeHolderSlots.Length; i++)
            {
                this.placeHolderSlots[i].gameObject.SetActive(true);
            }

            return cardSlotListElemView;
        }

        /// <summary>
        /// Uses the same scan as GetFirstFreeSlot, so both pick the same view if nothing changes in
        /// between. It throws when every active view is locked or occupied.
        /// </summary>
        public CardSlotListElemView EquipToFirstFreeSlot(BuffCardItemModel buffCardItemModel, ItemCardView itemCardView, Transform viewSpawnOrigin)
        {
            for (int i = 0; i < this.activeSlotListElemViews.Count; i++)
            {
                if (!this.activeSlotListElemViews[i].IsLocked && !this.activeSlotListElemViews[i].IsOccupied)
                {
                    this.activeSlotListElemViews[i].SetDataAndMeshView(buffCardItemModel, itemCardView, viewSpawnOrigin);
                    return activeSlotListElemViews[i];
                }
            }

            throw new Exception("Couldn't find free slot view.");
        }

        /// <summary>
        /// Returns the first active view's slot model that is neither locked nor occupied, and
        /// throws when there is none.
        /// </summary>
        public BuffCardSlotItemModel GetFirstFreeSlot()
        {
            for (int i = 0; i < this.activeSlotListElemViews.Count; i++)
            {
                if (!this.activeSlotListElemViews[i].IsLocked && !this.activeSlotListElemViews[i].IsOccupied)
                {
                    return this.activeSlotListElemViews[i].BuffCardSlotItemModel;                 
                }
            }

            throw new Exception("Couldn't find free slot.");
        }

        /// <summary>
        /// Searches all cached views, hidden ones included, and returns null when none holds the
        /// slot ID.
        /// </summary>
        public CardSlotListElemView GetListElemViewBySlotID(string slotID)
        {
            for (int i = 0; i < this.cachedCardSlotListElemViews.Count; i++)
            {
                if (this.cachedCardSlotListElemViews[i].BuffCardSlotItemModel.ID == slotID)
                {
                    return this.cachedCardSlotListElemViews[i];
                }
            }

            return null;
        }
    }
}
