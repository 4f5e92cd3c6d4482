/*
 * Builds and runs the quest abilities of the current quest, grouped into pre-turn, during-turn and
 * post-turn phases. UpdateQuestAbilityControllers must run first: it gets one controller per
 * ability data pair, wires in the quest model, guildian collection and params, and sorts each into
 * a phase array and AllAbilities. Each Do method calls the controllers of its phase, choosing
 * DoAbilityRecharge while the quest is recharging and DoAbilityProgress otherwise. The pre and
 * post phases then refresh the node's progress or recharge display, and the completion queries AND
 * together IsAbilityCompleted over a phase.
 */
using DIFramework;
using TurnBased;
using UnityEngine;
using World.Zones.Guildians;

namespace World.Zones.Quests.QuestAbilities
{
	public class QuestAbilitiesTurnController
	{
        /// <summary>
        /// Quest the phase arrays were built for; it is null after
        /// UpdateQuestAbilityControllers(null).
        /// </summary>
        QuestModel questModel;
        TurnDispatcher zoneTurnDispatcher;
        
        /// <summary>
        /// Null until the first UpdateQuestAbilityControllers call and after a call with a null
        /// quest. The Do and AreAll methods read Length, so they need a non-null quest set first.
        /// </summary>
        QuestAbilityControllerBase[] PreQuestAbilityControllers;
        QuestAbilityControllerBase[] DuringQuestAbilityControllers;
        QuestAbilityControllerBase[] PostQuestAbilityControllers;

        /// <summary>
        /// Every controller of the current quest in data order, including any whose turn type
        /// matches none of the three phases.
        /// </summary>
        public System.Collections.Generic.List<QuestAbilityControllerBase> AllAbilities = new System.Collections.Generic.List<QuestAbilityControllerBase>();

        public QuestAbilitiesTurnController(TurnDispatcher zoneTurnDispatcher)
        {
            this.zoneTurnDispatcher = zoneTurnDispatcher;
        }

        public void UpdateQuestAbilityControllers(QuestModel currentQuestModel, GuildianCollection guildianCollection)
        {
            questModel = currentQuestModel;
            if (currentQuestModel == null)
            {
                // AllAbilities is left as it was when the quest is cleared.
                PreQuestAbilityControllers = DuringQuestAbilityControllers = PostQuestAbilityControllers = null;
                return;
            }

            // Replaced with a new list, so a reference taken earlier keeps the previous quest's
            // controllers.
            AllAbilities = new System.Collections.Generic.List<QuestAbilityControllerBase>();

            QuestAbilityDataPair[] questAbilityDataPairs = currentQuestModel.QuestAbilityDataPairs;

            System.Collections.Generic.List<QuestAbilityControllerBase> preQuestAbilityControllers = new System.Collections.Generic.List<QuestAbilityControllerBase>();
            System.Collections.Generic.List<QuestAbilityControllerBase> duringQuestAbilityControllers = new System.Collections.Generic.List<QuestAbilityControllerBase>();
            System.Collections.Generic.List<QuestAbilityControllerBase> postQuestAbilityControllers = new System.Collections.Generic.List<QuestAbilityControllerBase>();

            for (int i = 0; i < questAbilityDataPairs.Length; ++i)
            {
                QuestAbilityControllerBase questAbilityControllerBase = QuestAbilityConstants.GetQuestAbilityControllerFromType(questAbilityDataPairs[i].QuestAbilityType);
                // The abilities read QuestModel, GuildianCollection and QuestAbilityParams when
                // they run, so all three are set before any Do call can reach them.
                questAbilityControllerBase.QuestModel = currentQuestModel;
                questAbilityControllerBase.GuildianCollection = guildianCollection;
                questAbilityControllerBase.QuestAbilityParams = questAbilityDataPairs[i].QuestAbilityParams;

                // Each ability sets its turn type in its constructor, and that decides the phase
                // here; for example, poison is During while the regen, disable and heal abilities
                // are Pre.
                if (questAbilityControllerBase.QuestAbilityTurnType == QuestAbilityTurnType.Pre)
                    preQuestAbilityControllers.Add(questAbilityControllerBase);
                else if (questAbilityControllerBase.QuestAbilityTurnType == QuestAbilityTurnType.During)
                    duringQuestAbilityControllers.Add(questAbilityControllerBase);
                else if (questAbilityControllerBase.QuestAbilityTurnType == QuestAbilityTurnType.Post)
                    postQuestAbilityControllers.Add(questAbilityControllerBase);

                AllAbilities.Add(questAbilityControllerBase);
            }

            // Each array keeps data order within its phase, which is the order the Do methods run
            // the controllers in.
            PreQuestAbilityControllers = preQuestAbilityControllers.ToArray();
            DuringQuestAbilityControllers = duringQuestAbilityControllers.ToArray();
            PostQuestAbilityControllers = postQuestAbilityControllers.ToArray();
        }

