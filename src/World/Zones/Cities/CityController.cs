/*
 * Runs the guildian traffic of one city and links its view to the city UI. Each guildian spawned
 * by one of the city's guildhalls first walks to the city. It then visits the quest nodes in the
 * order they were added. It heads back to the city when a node is empty, is the last one, or its
 * quest was destroyed, and from the city it returns to its guildhall and despawns.
 * onGuildianWalkCompleted routes each step from the guildian's previous and next destinations. The
 * walk handler is removed while a guildian is registered at a quest node and is re-added when that
 * quest completes.
 */
using System.Collections.Generic;
using UnityEngine;
using World.Commands;
using World.Zones.Guildhalls;
using World.Zones.Guildians;
using World.Zones.Quests;
using TurnBased;
using UI.Commands;

namespace World.Zones.Cities
{
    public class CityController : IGuildianDestinationProvider
    {
        public string ID;
        public CityModel cityModel;

        public int NumGuildhallControllers
        {
            get
            {
                return guildhallControllers.Count;
            }
        }

        public int NumQuestNodeControllers
        {
            get
            {
                return questNodeControllers.Count;
            }
        }

        public CityZoneView CityZoneView
        {
            get
            {
                return cityZoneView;
            }
            set
            {
                // Assigning the same view again does nothing, so listeners are never added twice
                // to one view.
                if (value == cityZoneView)
                {
                    return;
                }

                // Clearing the view removes every listener from the city button but only this
                // controller's handler from each guildhall button.
                if (value == null)
                {
                    // remove button listener.
                    cityZoneView.CityUIButton.onClick.RemoveAllListeners();
                    for (int i = 0; i < cityZoneView.GuildhallZoneViews.Length; i++)
                    {
                        cityZoneView.GuildhallZoneViews[i].GuildhallUIButton.onClick.RemoveListener(onCityUIButtonClicked);
                    }
                }
                else
                {
                    // The city button and every guildhall button all open the city UI.
                    value.CityUIButton.onClick.AddListener(onCityUIButtonClicked);
                    for (int i = 0; i < value.GuildhallZoneViews.Length; i++)
                    {
                        value.GuildhallZoneViews[i].GuildhallUIButton.onClick.AddListener(onCityUIButtonClicked);
                    }
                }

                cityZoneView = value;

                // Applies the city mesh to the new view; nothing happens when the view is cleared.
                updateAndShowCityMesh();
            }
        }

        private CityZoneView cityZoneView;

        private List<GuildhallController> guildhallControllers = new List<GuildhallController>();
        private List<QuestNodeController> questNodeControllers = new List<QuestNodeController>();

        public CityController(CityModel cityModel)
        {
            this.cityModel = cityModel;
            ID = cityModel.ID;
        }

        private void updateAndShowCityMesh()
        {
            if (cityZoneView != null)
            {
                SetCityMeshCMD setCityMeshCMD = new SetCityMeshCMD(cityZoneView);
                setCityMeshCMD.Execute();
            }
        }

        /// <summary>
        /// Guildhalls are kept in insertion order; GetGuildhallController throws for an index out
        /// of range.
        /// </summary>
        public void AddGuildhallController(GuildhallController guildhallController)
        {
            guildhallControllers.Add(guildhallController);
            guildhallController.GuildianSpawned += onGuildianSpawned;
        }

        public GuildhallController GetGuildhallController(int index)
        {
            return guildhallControllers[index];
        }

        /// <summary>
        /// Insertion order defines the route: index 0 is the first quest node a guildian visits
        /// from the city.
        /// </summary>
        public void AddQuestNodeController(QuestNodeController questNodeController)
        {
            questNodeControllers.Add(questNodeController);
            questNodeController.QuestCompleted += onQuestCompleted;
        }

        public QuestNodeController GetQuestNodeController(int index)
        {
            return questNodeControllers[index];
        }

