/*
 * Provides an in-game debug panel whose controls change live game state: turn speed, player level
 * and gold, language, boss recharge, quest levels on the visible zone, prestige difficulty, HUD
 * visibility and a device info readout. Awake wires each control to its handler and closes the
 * panel, then Start deactivates the whole object, so it must be reactivated before any control can
 * be reached. Handlers look up services in AppContext.Container when they run, and the world
 * controller and player model are kept in fields after their first lookup. The turn label advances
 * through the ITurnListener callback.
 */
using DIFramework;
using Localization;
using Platforms;
using Player;
using Rarity;
using TurnBased;
using UI.Hud;
using UI.Zone;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using World;
using World.Commands;
using World.Zones;
using World.Zones.Cities;
using World.Zones.Quests;

public class EditorUtilitiesDispatcherView : MonoBehaviour, ITurnListener
{
    [SerializeField]
    Text TurnNumText;
    [SerializeField]
    Text TurnsPerSecText;
    [SerializeField]
    Slider TurnsPerSecSlider;
    [SerializeField]
    InputField LevelInputField;
    [SerializeField]
    Button LevelConfirmButton;
    [SerializeField]
    InputField GoldInputField;
    [SerializeField]
    Button GoldConfirmButton;
    [SerializeField]
    GameObject OpenPanelButtonContainer;
    [SerializeField]
    GameObject EditorPanelObject;
    [SerializeField]
    Button OpenPanelButton;
    [SerializeField]
    Button ClosePanelButton;
    [SerializeField]
    Dropdown LangDropdown;
    [SerializeField]
    Button ResetBossButton;
    [SerializeField]
    Button BuildAllIslandButton;
    [SerializeField]
    Toggle MinReqQuestLevelsOnBuildToggle;
    [SerializeField]
    Button UnlockPrestigeButton;
    [SerializeField]
    Text fpsText;
    [SerializeField]
    Button toggleHudButton;
    [SerializeField]
    Button deviceInfoButton;
    [SerializeField]
    GameObject deviceInfoContainer;
    [SerializeField]
    Text deviceInfoText;

    const int MAX_NUM_FPS_SAMPLES = 100;
    float numFpsSamplesRecip = 1f / MAX_NUM_FPS_SAMPLES;

    const string NUM_TURNS_PREFIX = "Turn #: ";
    const string TURNS_PER_SEC_PREFIX = "Turns/Second: ";
    /// <summary>
    /// Set by onTurnsPerSecChanged on first use and stays null until a WorldController is
    /// registered.
    /// </summary>
    WorldController worldController;
    /// <summary>
    /// Set on the first gold or level confirmation and reused after that.
    /// </summary>
    Player.PlayerModel playerModel;

    int fpsSamples;
    float deltaTimeSum;
    /// <summary>
    /// Counts calls to onNextTurnStarted since this component was created, not a turn number read
    /// from the game.
    /// </summary>
    int numTurnsElapsed;

    void Awake()
    {
        LevelConfirmButton.onClick.AddListener(OnConfirmLevelChange);
        GoldConfirmButton.onClick.AddListener(OnConfirmGoldChange);
        TurnsPerSecSlider.onValueChanged.AddListener(onTurnsPerSecChanged);

        OpenPanelButton.onClick.AddListener(OpenEditorPanel);
        ClosePanelButton.onClick.AddListener(CloseEditorPanel);
        LangDropdown.onValueChanged.AddListener(onLangChanged);
        ResetBossButton.onClick.AddListener(onResetBossClicked);
        BuildAllIslandButton.onClick.AddListener(onBuildAllIslandClicked);
        UnlockPrestigeButton.onClick.AddListener(onUnlockPrestigePressed);
        // The panel starts closed until OpenEditorPanel runs.
        EditorPanelObject.SetActive(false);

        toggleHudButton.onClick.AddListener(onHudToggled);
        deviceInfoButton.onClick.AddListener(onDeviceInfoClicked);
        deviceInfoContainer.gameObject.SetActive(false);
    }

    void onDeviceInfoClicked()
    {
        // Visibility is flipped first, and the text is rebuilt only when the container has just
        // been shown, so closing it does no extra work.
        deviceInfoContainer.gameObject.SetActive(!deviceInfoContainer.gameObject.activeSelf);

        if(!deviceInfoContainer.gameObject.activeSelf)
        {
            return;
        }

        // Screen.currentResolution reports the display's resolution, which can differ from the
        // game window in windowed mode.
        var info = "Resolution: " + Screen.currentResolution.width + "x" + Screen.currentResolution.height;
        info += "\n" + "DeviceModel: " + SystemInfo.deviceModel;
        info += "\n" + "DeviceName: " + SystemInfo.deviceName;
        info += "\n" + "SystemMemory: " + SystemInfo.systemMemorySize;
        info += "\n" + "LogicalCores: " + SystemInfo.processorCount;
        info += "\n" + "GraphicsDeviceID: " + SystemInfo.graphicsDeviceID;
        info += "\n" + "GraphicsMemSize: " + SystemInfo.graphicsMemorySize;
        info += "\n" + "GraphicsShaderLevel: " + SystemInfo.graphicsShaderLevel;

        deviceInfoText.text = info;
    }

