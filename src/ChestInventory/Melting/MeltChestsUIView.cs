/*
 * Holds the melting view's UI references and builds its list. AddView clones a hidden template
 * entry into the list container, fills it, and records it. OnDisable destroys every recorded
 * entry, so each time the view is hidden its list is cleared.
 */
using System.Collections.Generic;
using Inventory.Chests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChestInventory.Melting
{
    public class MeltChestsUIView : MonoBehaviour
    {
        public GameObject ConfirmDialogGameObject;
        public Button ConfirmMeltButton;
        public Button CancelMeltButton;
        public Button CloseMeltingViewButton;
        public TextMeshProUGUI ConfirmationChestsNameText;

        [SerializeField]
        private ChestStackListElemView chestStackListElemViewReference;
        [SerializeField]
        private RectTransform listContainerTranform;

        private List<ChestStackListElemView> activeListElemViews = new List<ChestStackListElemView>();

        void Awake()
        {
            ConfirmDialogGameObject.SetActive(false);
            // The template stays inactive; each clone is activated on its own in AddView.
            chestStackListElemViewReference.gameObject.SetActive(false);
        }

        public ChestStackListElemView AddView(GameObject chestView, ChestItemModel chestItemModel, int gemCount)
        {
            ChestStackListElemView chestStackListElemView =
                Instantiate(chestStackListElemViewReference);
            // With worldPositionStays false, the clone takes its layout from the container.
            chestStackListElemView.transform.SetParent(listContainerTranform, false);
            chestStackListElemView.gameObject.SetActive(true);

            chestStackListElemView.SetData(chestView, chestItemModel, gemCount);
            activeListElemViews.Add(chestStackListElemView);

            return chestStackListElemView;
        }

        public void OnDisable()
        {
            for (int i = 0; i < activeListElemViews.Count; i++)
            {
                // The Unity null check skips entries already destroyed elsewhere, such as one
                // removed after a melt.
                if (activeListElemViews[i] != null)
                {
                    Destroy(activeListElemViews[i].gameObject);
                }
            }
            // Cleared after destroying, so the next AddView starts from an empty list.
            activeListElemViews.Clear();
        }
    }
}
