/*
 * Keeps the HUD level number, experience bar and XP text in step with the player's level model and
 * shows the level-up popup when the level changes. Levels are zero-based in the model and shown
 * plus one.
 */
using Player;
using UpdateDispatch;

namespace UI.Hud
{
    public class HudUILevelUpController
    {
        private const float XP_UPDATE_FREQUENCY_SEC = 0.1f;

        private HudUILevelUpView hudUILevelUpView;
        private HudUIView hudUIView;

        private PlayerModel playerModel;
        private UpdateDispatcher updateDispatcher;
        private float xpUpdateTimer;
        private string oldXPStringValue;

        public HudUILevelUpController(HudUILevelUpView hudUILevelUpView, HudUIView hudUIView)
        {
            this.hudUILevelUpView = hudUILevelUpView;
            this.hudUIView = hudUIView;

            playerModel = DIFramework.AppContext.Container.GetRegisteredInstance<PlayerModel>();
            updateDispatcher = DIFramework.AppContext.Container.GetRegisteredInstance<UpdateDispatcher>();

            SetLevelText(playerModel.PlayerLevelModel.Level);
            playerModel.PlayerLevelModel.ExperienceAmountUpdated += onExperienceUpdated;
            playerModel.PlayerLevelModel.LevelUpdated += onLevelUpdated;
            updateDispatcher.Updated += OnUpdateDispatched;
            // Starting at the threshold lets the direct call below fill the XP text at once; the
            // timer is never reset, so the branch runs on every later tick.
            xpUpdateTimer = XP_UPDATE_FREQUENCY_SEC;
            OnUpdateDispatched();
        }

        private void OnUpdateDispatched()
        {
            xpUpdateTimer += UnityEngine.Time.deltaTime;
            if(xpUpdateTimer >= XP_UPDATE_FREQUENCY_SEC)
            {
                string xpAmount = Utils.NumberUtils.GetSuffixedStringFromNumber(playerModel.PlayerLevelModel.ExperienceAmount, 2);
                // The label is rewritten only when the formatted XP string changes, as current XP
                // over the XP needed for the current level.
                if (oldXPStringValue != xpAmount)
                {
                    oldXPStringValue = xpAmount;
                    hudUIView.ExpToLevelNumber.text = oldXPStringValue + " / " + Utils.NumberUtils.GetSuffixedStringFromNumber(playerModel.PlayerLevelModel.GetExperienceNeeded(playerModel.PlayerLevelModel.Level), 2);
                }
            }
        }

        private void onLevelUpdated(double newZeroBasedLevel)
        {
            SetLevelText(newZeroBasedLevel);
            hudUILevelUpView.gameObject.SetActive(true);
            // Zero-based level 4 is shown as 5.
            hudUILevelUpView.newLevel.text = (newZeroBasedLevel + 1).ToString();
            Sounds.SoundController.PlaySoundClip("Level Up");
        }

        private void SetLevelText(double newZeroBasedLevel)
        {
            hudUIView.CurrentLevelText.text = (newZeroBasedLevel + 1).ToString();
            // Refreshes the bar after a level change; onExperienceUpdated ignores its argument and
            // reads the model's normalized progress for the current level.
            onExperienceUpdated(0);
        }

        private void onExperienceUpdated(double newXP)
        {
            hudUIView.ExperienceBar.value = playerModel.PlayerLevelModel.GetNormalizedExperienceForLevel();
        }
    }
}
