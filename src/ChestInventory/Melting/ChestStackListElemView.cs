/*
 * Shows one chest stack in the melting list. SetData reparents a chest mesh under the entry and
 * fills in the name, stack count, description and gem texts. A click on the Button on the same
 * GameObject raises Clicked with this entry.
 */
using System;
using Inventory.Chests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChestInventory.Melting
{
    [RequireComponent(typeof(Button))]
    public class ChestStackListElemView : MonoBehaviour
    {
        public event Action<ChestStackListElemView> Clicked;

        /// <summary>
        /// Set by SetData; click subscribers read it to learn which stack was chosen.
        /// </summary>
        [HideInInspector]
        public ChestItemModel ChestItemModel;

        [SerializeField]
        private Transform chestMeshContainer;

        [SerializeField]
        private TextMeshProUGUI chestNameText;

        [SerializeField]
        private TextMeshProUGUI stackCountText;

        [SerializeField]
        private TextMeshProUGUI descriptionText;

        [SerializeField]
        private TextMeshProUGUI gemCountText;

        void Awake()
        {
            // RequireComponent guarantees that GetComponent finds a Button.
            GetComponent<Button>().onClick.AddListener(onButtonClicked);
        }

        void OnDestroy()
        {
            GetComponent<Button>().onClick.RemoveAllListeners();
            // Clears the event and model reference so a destroyed entry keeps no subscribers or
            // model alive.
            Clicked = null;
            ChestItemModel = null;
        }

        void onButtonClicked()
        {
            if (Clicked != null)
            {
                Clicked(this);
            }
        }

        public void SetData(GameObject chestMeshView, ChestItemModel chestItemModel, int gemCount)
        {
            // With worldPositionStays false, the mesh keeps its local transform values relative to
            // the container.
            chestMeshView.transform.SetParent(chestMeshContainer, false);

            chestNameText.text = chestItemModel.Name;
            stackCountText.text = chestItemModel.StackedCount.ToString();
            descriptionText.text = chestItemModel.Description;
            gemCountText.text = gemCount.ToString();
            ChestItemModel = chestItemModel;
        }
    }
}
