/*
 * Shows one guildhall slot in one of two states: empty, listing the guildhall's restricted
 * guildian types, or occupied, with stats, upgrade and eject buttons and a card object. Button
 * clicks are raised again as events that carry the slot's GuildhallModel. SetupView must run
 * before ShowEmptyView, because that method reads GuildhallModel. SetupView subscribes to the
 * model's spawn-time and capacity events, and Clear removes those subscriptions. SetCardView only
 * works after ShowOccupiedView has marked the slot occupied.
 */
using System;
using DIFramework;
using Inventory.Guildians;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Localization;
using World.Zones.Guildhalls;

namespace UI.City
{
    public class GuildhallCardSlotView : MonoBehaviour
    {
        /// <summary>
        /// Number of particles emitted by each PlayBuildingParticles call.
        /// </summary>
        private const int NUM_BUILDING_PARTICLES = 50;
        /// <summary>
        /// Localization tokens that SetUpgradeButtonMaxed chooses between for the upgrade button
        /// label.
        /// </summary>
        private const string UPGRADE_TOKEN = "global.action.upgraded";
        private const string MAXED_TOKEN = "global.maxed";

        public event Action<GuildhallModel, GuildhallCardSlotView> GuildianCardSlotClicked;
        public event Action<GuildhallModel> UpgradeGuildhallClicked;
        public event Action<GuildhallModel, GuildhallCardSlotView> GuildianCardEjected;

        /// <summary>
        /// Set by ShowEmptyView and ShowOccupiedView; SetCardView throws unless it is true.
        /// </summary>
        public bool IsOccupied { get; private set; }
        /// <summary>
        /// Reset to All whenever the slot is emptied or cleared, and set to the given type by
        /// SetCardView.
        /// </summary>
        public GuildianType EquippedGuildianType { get; private set; }
        public Button UpgradeGuildhallButton;

        [SerializeField]
        private TextMeshProUGUI spawnTime = null;
        [SerializeField]
        private TextMeshProUGUI maxGuildian = null;
        [SerializeField]
        private Button selectGuildianCardButton = null;
        [SerializeField]
        private Button ejectGuildianButton = null;
        [SerializeField]
        private GameObject statsContainer = null;
        [SerializeField]
        private TextMeshProUGUI clickToBuildText = null;
        [SerializeField]
        private Transform CardMeshContainer = null;
        [SerializeField]
        private ParticleSystem buildingParticleSystem = null;
        [SerializeField]
        private TextMeshProUGUI upgradeButtonText = null;
        [SerializeField]
        private GameObject restrictedGuildiansLayout = null;
        [SerializeField]
        private TextMeshProUGUI restrictedGuildiansListText = null;

        /// <summary>
        /// Null until SetupView assigns it.
        /// </summary>
        [HideInInspector]
        public GuildhallModel GuildhallModel;

        /// <summary>
        /// The card object currently parented under CardMeshContainer; SetCardView destroys it
        /// before storing a replacement.
        /// </summary>
        private GameObject cardView;
        private Localization.LocalizationController localizationController;
        /// <summary>
        /// Reused for each restricted-types list so a new builder is not allocated on every
        /// ShowEmptyView call.
        /// </summary>
        private System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

        /// <summary>
        /// Adds the button listeners once per component and fetches the localization controller
        /// that SetUpgradeButtonMaxed needs.
        /// </summary>
        private void Awake()
        {
            EquippedGuildianType = GuildianType.All;

            UpgradeGuildhallButton.onClick.AddListener(onUpgradeGuildhallClicked);
            selectGuildianCardButton.onClick.AddListener(onSelectGuildianCardButtonClicked);
            ejectGuildianButton.onClick.AddListener(onGuildianEjected);

            localizationController = AppContext.Container.GetRegisteredInstance<LocalizationController>();
        }

        /// <summary>
        /// Hides the particle object each time the slot is enabled, so it only appears after
        /// PlayBuildingParticles.
        /// </summary>
        private void OnEnable()
        {
            buildingParticleSystem.gameObject.SetActive(false);
        }

        /// <summary>
        /// Subscribes to the model, then calls both handlers at once so the labels show the current
        /// values before any change event fires. A null GuildianItemModel selects the empty state.
        /// </summary>
        public void SetupView(GuildhallModel guildhallModel)
        {
            GuildhallModel = guildhallModel;
            GuildhallModel.SpawnTimeUpdated += onGuildhallSpawnTurnsUpdated;
            GuildhallModel.GuildhallCapacityUpdated += onGuildhallCapacityUpdated;

            onGuildhallSpawnTurnsUpdated();
            onGuildhallCapacityUpdated();

            if (guildhallModel.GuildianItemModel == null)
            {
                ShowEmptyView();
            }
            else
            {
                ShowOccupiedView();
            }
        }

