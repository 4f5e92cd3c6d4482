/*
 * Presents the card details panel and exposes its buttons, texts and containers to
 * CardDetailsController, which fills them in. It shows the equipped location, with a localized
 * not-equipped fallback, the upgrade progress bar and level numbers, and one of three upgrade
 * button states. It also plays a particle and scale-punch effect after an upgrade.
 */
using UnityEngine;
using DG.Tweening;
using DIFramework;
using Inventory.BuffCards;
using Localization;
using UnityEngine.UI;
using TMPro;

namespace CardCollection.CardDetails
{
    public class CardDetailsView : MonoBehaviour
    {
        /// <summary>
        /// Localization token shown as the equipped location when the card is in no slot.
        /// </summary>
        private const string CARD_NOT_EQUIPPED_TOKEN = "cardcollection.carddetails.unequippedcard";

        public Button CloseViewButton;
        public Button EjectCardButton;
        public TextMeshProUGUI CurrentCardStatsText;
        public TextMeshProUGUI NewCardStatsText;
        public TextMeshProUGUI UpgradeCostText;
        public GameObject MeshContainer;

        [SerializeField]
        private TMProLocalizedText equippedCardLocationText;
        public GameObject EquippedLocationObject;

        public GameObject NotOwnedTextGameObject;
        public GameObject UpgradeDetailsContainer;

        public TextMeshProUGUI GoldCurrencyText;

        [SerializeField]
        private ParticleSystem[] upgradParticles;

        public Button UpgradeCardButton;

        [SerializeField]
        private Material barShineMaterial;

        [SerializeField]
        private Image upgradeProgressFillImage;

        [SerializeField]
        private TextMeshProUGUI upgradeProgressText;

        [SerializeField]
        private TextMeshProUGUI currentLevelText;

        [SerializeField]
        private TextMeshProUGUI nextLevelText;

        [SerializeField]
        private TextMeshProUGUI upgradeButtonText;

        [SerializeField]
        private TextMeshProUGUI notEnoughGoldText;

        [SerializeField]
        private TextMeshProUGUI notEnoughCardsText;

        private LocalizationController localizationController;

        /// <summary>
        /// Rewinds and stops every upgrade particle system, so the effects do not play when the
        /// panel first appears.
        /// </summary>
        private void Awake()
        {
            for (int i = 0; i < upgradParticles.Length; i++)
            {
                upgradParticles[i].Stop();
                upgradParticles[i].time = 0;
            }
        }

        public void SetEquippedCardLocation(string location)
        {
            // Fetched lazily on first use rather than in Awake.
            if (localizationController == null)
                localizationController = AppContext.Container.GetRegisteredInstance<LocalizationController>();

            if (string.IsNullOrEmpty(location))
            {
                string localizedLocation = localizationController.GetTranslationForToken(CARD_NOT_EQUIPPED_TOKEN);
                equippedCardLocationText.UpdateSingleReplacement(localizedLocation);
            }
            else
            {
                equippedCardLocationText.UpdateSingleReplacement(location);
            }
        }

        public void PlayUpgradeParticlesAndAnimation()
        {
            for (int i = 0; i < upgradParticles.Length; i++)
            {
                // Each system is stopped and rewound before Play, so a repeated upgrade restarts
                // the effect from the beginning instead of continuing it.
                upgradParticles[i].Stop();
                upgradParticles[i].time = 0;
                upgradParticles[i].Play();
            }

            // Punches the mesh scale by 30% of its current scale for 0.5 seconds with 2 vibrations
            // and elasticity 1.
            MeshContainer.transform.DOPunchScale(MeshContainer.transform.localScale * 0.3f, 0.5f, 2, 1.0f);
        }

        /// <summary>
        /// Three states result: with both requirements met, the button is active and its label
        /// shows. With enough cards but too little gold, the not-enough-gold text shows. Without
        /// enough cards, only the not-enough-cards text shows, whatever the gold balance.
        /// </summary>
        public void SetUpgradable(bool hasEnoughGold, bool hasEnoughCards)
        {
            UpgradeCardButton.interactable = hasEnoughCards && hasEnoughGold;
            upgradeButtonText.gameObject.SetActive(hasEnoughCards && hasEnoughGold);
            notEnoughCardsText.gameObject.SetActive(!hasEnoughCards);
            notEnoughGoldText.gameObject.SetActive(hasEnoughCards && !hasEnoughGold);
        }

        public void SetUpgradeProgress(BuffCardLevelProgressData bclpd, BuffCardItemModel buffCardItemModel)
        {
            upgradeProgressText.text = buffCardItemModel.GetNumUnconsumedCards() + "/" + bclpd.DeltaCardsForNextLevel;
            currentLevelText.text = bclpd.CurrentOneBasedLevel.ToString();
            nextLevelText.text = bclpd.NextOneBasedLevel.ToString();
            upgradeProgressFillImage.fillAmount = bclpd.NormalizedProgress;
            // The shine material appears only on a full bar, which matches the card requirement in
            // CheckUpgradeButtonConditions.
            upgradeProgressFillImage.material = bclpd.NormalizedProgress == 1f ? barShineMaterial : null;
        }
    }
}