    void onHudToggled()
    {
        var appContext = AppContext.Container;
        // Returns without doing anything when no HudUIController is registered.
        if(!appContext.HasRegisteredInstance<HudUIController>())
        {
            return;
        }

        var hudView = appContext.GetRegisteredInstance<HudUIController>().HudUIView;
        hudView.gameObject.SetActive(!hudView.gameObject.activeSelf);
    }

    void onUnlockPrestigePressed()
    {
        var worldController = AppContext.Container.GetRegisteredInstance<WorldController>();
        var zoneModel = worldController.VisibleZoneController.ZoneModel;
        // Only the visible zone's model changes, and both the highest available and the highest
        // attempted difficulty jump to Supreme.
        zoneModel.HighestDifficultyAvailable = Prestige.PrestigeDifficultyType.Supreme;
        zoneModel.HighestDifficultyAttempted = Prestige.PrestigeDifficultyType.Supreme;
    }

    void onBuildAllIslandClicked()
    {
        var worldController = AppContext.Container.GetRegisteredInstance<WorldController>();

        var zoneModel = worldController.VisibleZoneController.ZoneModel;

        // When on, quests are first set to level 0 and then raised only as far as their
        // dependents' prerequisites need; when off, every current quest goes to its MaxLevel.
        bool setOnlyPrereqLevels = MinReqQuestLevelsOnBuildToggle.isOn;

        for(var i = 0; i < zoneModel.AllQuestNodeModelsInZone.Count; i++)
        {
            var questNodeModel = zoneModel.AllQuestNodeModelsInZone[i];
            // A node with no chosen quest is given the first entry of AvailableQuestModels so that
            // its level can be set below.
            if(questNodeModel.CurrentQuestModel == null)
            {
                questNodeModel.CurrentQuestModel = questNodeModel.AvailableQuestModels[0];
            }

            // Have to continuously update this in the event we are setting the pre-reqs.
            questNodeModel.CurrentQuestModel.SetLevelAndPrestigeMultipliersSet(setOnlyPrereqLevels ? 0 : questNodeModel.CurrentQuestModel.MaxLevel,
                                                                             questNodeModel.ZonePrestigeMultipliersSet);
        }

        // Set pre-req quest node levels so that all nodes can become active.
        // Node iteration order dependent: nodes are initialized according to a DFT.
        // Completed quest count flows opposite direction: higher to lowest index. 
        // Therefore, must reverse iterate.  
        if(setOnlyPrereqLevels)
        {
            // For example, if node 5 has a prerequisite on node 2 with ZeroBasedMinLevel 3 and
            // node 2 is at level 0, node 2 is raised to 3; because node 5 is visited before node
            // 2, node 2's own prerequisites are then checked against its raised level.
            for(var i = zoneModel.AllQuestNodeModelsInZone.Count - 1; i >= 0; i--)
            {
                var zoneQuestNodeModel = zoneModel.AllQuestNodeModelsInZone[i];

                for(var j = 0; j < zoneQuestNodeModel.QuestNodePrereqModels.Length; j++)
                {
                    var questNodePrereqModel = zoneQuestNodeModel.QuestNodePrereqModels[j];
                    var sourceQuestModel = zoneModel.AllQuestNodeModelsInZone[questNodePrereqModel.QuestNodeZoneBasedIndex].CurrentQuestModel;

                    if(sourceQuestModel.Level < questNodePrereqModel.ZeroBasedMinLevel)
                    {
                        // The raised quest is given the dependent node's
                        // ZonePrestigeMultipliersSet, not that of its own node.
                        sourceQuestModel.SetLevelAndPrestigeMultipliersSet(questNodePrereqModel.ZeroBasedMinLevel, zoneQuestNodeModel.ZonePrestigeMultipliersSet);
                    }
                }
            }
        }
    }

    void onLangChanged(int dropDownIndex)
    {
        var localzationContoller = AppContext.Container.GetRegisteredInstance<LocalizationController>();
        // The dropdown index is cast straight to the language enum, so the dropdown options must
        // be listed in the enum's order.
        localzationContoller.SetLanguage((LocalizaionLanguage)dropDownIndex);
    }

    /// <summary>
    /// Opening and closing swap which of the panel and its open button is shown.
    /// </summary>
    void CloseEditorPanel()
    {
        EditorPanelObject.SetActive(false);
        OpenPanelButtonContainer.SetActive(true);
    }

