/*
 * Shows one card entry in a card list, with its name, rarity background, level and upgrade
 * progress, and its owned, equipped and upgradeable state. It passes equip and details clicks on
 * to listeners. SetData fills in the card and its progress, and SetDetailsState and
 * SetCardEquipped update the owned and equipped flags. Each of them re-derives the background tint
 * and the details icon from the stored flags, so the end state does not depend on the order of
 * calls. After either button is clicked, both stay disabled for one second and then come back
 * according to the stored owned and equipped flags.
 */
using System;
using System.Collections;
using Inventory.BuffCards;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CardCollection.CardSelection
{
    [RequireComponent(typeof(Button))]
    public class CardListElemView : MonoBehaviour
    {
        /// <summary>
        /// Filled as unconsumed cards over cards needed for the next level, for example "3 / 10".
        /// </summary>
        private const string UPGRADE_PROGRESS_FORMATTED_STRING = "{0} / {1}";
        
        public event Action<CardListElemView> EquipClicked;
        public event Action<CardListElemView> DetailsClicked;

        public GameObject VisibilityContainer;
        public BuffCardItemModel BuffCardItemModel;
        /// <summary>
        /// Set through SetDetailsState and hidden from the inspector because it is runtime state.
        /// </summary>
        [HideInInspector] public bool IsCardOwned;
        
        /// <summary>
        /// Looked up on first use and cached in the field below.
        /// </summary>
        public RectTransform RectTransform
        {
            get
            {
                if (this.rectTransform == null)
                {
                    this.rectTransform = GetComponent<RectTransform>();
                }

                return this.rectTransform;
            }
        }
        private RectTransform rectTransform;

        [SerializeField] private TextMeshProUGUI cardNameText;
        [SerializeField] private TextMeshProUGUI equipDetailsText;
        [SerializeField] private Image upgradeProgressBarBGImage;
        [SerializeField] private Image upgradeProgressBarImage;
        [SerializeField] private TextMeshProUGUI upgradeProgressText;
        [SerializeField] private Button cardDetailsButton;
        
        [SerializeField] private Image upgradeImage;
        [SerializeField] private Image infoImage;
        [SerializeField] private Image notOwnedImage;

        [SerializeField] private Image bgImage;

        [SerializeField] private Button button;
        /// <summary>
        /// Background tints: unowned cards are greyed more strongly than equipped ones.
        /// </summary>
        [SerializeField] private Color unownedTint = new Color(.7f, .7f, .7f, 1);
        [SerializeField] private Color equippedTint = new Color(.85f, .85f, .85f, 1);

        [SerializeField] private TextMeshProUGUI currentLevelText;
        [SerializeField] private TextMeshProUGUI nextLevelText;
        
        [SerializeField] private TextMeshProUGUI notOwnedText;

        /// <summary>
        /// Searched by rarity in SetData; the last matching entry wins, and with no match the
        /// background sprite stays as it was.
        /// </summary>
        [SerializeField] private RarityBGSprite[] rarityBGImages;

        [SerializeField] private Material barShineMaterial;
        
        /// <summary>
        /// Holds the most recent re-enable coroutine so OnDestroy can stop it.
        /// </summary>
        private Coroutine enableButtonsCoRoutine;

        private bool isCardEquipped;
        private bool isCardUpgradable;
        private Material defaultMaterial;
        
        private void Awake()
        {
            this.button.onClick.AddListener(() =>
            {
                // Both buttons are disabled before the listeners run, so a second click cannot
                // fire while the first is handled.
                this.button.interactable = false;
                this.cardDetailsButton.interactable = false;
                if (EquipClicked != null)
                {
                    EquipClicked(this);
                }

                // The coroutine restores the buttons one second later.
                this.enableButtonsCoRoutine = StartCoroutine(ReEnableButtons());
            });
            
            this.cardDetailsButton.onClick.AddListener(() =>
            {
                this.button.interactable = false;
                this.cardDetailsButton.interactable = false;
                if (DetailsClicked != null)
                {
                    DetailsClicked(this);
                }
                
                this.enableButtonsCoRoutine = StartCoroutine(ReEnableButtons());
            });
        }

        private IEnumerator ReEnableButtons()
        {
            yield return new WaitForSeconds(1f);
            // The equip button comes back only for an owned, unequipped card, the same rule
            // SetDetailsState and SetCardEquipped use; the details button always comes back.
            button.interactable = this.IsCardOwned && !this.isCardEquipped;
            cardDetailsButton.interactable = true;
        }

        private void OnDestroy()
        {
            if (this.enableButtonsCoRoutine != null)
            {
                // Stops a pending re-enable so it does not touch buttons on a destroyed object.
                StopCoroutine(enableButtonsCoRoutine);
            }
            
            this.button.onClick.RemoveAllListeners();
            this.cardDetailsButton.onClick.RemoveAllListeners();
            
            this.EquipClicked = null;
            this.DetailsClicked = null;
        }

        public void SetData(BuffCardItemModel buffCardItemModel)
        {
            this.BuffCardItemModel = buffCardItemModel;
            // The name, levels and progress are read from the new model before the rarity
            // background is picked.
            this.UpdateUpgradeProgress();
            
            for (int imgIndex = 0; imgIndex < this.rarityBGImages.Length; ++imgIndex)
            {
                // The rarity is matched against the serialized sprite list.
                if (this.rarityBGImages[imgIndex].RarityType == buffCardItemModel.RarityType)
                {
                    this.bgImage.sprite = this.rarityBGImages[imgIndex].Sprite;
                }
            }
        }

        public void SetDetailsState(bool isCardOwned)
        {
            this.IsCardOwned = isCardOwned;
            
            // These two icons are set again at the end by updateDetailsButtonImage, which also
            // takes upgradability into account.
            this.upgradeImage.gameObject.SetActive(isCardOwned);
            this.infoImage.gameObject.SetActive(!isCardOwned);
            
            // Equip stays disabled for unowned or already equipped cards.
            this.button.interactable = isCardOwned && !this.isCardEquipped;
            
            this.currentLevelText.gameObject.SetActive(isCardOwned);
            this.nextLevelText.gameObject.SetActive(isCardOwned);
            this.upgradeProgressBarBGImage.gameObject.SetActive(isCardOwned);
            this.upgradeProgressBarImage.gameObject.SetActive(isCardOwned);
            this.upgradeProgressText.gameObject.SetActive(isCardOwned);

            this.notOwnedText.gameObject.SetActive(!isCardOwned);

            this.updateColor();
            this.updateDetailsButtonImage();
        }

        public void SetCardEquipped(bool equipped, string details = null)
        {
            this.isCardEquipped = equipped;
            // Same equip rule as SetDetailsState, applied to the new equipped flag.
            this.button.interactable = this.IsCardOwned && !this.isCardEquipped;

            // A null or empty details string hides the label instead of showing empty text.
            if (string.IsNullOrEmpty(details))
            {
                this.equipDetailsText.gameObject.SetActive(false);
            }
            else
            {
                this.equipDetailsText.gameObject.SetActive(true);
                this.equipDetailsText.text = details;
            }
            
            this.updateColor();
            this.updateDetailsButtonImage();
        }

        public void UpdateUpgradeProgress()
        {
            this.cardNameText.text = this.BuffCardItemModel.Name;
            BuffCardLevelProgressData bclpd = this.BuffCardItemModel.GetLevelProgressData();
            // A card counts as upgradeable only when normalized progress is exactly 1; for
            // example, 10 of 10 cards gives 1 and turns on the bar shine and the upgrade icon.
            this.isCardUpgradable = bclpd.NormalizedProgress == 1f;        
            this.setShaderShine(this.isCardUpgradable);
            
            this.upgradeProgressBarImage.fillAmount = bclpd.NormalizedProgress;
            this.upgradeProgressText.text = string.Format(UPGRADE_PROGRESS_FORMATTED_STRING, 
                this.BuffCardItemModel.GetNumUnconsumedCards(), 
                bclpd.DeltaCardsForNextLevel); 
            this.currentLevelText.text = bclpd.CurrentOneBasedLevel.ToString();
            this.nextLevelText.text = bclpd.NextOneBasedLevel.ToString();
            this.updateDetailsButtonImage();
        }

        private void setShaderShine(bool enabled)
        {
            // Clearing the material gives the bar its plain look when the card is not upgradeable.
            this.upgradeProgressBarImage.material = !enabled ? null : this.barShineMaterial;
        }

        private void updateColor()
        {
            if (this.IsCardOwned)
            {
                // Owned cards are white, or tinted when equipped; unowned cards always get the
                // unowned tint, whether equipped or not.
                this.bgImage.color = !this.isCardEquipped ? Color.white : this.equippedTint;
            }
            else
            {
                this.bgImage.color = this.unownedTint;
            }
        }

        private void updateDetailsButtonImage()
        {
            // Exactly one of the three icons is active: upgrade for an owned upgradeable card,
            // info for any other owned card, not-owned otherwise.
            this.upgradeImage.gameObject.SetActive(IsCardOwned && this.isCardUpgradable);
            this.infoImage.gameObject.SetActive(IsCardOwned && !this.isCardUpgradable);
            this.notOwnedImage.gameObject.SetActive(!IsCardOwned);
        }

        public void UpdateProgress(BuffCardLevelProgressData bclpd)
        {
            // Unlike UpdateUpgradeProgress, this takes the count from the passed data and leaves
            // the name, levels, shine and icons unchanged.
            this.upgradeProgressText.text = bclpd.RelativeNumCards +"/"+ bclpd.DeltaCardsForNextLevel;
            this.upgradeProgressBarImage.fillAmount = bclpd.NormalizedProgress;
        }
    }
}
