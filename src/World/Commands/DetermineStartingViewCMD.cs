/*
 * Picks the first view: the world map once tutorial step OPEN_MAP_11 is complete, otherwise the
 * view of the zone with id "zone0". Execute runs one of the two commands right away.
 */
using DIFramework;
using Player;
using Tutorial;
using UI.Commands;

namespace World.Commands
{
	public class DetermineStartingViewCMD
	{
		private const string INITIAL_ZONE_ID = "zone0";
		
		private TutorialProgressData tutorialProgressData;
		private WorldModel worldModel;

		public DetermineStartingViewCMD()
		{
			tutorialProgressData = AppContext.Container.GetRegisteredInstance<PlayerModel>().TutorialProgressData;
			worldModel = AppContext.Container.GetRegisteredInstance<WorldModel>();
		}

		public void Execute()
		{
			//determine state:
			if (tutorialProgressData.IsStepComplete(TutorialStep.OPEN_MAP_11))
			{
				new ShowWorldMapUICMD().Execute();
			}
			else
			{
				new LoadZoneViewCMD(worldModel.GetZoneModelByID(INITIAL_ZONE_ID)).Execute();
			}
		}
	}
}