        public void ShowEmptyView()
        {
            EquippedGuildianType = GuildianType.All;
            IsOccupied = false;
            UpgradeGuildhallButton.gameObject.SetActive(false);
            ejectGuildianButton.gameObject.SetActive(false);
            statsContainer.gameObject.SetActive(false);
            clickToBuildText.gameObject.SetActive(true);
            CardMeshContainer.gameObject.SetActive(false);

            clearCardMesh();

            // Resets the shared builder. For example, two restricted types give "A\nB", while an
            // empty array leaves the text empty and the layout hidden.
            stringBuilder.Length = 0;
            for (int i = 0; i < GuildhallModel.RestrictedGuildianTypes.Length; i++)
            {

                if (i > 0)
                {
                    stringBuilder.Append("\n");
                }
                stringBuilder.Append(GuildhallModel.RestrictedGuildianTypes[i].ToString());
            }

            restrictedGuildiansListText.text = stringBuilder.ToString();
            restrictedGuildiansLayout.SetActive(stringBuilder.Length > 0);
        }

        public void ShowOccupiedView()
        {
            IsOccupied = true;
            UpgradeGuildhallButton.gameObject.SetActive(true);
            ejectGuildianButton.gameObject.SetActive(true);
            statsContainer.gameObject.SetActive(true);
            clickToBuildText.gameObject.SetActive(false);
            CardMeshContainer.gameObject.SetActive(true);
        }

        /// <summary>
        /// Throws unless the slot is occupied, and destroys any previous card so only one card
        /// stays under the container.
        /// </summary>
        public void SetCardView(GameObject view, GuildianType guildianType)
        {
            if (!IsOccupied)
            {
                throw new Exception("Card view can only be set on a slot that is occupied.");
            }

            if (cardView != null)
            {
                UnityEngine.Object.Destroy(cardView);
            }

            cardView = view;
            cardView.transform.SetParent(CardMeshContainer, false);
            EquippedGuildianType = guildianType;
        }

        public void PlayBuildingParticles()
        {
            // The object is activated before emitting because OnEnable deactivates it.
            buildingParticleSystem.gameObject.SetActive(true);
            buildingParticleSystem.Emit(NUM_BUILDING_PARTICLES);
        }

        /// <summary>
        /// Removes the model subscriptions made in SetupView and empties the card container;
        /// GuildhallModel and IsOccupied are left unchanged.
        /// </summary>
        public void Clear()
        {
            if (GuildhallModel != null)
            {
                GuildhallModel.SpawnTimeUpdated -= onGuildhallSpawnTurnsUpdated;
                GuildhallModel.GuildhallCapacityUpdated -= onGuildhallCapacityUpdated;
            }
            EquippedGuildianType = GuildianType.All;
            clearCardMesh();
        }


        private void clearCardMesh()
        {
            // Unity's Destroy takes effect at the end of the frame, so childCount and the child
            // indices stay stable while this loop runs.
            for (int i = 0; i < CardMeshContainer.childCount; ++i)
            {
                Destroy(CardMeshContainer.GetChild(i).gameObject);
            }
        }

        private void onGuildhallSpawnTurnsUpdated()
        {
            spawnTime.text = GuildhallModel.SpawnTurns.ToString();
        }

        private void onGuildhallCapacityUpdated()
        {
            // The label shows capacity including gilding, as returned by the model.
            maxGuildian.text = GuildhallModel.GetCurrentCapacityWithGilding().ToString();
        }

        /// <summary>
        /// Each click handler raises its event only when it has subscribers.
        /// </summary>
        public void onUpgradeGuildhallClicked()
        {
            if (UpgradeGuildhallClicked != null)
            {
                UpgradeGuildhallClicked(GuildhallModel);
            }
        }

        public void onSelectGuildianCardButtonClicked()
        {
            if (GuildianCardSlotClicked != null)
            {
                GuildianCardSlotClicked(GuildhallModel, this);
            }
        }

        private void onGuildianEjected()
        {
            if (GuildianCardEjected != null)
            {
                GuildianCardEjected(GuildhallModel, this);
            }
        }

        public void SetUpgradeButtonMaxed(bool upgradesMaxed)
        {
            // Shows the maxed label when upgradesMaxed is true, otherwise the upgrade label.
            upgradeButtonText.text = localizationController.GetTranslationForToken(!upgradesMaxed ? UPGRADE_TOKEN : MAXED_TOKEN);
        }
    }
}
