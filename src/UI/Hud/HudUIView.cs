/*
 * Holds the HUD's scene references and its self-contained presentation logic. Awake wires the news
 * and apology buttons and forces the starting visibility of each HUD section. The other methods
 * slide the extra-options panel with DOTween, spin a save icon while both save buttons are locked,
 * format gold, and show badge counts capped at "99+". The news and apology panels open one frame
 * after they are requested, through coroutines.
 */
using Localization;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using DIFramework;
using Player;
using System.Collections.Generic;
using World;
using World.Zones.Quests;
using World.Zones;
using System.Collections;
using Theatre;
using TMPro;
using System.Linq;
using Utils;

namespace UI.Hud
{
    ///<summary>
    /// Responsibilities: 
    /// Owns HudUI canvas and any prefab scene elements it requires before injection. To be injected by parent HudUIController
    ///</summary>
    public class HudUIView : MonoBehaviour
    {      

        //the amount of time it takes to show/hide extra options button panel
        private const float EXTRA_PANEL_MOVE_TIME = 0.2f;
        //the amount of time it takes to rotate and fade the SAVE icon animation
        private const float SAVE_ROTATION_TIME_SEC = 4;

        /// <summary>
        /// Passed to NumberUtils.GetSuffixedStringFromNumber when formatting the gold text.
        /// </summary>
        private const int NUMBER_OF_DIGITS_AFTER_DECIMAL = 3;

        //Used for PrefabLoader stuff
        public const string VIEW_PREFAB_NAME = "HudUIView";

        //This IS has its location defined in HudUIView prefab. We instantiate the prefab in HudUIController.
        public GameObject HudUICanvas;

        public GameObject LeftOptionsContainer;
        public Button SkillPointsButton;
        public TextMeshProUGUI SkillPointsText;
        public Button VaultButton;
        public TextMeshProUGUI ChestsWaitingText;
        public Button StoreButton;
        public Button MapButton;
        public AdWatchAndBuffHudButton AdWatchAndBuffButton;
        public GameObject MapNotification;
        public GameObject RightOptionsContainer;
        public Button TransmuteButton;
        public Button EquipButton;
        public Button QuestUIButton;

        public Button BuyMultipleButton;
        public TMProLocalizedText BuyMultipleButtonNumberText;

        public GameObject CornerBarsContainer;
        public Slider ExperienceBar;
        public TextMeshProUGUI CurrentLevelText;

        public GameObject ExtraOptionsContainer;
        public Button ExtraOptionsButton; //anchor object to show/hide options
        public RectTransform ExtraOptionsPanel; //this has animation stuff above on the RectTransform
        public Button CloseExtraOptionsButton;
        public Button SaveButon;
        public Image SaveIconImage;
        public Button SettingsButton;
        public Button DailyRewardsButton;
        public Button NewsButton;
        public Button TwitterButton;
        public Button FacebookButton;
        public Button SaveAndQuitButon;
        public Image SaveAndQuitIconImage;

        public GameObject MapViewLayout;
        public Button MapVaultButton;
        public Button MapCardCollectionButton;
        public TextMeshProUGUI MapChestsWaitingText;

        public HudShowcaseButton ShowcasedItemButton;

        public GameObject BottomBarsContainer;
        public TextMeshProUGUI GoldAmountText;
        public Button GemAreaButton;
        public TextMeshProUGUI GemAmountText;
        public TextMeshProUGUI ExpToLevelNumber;

        public HudUILevelUpView HudUILevelUpView;

        public Button CloseNewsButton;
        public NewsPanel NewsPanel;

        public GameObject ApologyContainer;
        public Button closeApologyContainerButton;

        /// <summary>
        /// Local positions that the extra-options panel tweens between when closing and opening;
        /// only x differs.
        /// </summary>
        private readonly Vector3 HIDE_EXTRA_PANEL_POS = new Vector3(-1185f, 0f, 0f);
        private readonly Vector3 SHOW_EXTRA_PANEL_POS = new Vector3(-735f, 0f, 0f);

        public void Awake()
        {  
            NewsButton.onClick.AddListener(ShowNews);
            CloseNewsButton.onClick.AddListener(CloseNews);

            // NOTE: Forcing this view to be active so that the viewLifecycle is driven by the HudUIController and not from Unity initialization
            LeftOptionsContainer.SetActive(true); 
            RightOptionsContainer.SetActive(true);
            CornerBarsContainer.SetActive(true);
            ExtraOptionsContainer.SetActive(true);
            // Unlike the other containers, the bottom bars and the map layout start hidden.
            BottomBarsContainer.SetActive(false); 
            MapViewLayout.SetActive(false);
            BuyMultipleButton.gameObject.SetActive(true);
            HudUILevelUpView.gameObject.SetActive(false);            
            CloseExtraOptionsButton.gameObject.SetActive(false);
            MapNotification.SetActive(false);
            ShowcasedItemButton.gameObject.SetActive(false);

            ApologyContainer.SetActive(false);
            closeApologyContainerButton.onClick.AddListener(() =>
            {
                ApologyContainer.SetActive(false);
            });
        }

