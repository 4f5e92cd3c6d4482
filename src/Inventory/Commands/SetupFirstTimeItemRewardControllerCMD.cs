/*
 * On Execute, creates a new FirstTimeItemRewardsController and registers it in the AppContext
 * container.
 */
using UnityEngine;
using DIFramework;

namespace Inventory.Commands
{
    public class SetupFirstTimeItemRewardControllerCMD
    {
        public SetupFirstTimeItemRewardControllerCMD()
        {

        }

        public void Execute()
        {
            AppContext.Container.RegisterInstance<FirstTimeItemRewardsController>(new FirstTimeItemRewardsController());
        }
    }
}
