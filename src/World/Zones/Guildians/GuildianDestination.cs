/*
 * Holds where a guildian is headed: a guildhall, a city or a quest node. The matching controller
 * serves as the source of the world position. Each setter stores one target, nulls the other two
 * and records the type. It also points the private provider at the chosen controller, so
 * WorldPosition always reads from the current target.
 */
using UnityEngine;
using World.Zones.Cities;
using World.Zones.Guildhalls;
using World.Zones.Quests;

namespace World.Zones.Guildians
{
    public class GuildianDestination
    {
        public GuildianDestinationType GuildianDestinationType;
        public GuildhallController GuildhallController;
        public CityController CityController;
        public QuestNodeController QuestNodeController;

        /// <summary>
        /// Mirrors whichever of the three public controllers is set; all setters and Clear keep it
        /// in step with them.
        /// </summary>
        private IGuildianDestinationProvider curGuildianDestProvider;
        public Vector3 WorldPosition
        {
            get
            {
                // With no target set, the position falls back to the world origin.
                if (curGuildianDestProvider == null)
                    return Vector3.zero;
                return curGuildianDestProvider.GetGuildianDestination();
            }
        }
        public void SetToGuildhall(GuildhallController guildhallController)
        {
            GuildianDestinationType = GuildianDestinationType.GuildHall;
            this.GuildhallController = guildhallController;
            this.CityController = null;
            this.QuestNodeController = null;
            curGuildianDestProvider = guildhallController;
        }

        public void SetToCity(CityController cityController)
        {
            GuildianDestinationType = GuildianDestinationType.City;
            this.GuildhallController = null;
            this.CityController = cityController;
            this.QuestNodeController = null;
            curGuildianDestProvider = cityController;

        }

        public void SetToQuestNode(QuestNodeController questNodeController)
        {
            GuildianDestinationType = GuildianDestinationType.QuestNode;
            this.GuildhallController = null;
            this.CityController = null;
            this.QuestNodeController = questNodeController;
            curGuildianDestProvider = questNodeController;
        }
        public void Clear()
        {
            GuildianDestinationType = GuildianDestinationType.None;
            GuildhallController = null;
            CityController = null;
            QuestNodeController = null;
            curGuildianDestProvider = null;
        }
        public void CopyFrom(GuildianDestination sourceDestination)
        {
            // Precedence is city, then quest node, then guildhall. If the source has none of them,
            // this destination keeps its current target instead of being cleared.
            if (sourceDestination.CityController != null)
            {
                SetToCity(sourceDestination.CityController);
            }
            else if (sourceDestination.QuestNodeController != null)
            {
                SetToQuestNode(sourceDestination.QuestNodeController);
            }
            else if (sourceDestination.GuildhallController != null)
            {
                SetToGuildhall(sourceDestination.GuildhallController);
            }
        }
    }
}