        public void CloseNews()
        {
            NewsPanel.gameObject.SetActive(false);
        }

        public void ShowNews()
        {
            // The panel is shown by a coroutine, so this component's GameObject must be active
            // when ShowNews is called.
            StartCoroutine(showNewsOnNextFrame());
        }
        public IEnumerator showNewsOnNextFrame()
        {
            // Yielding null resumes on the next frame, so the panel is activated one frame after
            // the request.
            yield return null;
            NewsPanel.gameObject.SetActive(true);
        }

        public void OpenExtraOptionsPanel()
        {
            //set these buttons to non-interactable so the user can't click them while the panel is transitioning            
            ExtraOptionsButton.interactable = false;
            // The close button stays hidden while the panel moves and is shown again only in
            // OnOpenExtraPanelComplete.
            CloseExtraOptionsButton.gameObject.SetActive(false);

            ExtraOptionsPanel.DOLocalMove(SHOW_EXTRA_PANEL_POS, EXTRA_PANEL_MOVE_TIME).OnComplete(OnOpenExtraPanelComplete);
        }

        private void OnOpenExtraPanelComplete()
        {
            ExtraOptionsButton.interactable = true;
            CloseExtraOptionsButton.gameObject.SetActive(true);
        }

        public void CloseExtraOptionsPanel()
        {
            ExtraOptionsButton.interactable = false;
            CloseExtraOptionsButton.gameObject.SetActive(false);

            // Closing leaves CloseExtraOptionsButton hidden and only makes the anchor button
            // clickable again when the tween ends.
            ExtraOptionsPanel.DOLocalMove(HIDE_EXTRA_PANEL_POS, EXTRA_PANEL_MOVE_TIME).OnComplete(OnCloseExtraPanelComplete);
        }

        private void OnCloseExtraPanelComplete()
        {
            ExtraOptionsButton.interactable = true;
        }

        public void ShowApology()
        {
            // Same one-frame delay as ShowNews, with the same need for an active GameObject.
            StartCoroutine(showApologyOnNextFrame());
        }
        public IEnumerator showApologyOnNextFrame()
        {
            yield return null;
            ApologyContainer.SetActive(true);
        }

        public void SetGoldAmount(double goldAmount)
        {
            string goldAmountString = NumberUtils.GetSuffixedStringFromNumber(goldAmount, NUMBER_OF_DIGITS_AFTER_DECIMAL);
            GoldAmountText.text = goldAmountString;
        }

        public void PlaySaveIconRotationAnim()
        {
            playSaveRotationAnim(SaveIconImage);
        }

        public void PlaySaveAndQuitRotationAnim()
        {
            playSaveRotationAnim(SaveAndQuitIconImage);
        }

        /// <summary>
        /// Both save buttons are locked and both icons greyed, whichever image spins. The callback
        /// restores them after the full 4-second clockwise turn, which FastBeyond360 allows at -360
        /// degrees.
        /// </summary>
        private void playSaveRotationAnim(Image image)
        {
            SaveButon.interactable = false;
            SaveAndQuitButon.interactable = false;
            SaveIconImage.color = Color.grey;
            SaveAndQuitIconImage.color = Color.grey;

            image.transform.DORotate(new Vector3(0f, 0f, -360), SAVE_ROTATION_TIME_SEC, RotateMode.FastBeyond360).OnComplete(() =>
            {
                SaveButon.interactable = true;
                SaveAndQuitButon.interactable = true;
                SaveIconImage.color = Color.white;
                SaveAndQuitIconImage.color = Color.white;
                SaveIconImage.transform.localRotation = Quaternion.Euler(Vector3.zero);
            });            
        }

        public void SetPlayerChestCount(int chestCount)
        {
            // Zero hides the badge (the text's parent) on both the HUD and the map. Otherwise 150
            // shows "99+" and 42 shows "42".
            if (chestCount == 0)
            {
                ChestsWaitingText.transform.parent.gameObject.SetActive(false);
                MapChestsWaitingText.transform.parent.gameObject.SetActive(false);
                return;
            }
            ChestsWaitingText.transform.parent.gameObject.SetActive(true);
            MapChestsWaitingText.transform.parent.gameObject.SetActive(true);
            if (chestCount >= 100)
            {
                ChestsWaitingText.text = "99+";
                MapChestsWaitingText.text = "99+";
            }
            else
            {
                ChestsWaitingText.text = chestCount.ToString();
                MapChestsWaitingText.text = chestCount.ToString();
            }
        }

        public void SetUnusedStarPoints(int unusedStarPoints)
        {
            // Same badge rule as chests, applied to the single skill-points badge: zero hides it,
            // and 100 or more shows "99+".
            if (unusedStarPoints == 0) 
            {
                SkillPointsText.transform.parent.gameObject.SetActive(false);
                return;
            }
            SkillPointsText.transform.parent.gameObject.SetActive(true);
            if (unusedStarPoints >= 100)
            {
                SkillPointsText.text = "99+";
            }
            else
            {
                SkillPointsText.text = unusedStarPoints.ToString();
            }            
        }
    }
}
