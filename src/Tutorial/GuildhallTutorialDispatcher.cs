/*
 * Turns guildian-equipped events from every guildhall into tutorial dispatches. The constructor
 * hooks all guildhalls in the zones already active and subscribes to ZoneModelAdded so zones added
 * later are hooked as well. When a guildian is equipped, the zone ID and the city's ZoneBasedIndex
 * are matched against each incomplete tutorial action.
 */
using System.Collections.Generic;
using Inventory.Guildians;
using World;
using World.Zones;

namespace Tutorial
{
  public class GuildhallTutorialDispatcher : TutorialDispatcherBase
  {
    public GuildhallTutorialDispatcher()
    {
      List<ZoneModel> availableZoneModels = DIFramework.AppContext.Container.GetRegisteredInstance<WorldModel>().ActiveZoneModels;
      for (int i = 0; i < availableZoneModels.Count; i++)
      {
        ListenToGuildianEquippedChanged(availableZoneModels[i]);
      }
      WorldModel model = DIFramework.AppContext.Container.GetRegisteredInstance<WorldModel>();
      model.ZoneModelAdded += ListenToGuildianEquippedChanged;
    }

    public override string DataResourceSubFolder { get { return "Guildhalls/"; } }

    /// <summary>
    /// cityIndex is copied each iteration because a lambda capturing the loop variable i would read
    /// its final value when the event fires.
    /// </summary>
    private void ListenToGuildianEquippedChanged(ZoneModel zoneModel)
    {
      for (int i = 0; i < zoneModel.CityModels.Length; i++)
      {
        for (int j = 0; j < zoneModel.CityModels[i].GuildhallModels.Length; j++)
        {
          int cityIndex = i;
          zoneModel.CityModels[cityIndex].GuildhallModels[j].GuildianEquipped += (GuildianItemModel itemModel) =>
          {
            OnGuildianEquipped(zoneModel.ID, zoneModel.CityModels[cityIndex].ZoneBasedIndex);
          };
        }
      }
    }

    /// <summary>
    /// Matching does not look at TutorialActionType: Param1 must equal the zone ID and Param2 the
    /// city index, and a Param2 of -1 matches any city in that zone.
    /// </summary>
    private void OnGuildianEquipped(string zoneID, int zoneBasedIndex)
    {
      if (hasListeners())
      {
        for (int i = 0; i < TutorialActionModels.Count; i++)
        {
          if (!playerTutorialProgressData.IsStepComplete(TutorialActionModels[i].TutorialStep) &&
             TutorialActionModels[i].Param1 == zoneID)
          {
            if (TutorialActionModels[i].Param2 == zoneBasedIndex ||
              TutorialActionModels[i].Param2 == -1)
            {
              dispatchTutorialBlock(TutorialActionModels[i]);
            }
          }
        }
      }
    }
  }
}
