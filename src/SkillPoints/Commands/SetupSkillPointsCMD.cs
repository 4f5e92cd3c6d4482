/*
 * Builds a SkillPointsController from the registered WorldController and registers it, so its
 * listeners are attached when Execute runs.
 */
using World;

namespace SkillPoints.Commands {
    public class SetupSkillPointsCMD {

        WorldController worldController;

        public SetupSkillPointsCMD() {
            this.worldController = DIFramework.AppContext.Container.GetRegisteredInstance<World.WorldController>();
        }

        public void Execute() {
            DIFramework.AppContext.Container.RegisterInstance(new SkillPointsController(worldController));
        }
    }
}
