/*
 * Owns the store screen's references and builds item views by cloning a hidden template into the
 * bundle or gem container. Awake hides the template and the secondary panels. OnDisable destroys
 * the spawned item views, clears the confirm dialog's views and turns off the reveal particles, so
 * each showing starts with empty containers. ActivateCenterAreaFlurish scales the confirm dialog
 * in after a delay and keeps the close button disabled until that finishes.
 */
using Currency;
using DG.Tweening;
using TMPro;
using UI;
using UI.Store.Commands;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UI.Store
{
    public class StoreUIView : MonoBehaviour
    {
        private const float SCALE_SHOWCASE_ITEM_DELAY_TIME = 0.5f;
        private const float SCALE_SHOWCASE_ITEM_SHOW_TIME = 0.2f;
        public const string UI_RENDER_LAYER = "StoreUIView";
        public const string MESH_RENDER_LAYER = "StoreUIMeshes";
        public const string VIEW_PREFAB_NAME = "StoreUIView";

        public TextMeshProUGUI GemsCountText;
        public ConfirmPurchaseDialogView ConfirmPurchaseDialogView;
        public PurchaseSummaryView PurchaseSummaryView;
        public Button CloseButton;
        public StatusDialog StatusDialog;
        public Transform ErrorDialog;
        public Button CloseErrorButton;
        public Button ShowFullStoreButton;
        public Transform BundlePurchasesContainer;
        public Transform GemPurchasesContainer;
        public GameObject ItemsScrollContainerLeft;
        public GameObject MeshBlockerImageLeft;
        public GameObject ItemsScrollContainerRight;
        public GameObject MeshBlockerImageRight;
        public GameObject ConfirmPurchaseDialog;
        public GameObject RevealParticleSystem;

        [SerializeField]
        private PurchasableItemView purchasableItemViewReference;
        [SerializeField]
        private Transform purchaseableItemsUI;
        [SerializeField]
        private Canvas meshBlockerCanvas;
        [SerializeField]
        private TextMeshProUGUI incomeCurrencyGlyph;

        private void Awake()
        {
            // The template stays inactive so only its clones appear; createPurchaseItem activates
            // each clone.
            purchasableItemViewReference.gameObject.SetActive(false);
            PurchaseSummaryView.gameObject.SetActive(false);
            PurchaseSummaryView.PurchaseSummaryBackground.gameObject.SetActive(false);
            ShowFullStoreButton.gameObject.SetActive(false);
            ErrorDialog.gameObject.SetActive(false);
            RevealParticleSystem.SetActive(false);
        }

        public void SetPurchaseItemsUIVisibility(bool visible)
        {
            purchaseableItemsUI.gameObject.SetActive(visible);
            // The mesh blocker canvas is toggled with the item list so both appear and disappear
            // together.
            meshBlockerCanvas.gameObject.SetActive(visible);
        }

        public void SetIncomeCurrencyGlyphText(string glyphText) { incomeCurrencyGlyph.text = glyphText; }

        private void OnDisable()
        {
            // Walks backwards by index while destroying children. The template is kept if it is a
            // child of the bundle container.
            for (int i = BundlePurchasesContainer.childCount - 1; i >= 0; i--)
            {
                Transform obj = BundlePurchasesContainer.GetChild(i);
                if (obj.gameObject != purchasableItemViewReference.gameObject)
                {
                    Destroy(obj.gameObject);
                }
            }
            // There is no template check here, so every child of the gem container is destroyed.
            for (int i = GemPurchasesContainer.childCount - 1; i >= 0; i--)
            {
                Transform obj = GemPurchasesContainer.GetChild(i);
                Destroy(obj.gameObject);
            }

            ConfirmPurchaseDialogView.ClearViews();
            RevealParticleSystem.SetActive(false);
        }

        public PurchasableItemView AddBundlePurchaseItem() {

            PurchasableItemView purchasableItemView = createPurchaseItem(BundlePurchasesContainer);

            return purchasableItemView;
        }

        public PurchasableItemView AddGemPurchaseItem() {

            PurchasableItemView purchasableItemView = createPurchaseItem(GemPurchasesContainer);

            return purchasableItemView;
        }

        private PurchasableItemView createPurchaseItem(Transform container)
        {
            PurchasableItemView spawnedSoloPairPurchaseItem = Instantiate(purchasableItemViewReference);
            // Passing false keeps the clone's local layout values relative to the new parent
            // instead of keeping its world position.
            spawnedSoloPairPurchaseItem.transform.SetParent(container, false);
            spawnedSoloPairPurchaseItem.gameObject.SetActive(true);

            return spawnedSoloPairPurchaseItem;
        }

        public void ActivateCenterAreaFlurish(bool skip)
        {
            // When skip is true, the dialog snaps to full size with no animation and no particles.
            if (skip)
            {
                ConfirmPurchaseDialog.transform.localScale = Vector3.one;
                return;
            }

            // The close button stays disabled until the tween completes: 0.5 s delay plus 0.2 s
            // scaling, about 0.7 s in all.
            CloseButton.interactable = false;
            ConfirmPurchaseDialog.transform.localScale = Vector3.zero;
            ConfirmPurchaseDialog.transform.DOScale(Vector3.one, SCALE_SHOWCASE_ITEM_SHOW_TIME)
                .SetDelay(SCALE_SHOWCASE_ITEM_DELAY_TIME)
                .OnComplete(OnShowComplete);
            RevealParticleSystem.SetActive(true);
        }

        private void OnShowComplete()
        {
            CloseButton.interactable = true;
        }
    }
}
