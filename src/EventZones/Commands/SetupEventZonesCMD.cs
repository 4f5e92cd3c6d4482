/*
 * Creates the EventZonesController, registers it in AppContext.Container before initializing it,
 * and passes on the completion callback, which runs once the controller has a server time or a
 * time error.
 */
using DIFramework;

namespace EventZones.Commands
{
    public class SetupEventZonesCMD
    {
        System.Action onCompleteHandler;
        public SetupEventZonesCMD(System.Action onCompleteHandler)
        {
            this.onCompleteHandler = onCompleteHandler;
        }

        public void Execute()
        {
            var eventZonesController = new EventZonesController();
            AppContext.Container.RegisterInstance<EventZonesController>(eventZonesController);

            eventZonesController.Initialize(onCompleteHandler);
        }
    }
}
