/*
 * Creates the world model and registers it in the dependency container, together with the world
 * controller built on it and the movement, save game and boss chest reward controllers. Commands
 * that resolve WorldModel or WorldController from the container depend on this having run first.
 */
namespace World.Commands
{
    public class SetupWorldCMD
    {
		#region Init

		public SetupWorldCMD()
        {
            
        }
    
        #endregion

        #region Public

        public void Execute()
        {
            WorldModel worldModel = new WorldModel();
            DIFramework.AppContext.Container.RegisterInstance(worldModel);
            DIFramework.AppContext.Container.RegisterInstance(new World.WorldController(worldModel));
            DIFramework.AppContext.Container.RegisterInstance(new World.Zones.Guildians.Movement.GuildianMovementController());

            DIFramework.AppContext.Container.RegisterInstance(new SaveGame.SaveGameController());
            DIFramework.AppContext.Container.RegisterInstance(new World.Zones.Quests.BossChestRewardController());
        }

        #endregion
        
        #region Private
        #endregion
    }
}
