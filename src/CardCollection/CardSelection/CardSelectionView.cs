/*
 * Holds the inspector references to the card list and filter views that CardSelectionController
 * reads.
 */
using Inventory.BuffCards;
using Rarity;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;


namespace CardCollection.CardSelection
{
    public class CardSelectionView : MonoBehaviour
    {
        public CardListView CardListView;
        public CardFiltersView CardFiltersView;
    }
}