        public void DoPreAbilities(QuestNodeZoneView questNodeZoneView, GuildianZoneController guildianZoneController = null)
        {
            int numQuestAbilityControllers = PreQuestAbilityControllers.Length;

            if (numQuestAbilityControllers == 0)
                return;

            for (int i = 0; i < numQuestAbilityControllers; ++i)
            {
                // IsRecharging is checked for each controller, not once for the whole phase.
                if (questModel.IsRecharging)
                    PreQuestAbilityControllers[i].DoAbilityRecharge(guildianZoneController);
                else
                    PreQuestAbilityControllers[i].DoAbilityProgress(guildianZoneController);
            }

            // Because of the early return, the display is refreshed only when at least one pre
            // ability exists.
            UpdateDataView(questNodeZoneView);
        }

        /// <summary>
        /// Unlike pre and post, this phase returns a death result and does not refresh the view, so
        /// questNodeZoneView goes unused.
        /// </summary>
        public bool DoDuringAbilty(QuestNodeZoneView questNodeZoneView, GuildianZoneController guildianZoneController)
        {
            bool isGuildianDead = false;

            int numQuestAbilityControllers = DuringQuestAbilityControllers.Length;

            if (numQuestAbilityControllers == 0)
                return false;

            for (int i = 0; i < numQuestAbilityControllers; ++i)
            {
                // While recharging, isGuildianDead stays false, so every during controller runs.
                if (questModel.IsRecharging)
                    DuringQuestAbilityControllers[i].DoAbilityRecharge(guildianZoneController);
                else
                    isGuildianDead = DuringQuestAbilityControllers[i].DoAbilityProgress(guildianZoneController);

                // Stops at the first controller that kills the guildian, so later during abilities
                // skip it for this turn.
                if (isGuildianDead)
                    break;
            }

            return isGuildianDead;
        }

        public void DoPostAbilities(QuestNodeZoneView questNodeZoneView, GuildianZoneController guildianZoneController = null)
        {
            int numQuestAbilityControllers = PostQuestAbilityControllers.Length;

            if (numQuestAbilityControllers == 0)
                return;

            for (int i = 0; i < numQuestAbilityControllers; ++i)
            {
                if (questModel.IsRecharging)
                    PostQuestAbilityControllers[i].DoAbilityRecharge(guildianZoneController);
                else
                    PostQuestAbilityControllers[i].DoAbilityProgress(guildianZoneController);
            }

            UpdateDataView(questNodeZoneView);
        }

        public bool AreAllPreAbilitiesCompleted()
        {
            return areAllAbilitiesCompleted(PreQuestAbilityControllers);
        }

        public bool AreAllDuringAbilitiesCompleted()
        {
            return areAllAbilitiesCompleted(DuringQuestAbilityControllers);
        }

        public bool AreAllPostAbilitiesCompleted()
        {
            return areAllAbilitiesCompleted(PostQuestAbilityControllers);
        }

        private bool areAllAbilitiesCompleted(QuestAbilityControllerBase[] abilityControllers)
        {
            int numAbilityControllers = abilityControllers.Length;

            // An empty phase counts as not completed. For example, a quest with no post abilities
            // makes AreAllPostAbilitiesCompleted return false.
            if (numAbilityControllers == 0)
                return false;

            bool allCompleted = true;

            for (int i = 0; i < numAbilityControllers; ++i)
            {
                // The &= operator still calls IsAbilityCompleted on every controller after one
                // returns false.
                allCompleted &= abilityControllers[i].IsAbilityCompleted();
            }

            return allCompleted;
        }

        private void UpdateDataView(QuestNodeZoneView questNodeZoneView)
        {
            if (questNodeZoneView != null)
            {
                // Recharging shows the normalized recharge, the remaining turns and the
                // dispatcher's turn delay; otherwise only normalized progress is shown.
                if (questModel.IsRecharging)
                    questNodeZoneView.QuestNodeDataView.SetNormalizedRecharge(questModel.GetCurrentNormalizedRecharge(), questModel.GetRemainingRechargeTurns(), zoneTurnDispatcher.TurnDelaySec);
                else
                {
                    float normalizedProgress = questModel.GetNormalizedProgress();
                    questNodeZoneView.QuestNodeDataView.SetNormalizedProgress(normalizedProgress);
                }
            }
        }
	}
}