        private void onGuildianSpawned(GuildianZoneController guildianZoneController)
        {
            // Removing before adding leaves exactly one subscription, even if the same guildian is
            // spawned again.
            guildianZoneController.Despawned -= onGuildianDesapwned;
            guildianZoneController.Despawned += onGuildianDesapwned;
            guildianZoneController.TurnActionCompleted -= onGuildianWalkCompleted;
            guildianZoneController.TurnActionCompleted += onGuildianWalkCompleted;

            // The first leg always targets this city. The owner index lets onQuestCompleted pick
            // out this city's guildians.
            guildianZoneController.GuildianZoneModel.NextDestination.SetToCity(this);
            guildianZoneController.OwnerCityZoneBasedIndex = cityModel.ZoneBasedIndex;

            guildianZoneController.Walk(false);
        }

        private void onGuildianDesapwned(GuildianZoneController guildianZoneController)
        {
            guildianZoneController.Despawned -= onGuildianDesapwned;
            guildianZoneController.TurnActionCompleted -= onGuildianWalkCompleted;
        }

        private void onGuildianWalkCompleted(GuildianZoneController guildianZoneController, TurnBasedAction completedAction)
        {
            // The previous/next pair selects the next leg. GuildHall→City goes to the first quest
            // node, QuestNode→City goes back to the guildhall, and City→GuildHall despawns. Any
            // step whose next destination is a QuestNode is handled as an arrival there, and every
            // other pair is ignored.
            GuildianDestinationType previousType = guildianZoneController.GuildianZoneModel.PreviousDestination.GuildianDestinationType;
            GuildianDestinationType nextType = guildianZoneController.GuildianZoneModel.NextDestination.GuildianDestinationType;

            if (previousType == GuildianDestinationType.GuildHall && nextType == GuildianDestinationType.City)
            {
                onGuildhallToCityDestination(guildianZoneController);
            }
            else if (previousType == GuildianDestinationType.QuestNode && nextType == GuildianDestinationType.City)
            {
                onLastQuestNodeToCityDestination(guildianZoneController);
            }
            else if (previousType == GuildianDestinationType.City && nextType == GuildianDestinationType.GuildHall)
            {
                onCityToGuildhallDestination(guildianZoneController);
            }
            else if (nextType == GuildianDestinationType.QuestNode)
            {
                onGuildianArrivedAtQuestNode(guildianZoneController, guildianZoneController.GuildianZoneModel.NextDestination.QuestNodeController);
            }
        }

        private void onGuildhallToCityDestination(GuildianZoneController guildianZoneController)
        {
            // With no quest nodes, or no quest on the first node, the guildian turns straight back
            // to its guildhall.
            bool firstQuestNodeControllerHasNoQuestModel = questNodeControllers.Count == 0 || questNodeControllers[0].IsQuestModelNull;
            if (firstQuestNodeControllerHasNoQuestModel)
            {
                // if has no quest model, go back to guild hall.
                guildianZoneController.ForceReturnToGuildhall();
                return;
            }

            guildianZoneController.GuildianZoneModel.NextDestination.SetToQuestNode(questNodeControllers[0]);
            guildianZoneController.GuildianZoneModel.PreviousDestination.SetToCity(this);
            guildianZoneController.Walk(true);
        }

        private void onLastQuestNodeToCityDestination(GuildianZoneController guildianZoneController)
        {
            // A guildian coming back from a quest node to the city always finishes at its
            // guildhall.
            guildianZoneController.ForceReturnToGuildhall();
        }

        private void onCityToGuildhallDestination(GuildianZoneController guildianZoneController)
        {
            // Unsubscribed before despawning so that no further walk events are routed; the second
            // removal in onGuildianDesapwned is then a no-op.
            guildianZoneController.TurnActionCompleted -= onGuildianWalkCompleted;
            guildianZoneController.ForceDespawn();
        }