    void OpenEditorPanel()
    {
        EditorPanelObject.SetActive(true);
        OpenPanelButtonContainer.SetActive(false);
    }

    void Start()
    {
        // This runs after Awake, so the listeners are already attached when the object is hidden,
        // and Awake does not run again when the object is reactivated.
        gameObject.SetActive(false);
    }

    public void onNextTurnStarted()
    {
        numTurnsElapsed++;
        TurnNumText.text = NUM_TURNS_PREFIX + numTurnsElapsed;
    }

    void onTurnsPerSecChanged(float value)
    {
        // The slider can move before a world controller is registered; in that case the change is
        // dropped, including the label update.
        if(worldController == null)
        {
            if(!AppContext.Container.HasRegisteredInstance<WorldController>())
            {
                return;
            }

            worldController = AppContext.Container.GetRegisteredInstance<WorldController>();
        }

        TurnsPerSecText.text = TURNS_PER_SEC_PREFIX + value;
        // Zero is skipped to avoid dividing by zero, though the label still shows it; for example,
        // 4 turns per second gives each active zone a turn delay of 0.25 s.
        if(value > 0)
        {
            // Only zones that are active right now get the new delay; zones that become active
            // later are not updated by this call.
            for(int i = 0; i < worldController.ActiveZoneControllers.Count; i++)
            {
                worldController.ActiveZoneControllers[i].TurnDispatcher.TurnDelaySec = 1f / value;
            }
        }
    }

    void OnConfirmGoldChange()
    {
        if(playerModel == null)
        {
            playerModel = AppContext.Container.GetRegisteredInstance<Player.PlayerModel>();
        }

        double num = 0;
        // double.TryParse follows the current culture's number format; if parsing fails, the gold
        // amount stays as it was and a warning is logged.
        if(double.TryParse(GoldInputField.text, out num))
        {
            playerModel.InventoryModel.GoldCurrencyAmount = num;
        }
        else
        {
            Debug.LogWarning("Invalid gold input - " + GoldInputField.text);
        }
    }

    void OnConfirmLevelChange()
    {
        if(playerModel == null)
        {
            playerModel = AppContext.Container.GetRegisteredInstance<Player.PlayerModel>();
        }

        int num = 0;
        // Any integer that parses, including a negative one, is passed to SetLevel as it is.
        if(int.TryParse(LevelInputField.text, out num))
        {
            playerModel.PlayerLevelModel.SetLevel(num);
        }
        else
        {
            Debug.LogWarning("Invalid level input - " + LevelInputField.text);
        }
    }

    void onResetBossClicked()
    {
        var worldController = AppContext.Container.GetRegisteredInstance<WorldController>();
        for(int i = 0; i < worldController.ActiveZoneControllers.Count; i++)
        {
            var zoneController = worldController.ActiveZoneControllers[i];

            for(int j = 0; j < zoneController.AllQuestNodeControllersInZone.Count; j++)
            {
                var questNodeController = zoneController.AllQuestNodeControllersInZone[j];
                // A node counts as a boss when its first available quest has type Boss, and it is
                // skipped when no quest is currently chosen.
                if(questNodeController.QuestNodeModel.CurrentQuestModel != null &&
                    questNodeController.QuestNodeModel.AvailableQuestModels[0].QuestType == QuestType.Boss)
                {
                    // Setting the elapsed recharge turns equal to RechargeTurns marks the recharge
                    // as finished.
                    questNodeController.QuestNodeModel.CurrentQuestModel.SetRechargeTurnsElapsed(questNodeController.QuestNodeModel.CurrentQuestModel.RechargeTurns);
                }
            }
        }
    }

    void onWatchAdClicked()
    {
        PlatformAd platformAd = AppContext.Container.GetRegisteredInstance<PlatformAd>();
        // Waits for VideoReady to emit true, then shows an ad and logs the result; the readiness
        // subscription lasts until this game object is destroyed, so each later true value shows
        // another ad.
        platformAd.VideoReady.Where(v => v == true).Subscribe(_ =>
        {
            platformAd.ShowAd().Subscribe((PlatformAd.ShowResult result)=>
            {
                Debug.LogWarningFormat("ShowAd result: [{0}]", result);
            });
        }).AddTo(gameObject);
    }

    void onShowOfferwallClicked()
    {
        PlatformAd platformAd = AppContext.Container.GetRegisteredInstance<PlatformAd>();
        // Follows the same pattern for the offerwall, with both the readiness subscription and the
        // show subscription tied to this game object's lifetime.
        platformAd.OfferwallReady.Where(v => v == true).Subscribe(_ =>
        {
            platformAd.ShowOfferwall().Subscribe((PlatformAd.ShowResult result) =>
            {
                Debug.LogWarningFormat("ShowOfferwall result: [{0}]", result);
            }).AddTo(gameObject);
        }).AddTo(gameObject);
    }
}