        private void onGuildianArrivedAtQuestNode(GuildianZoneController guildianZoneController, QuestNodeController questNodeController)
        {
            // On an empty node the guildian walks back to the city, where the QuestNode→City case
            // sends it home.
            if (questNodeController.QuestNodeModel.CurrentQuestModel == null)
            {
                // if has no quest model, walk back to the city.
                guildianZoneController.GuildianZoneModel.PreviousDestination.SetToQuestNode(questNodeController);
                guildianZoneController.GuildianZoneModel.NextDestination.SetToCity(this);
                guildianZoneController.Walk(true);
                return;
            }

            // A registered guildian stops being routed here until onQuestCompleted picks it up
            // again. If it is not registered, it moves on at once, as though the quest had ended
            // without being destroyed.
            bool guildianRegistered = questNodeController.RegisterGuildianController(guildianZoneController);

            if (guildianRegistered)
            {
                guildianZoneController.TurnActionCompleted -= onGuildianWalkCompleted;
            }
            else
            {
                int currentQuestNodeIndex = questNodeControllers.IndexOf(questNodeController);

                // With three nodes and the guildian at index 1, the node is not last, so node 2 is
                // checked; if node 2 has no quest, the guildian returns to the city.
                bool currentQuestNodeIsLast = (currentQuestNodeIndex == questNodeControllers.Count - 1);
                bool nextQuestNodeIsEmpty = false;
                if (!currentQuestNodeIsLast)
                {
                    nextQuestNodeIsEmpty = questNodeControllers[currentQuestNodeIndex + 1].QuestNodeModel.CurrentQuestModel == null;
                }

                walkFromQuest(guildianZoneController, questNodeController, currentQuestNodeIndex, false, currentQuestNodeIsLast, nextQuestNodeIsEmpty);
            }
        }

        /// <summary>
        /// The last-node and empty-next-node flags are worked out once and shared by every guildian
        /// leaving this node.
        /// </summary>
        private void onQuestCompleted(QuestNodeController questNodeController, GuildianZoneController[] guildianZoneControllers, int numGuildiansRegistered, bool destroyed)
        {
            int currentQuestNodeIndex = questNodeControllers.IndexOf(questNodeController);

            bool currentQuestNodeIsLast = (currentQuestNodeIndex == questNodeControllers.Count - 1);
            bool nextQuestNodeIsEmpty = false;
            if (!currentQuestNodeIsLast)
            {
                nextQuestNodeIsEmpty = questNodeControllers[currentQuestNodeIndex + 1].QuestNodeModel.CurrentQuestModel == null;
            }

            // Only the first numGuildiansRegistered entries are read. Null or despawned guildians,
            // and guildians owned by another city, are skipped.
            for (int i = 0; i < numGuildiansRegistered; i++)
            {
                GuildianZoneController guildianZoneController = guildianZoneControllers[i];

                if (guildianZoneController == null || guildianZoneController.IsDespawned)
                {
                    continue;
                }

                if (guildianZoneController.OwnerCityZoneBasedIndex != cityModel.ZoneBasedIndex)
                {
                    continue;
                }

                // Re-attaches the walk handler that was removed on registration; removing first
                // keeps it to a single subscription.
                guildianZoneController.TurnActionCompleted -= onGuildianWalkCompleted;
                guildianZoneController.TurnActionCompleted += onGuildianWalkCompleted;

                walkFromQuest(guildianZoneController, questNodeController, currentQuestNodeIndex, destroyed, currentQuestNodeIsLast, nextQuestNodeIsEmpty);
            }
        }

        private void walkFromQuest(GuildianZoneController guildianZoneController, QuestNodeController currentQuestNodeController, int currentQuestNodeIndex, bool destroyed, bool currentQuestNodeIsLast, bool nextQuestNodeIsEmpty)
        {
            guildianZoneController.GuildianZoneModel.PreviousDestination.SetToQuestNode(currentQuestNodeController);
            
            // Any one of the three conditions sends the guildian to the city. For example, a
            // destroyed quest returns it even when the next node has a quest.
            if (destroyed || currentQuestNodeIsLast || nextQuestNodeIsEmpty)
            {
                guildianZoneController.GuildianZoneModel.NextDestination.SetToCity(this);
            }
            else
            {
                guildianZoneController.GuildianZoneModel.NextDestination.SetToQuestNode(questNodeControllers[currentQuestNodeIndex + 1]);
            }

            guildianZoneController.Walk(true);
        }

        /// <summary>
        /// Falls back to Vector3.zero while no view is attached.
        /// </summary>
        public Vector3 GetGuildianDestination()
        {
            return CityZoneView != null ? CityZoneView.GetWorldPosition() : Vector3.zero;
        }

        private void onCityUIButtonClicked()
        {
            ShowCityUICMD showCityUICMD = new ShowCityUICMD(this);
            showCityUICMD.Execute();
        }
    }
}
